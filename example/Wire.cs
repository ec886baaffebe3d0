/*
 * Builds scene content at run time in the form a scene file would hold it. Go and Ui create
 * objects. Add attaches components and runs Defaults, which gives null serialized strings, lists,
 * arrays and [Serializable] objects empty values. Art then gives a component's unassigned
 * GameObject and engine-component fields child objects of their own. Set and Get reach fields by
 * name through Field, which walks base types. The UI helpers build on Ui and Add, and Button
 * chooses per action between persistent and runtime listeners.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

// The inspector's part: makes scene objects, sets serialized fields (private ones too) and fills
// what a scene file would hold (empty lists, strings, serializable objects, blank art).
public static class Wire
{
    /// <summary>
    /// DeclaredOnly limits each lookup to a single type. Field and Serialized therefore walk
    /// BaseType themselves, which also finds private fields of base classes that GetField on a
    /// derived type does not return.
    /// </summary>
    const BindingFlags Inst = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

    public static FieldInfo Field(Type t, string name)
    {
        // The nearest declaration wins, so a field redeclared in a derived class is found before
        // the base one. Running past object without a match throws, naming the runtime type.
        for (Type k = t; k != null; k = k.BaseType)
        {
            FieldInfo f = k.GetField(name, Inst);
            if (f != null) return f;
        }
        throw new MissingFieldException(t.Name, name);
    }

    // Sets a field by name; a string value on an enum field is parsed.
    public static T Set<T>(this T target, string field, object value)
    {
        FieldInfo f = Field(target.GetType(), field);
        // Example: Set("landingScreenMode", "START") on an enum field stores the parsed member,
        // and Enum.Parse throws if no member matches. Any other type mismatch makes SetValue
        // throw. Returning target lets calls chain.
        if (value is string s && f.FieldType.IsEnum) value = Enum.Parse(f.FieldType, s);
        f.SetValue(target, value);
        return target;
    }

    public static object Get(object target, string field)
    {
        return Field(target.GetType(), field).GetValue(target);
    }

    public static GameObject Go(string name, Transform parent = null, float x = 0, float y = 0, float z = 0)
    {
        GameObject go = new GameObject(name);
        // Passing false keeps local values on parenting; the following line sets the position
        // relative to the parent either way.
        if (parent != null) go.transform.SetParent(parent, false);
        go.transform.localPosition = new Vector3(x, y, z);
        return go;
    }

    // A component added the way a scene holds it: serialized defaults filled in.
    public static T Add<T>(this GameObject go) where T : Component
    {
        // A component of that type already on the object is reused, so a second Add returns the
        // same instance. Defaults then changes only fields that are still null.
        T c = go.GetComponent<T>() ?? go.AddComponent<T>();
        Defaults(c);
        return c;
    }

    public static T Add<T>(string name, Transform parent = null, float x = 0, float y = 0, float z = 0) where T : Component
    {
        return Go(name, parent, x, y, z).Add<T>();
    }

    static IEnumerable<FieldInfo> Serialized(Type t)
    {
        // For MonoBehaviour types the walk stops at MonoBehaviour, skipping Unity's own bases; for
        // engine components such as AudioSource it runs up to object. Static, readonly and
        // [NonSerialized] fields are skipped, as are private fields lacking [SerializeField].
        for (Type k = t; k != null && k != typeof(MonoBehaviour) && k != typeof(object); k = k.BaseType)
            foreach (FieldInfo f in k.GetFields(Inst))
                if (!f.IsStatic && !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false)
                    && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)))
                    yield return f;
    }

    static bool IsSerializableClass(Type t)
    {
        // The accepted types are non-generic, non-delegate classes that are not engine objects or
        // strings. They must be marked [Serializable], have a public parameterless constructor and
        // sit outside System namespaces. ActionOption, for example, passes.
        return t.IsClass && !typeof(UnityEngine.Object).IsAssignableFrom(t) && t != typeof(string)
            && t.IsDefined(typeof(SerializableAttribute), false) && t.GetConstructor(Type.EmptyTypes) != null
            && !typeof(Delegate).IsAssignableFrom(t) && !t.IsGenericType && (t.Namespace == null || !t.Namespace.StartsWith("System"));
    }

    // What Unity's serializer leaves in a scene object: null strings, lists, arrays and
    // [Serializable] objects become empty ones (Dictionaries and engine objects stay as they are).
    public static void Defaults(object o, int depth = 0)
    {
        // Depth counts nesting levels and no recursion goes past level 6. That also bounds
        // serializable classes that contain each other.
        if (o == null || depth > 6) return;
        foreach (FieldInfo f in Serialized(o.GetType()))
        {
            Type t = f.FieldType;
            object v = f.GetValue(o);
            // Existing values are kept; only serializable objects are descended into so their own
            // null fields get filled.
            if (v != null)
            {
                if (depth < 6 && IsSerializableClass(t)) Defaults(v, depth + 1);
                continue;
            }
            // Null fields become an empty string, a zero-length array, a new List or a linear
            // curve from (0,0) to (1,1). Other types, such as Dictionary or engine references,
            // stay null.
            if (t == typeof(string)) f.SetValue(o, "");
            else if (t.IsArray) f.SetValue(o, Array.CreateInstance(t.GetElementType(), 0));
            else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(o, Activator.CreateInstance(t));
            else if (t == typeof(AnimationCurve)) f.SetValue(o, AnimationCurve.Linear(0, 0, 1, 1));
            else if (IsSerializableClass(t) && depth < 6)
            {
                object n = Activator.CreateInstance(t);
                f.SetValue(o, n);
                Defaults(n, depth + 1);
            }
        }
    }

    /// <summary>
    /// The match uses IsAssignableFrom, so subclasses count too: RectTransform matches as
    /// Transform, and any Image or Camera subclass as its base.
    /// </summary>
    static readonly Type[] artTypes = { typeof(Transform), typeof(CanvasGroup), typeof(Image), typeof(Text), typeof(TMPro.TextMeshProUGUI),
        typeof(ParticleSystem), typeof(AudioSource), typeof(Animator), typeof(Camera), typeof(Cinemachine.CinemachineVirtualCamera) };

    static bool IsArt(Type t)
    {
        return t == typeof(GameObject) || (typeof(Component).IsAssignableFrom(t) && Array.Exists(artTypes, a => a.IsAssignableFrom(t)));
    }

    static object Placeholder(Type t, string name, Transform parent)
    {
        GameObject go = Go(name, parent);
        // Component returns the object's existing Transform rather than adding one, so a Transform
        // field ends up pointing at the new child's transform.
        return t == typeof(GameObject) ? go : (object)Component(go, t);
    }

    // Blank art: every still-empty GameObject or engine-component field (images, texts, particles,
    // sounds, cameras...) of c gets a child placeholder named after the field; empty lists and
    // arrays of them get `count`.
    public static T Art<T>(this T c, int count = 2) where T : Component
    {
        foreach (FieldInfo f in Serialized(c.GetType()))
        {
            Type t = f.FieldType;
            object v = f.GetValue(c);
            if (IsArt(t))
            {
                // Casting to UnityEngine.Object uses Unity's equality, so a destroyed reference
                // also counts as empty and is replaced.
                if (v as UnityEngine.Object == null) f.SetValue(c, Placeholder(t, f.Name, c.transform));
            }
            else if (t.IsArray && IsArt(t.GetElementType()) && (v == null || ((Array)v).Length == 0))
            {
                // Example: with count 2, an empty AudioSource[] field named clips gets children
                // clips0 and clips1, each with its own clip.
                Array a = Array.CreateInstance(t.GetElementType(), count);
                for (int i = 0; i < count; i++) a.SetValue(Placeholder(t.GetElementType(), f.Name + i, c.transform), i);
                f.SetValue(c, a);
            }
            else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) && IsArt(t.GetGenericArguments()[0])
                && (v == null || ((IList)v).Count == 0))
            {
                // The field receives a new list even when an empty list already exists, so other
                // references to the old list do not see the additions.
                IList l = (IList)Activator.CreateInstance(t);
                for (int i = 0; i < count; i++) l.Add(Placeholder(t.GetGenericArguments()[0], f.Name + i, c.transform));
                f.SetValue(c, l);
            }
        }
        return c;
    }

    public static Component Component(GameObject go, Type t)
    {
        // Transforms are never added with AddComponent. RectTransform goes through Rect, which
        // replaces the plain Transform, and any other Transform type returns the object's own
        // transform.
        if (typeof(Transform).IsAssignableFrom(t))
            return t == typeof(RectTransform) ? (Component)Rect(go) : go.transform;
        Component c = go.GetComponent(t) ?? go.AddComponent(t);
        Defaults(c);
        // Each AudioSource made here gets a new mono clip named after its object: 44100 * 60
        // samples at 44100 Hz, one minute long, with no sample data written.
        if (c is AudioSource a) a.clip = AudioClip.Create(go.name, 44100 * 60, 1, 44100, false);
        return c;
    }

    public static RectTransform Rect(GameObject go)
    {
        return go.GetComponent<RectTransform>() ?? go.AddComponent<RectTransform>();
    }

    // UI pieces ---------------------------------------------------------------
    public static GameObject Ui(string name, Transform parent, float x = 0, float y = 0)
    {
        // Passing RectTransform to the constructor gives the object a RectTransform from creation,
        // which the UI components added later expect.
        GameObject go = new GameObject(name, typeof(RectTransform));
        if (parent != null) go.transform.SetParent(parent, false);
        go.transform.localPosition = new Vector3(x, y, 0);
        return go;
    }

    public static Text Label(string name, Transform parent, string text = "")
    {
        Text t = Ui(name, parent).Add<Text>();
        t.text = text;
        return t;
    }

    public static CanvasGroup Panel(string name, Transform parent, float alpha = 0f, bool on = false)
    {
        // By default a panel is invisible (alpha 0) and ignores clicks; the fader passes alpha 1
        // and on, and Show sets the same values later.
        CanvasGroup g = Ui(name, parent).Add<CanvasGroup>();
        g.alpha = alpha;
        g.interactable = on;
        g.blocksRaycasts = on;
        return g;
    }

    // A method of a scene object is wired as the inspector does (kept through Instantiate); other
    // calls are plain listeners.
    public static Button Button(string name, Transform parent, params UnityAction[] onClick)
    {
        GameObject go = Ui(name, parent);
        // The Button and Input tags must exist in the project's tag list, since assigning an
        // undefined tag throws.
        go.tag = "Button";
        go.Add<Image>();
        Button b = go.Add<Button>();
        // The label shows the object's name and ignores raycasts, so clicks reach the button's
        // Image.
        Label("Text", go.transform, name).raycastTarget = false;
        foreach (UnityAction a in onClick)
        {
            // An instance method's Target is its object, so methods of scene objects go to
            // AddPersistentListener. Lambdas capturing locals target a closure object, and static
            // methods have a null Target; both become runtime listeners.
            if (a.Target is UnityEngine.Object) b.onClick.AddPersistentListener(a);
            else b.onClick.AddListener(a);
        }
        return b;
    }

    public static Slider Slider(string name, Transform parent, float value, Action<float> onChange)
    {
        GameObject go = Ui(name, parent);
        go.tag = "Input";
        Slider s = go.Add<Slider>();
        // Every slider shares the 0.1 to 3 range; a starting value outside it is clamped by the
        // Slider.
        s.minValue = 0.1f;
        s.maxValue = 3f;
        s.value = value;
        // The Action is wrapped because onValueChanged takes UnityAction<float>, a different
        // delegate type.
        s.onValueChanged.AddListener(v => onChange(v));
        return s;
    }

    public static InputField Input(string name, Transform parent)
    {
        GameObject go = Ui(name, parent);
        go.tag = "Input";
        InputField f = go.Add<InputField>();
        // The field's text component is a child Text label with an empty string.
        f.textComponent = Label("Text", go.transform);
        return f;
    }

    public static Canvas Canvas(string name, Transform parent = null)
    {
        // A root canvas is an overlay: centred on the screen, its world units are screen pixels.
        GameObject go = Ui(name, parent);
        // Example: on a 1920x1080 screen the root canvas is placed at (960, 540, 0).
        if (parent == null) go.transform.position = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
        Canvas c = go.Add<Canvas>();
        c.scaleFactor = 1f;
        // The scaler's reference resolution is 1920x1080, and Add leaves its other settings at
        // their defaults.
        go.Add<CanvasScaler>().referenceResolution = new Vector2(1920, 1080);
        return c;
    }

    // A panel shown as the inspector wires it to a button: activated, opaque, taking input.
    public static void Show(CanvasGroup g)
    {
        g.gameObject.SetActive(true);
        g.alpha = 1f;
        g.interactable = true;
        g.blocksRaycasts = true;
    }
}
