// Stands in for Unity's uGUI (UnityEngine.UI), its canvas components and UnityEngine.Events.
using System;
using System.Collections.Generic;
using System.Reflection;
using DG.Tweening;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    // A listener wired as the inspector does: kept through Instantiate, its target remapped to the clone.
    [Serializable]
    public class PersistentCall
    {
        public Object target;
        public string methodName;
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        [SerializeField] List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();

        // The stand-in's own form of the editor's UnityEventTools.AddPersistentListener.
        protected void AddPersistent(Delegate call)
        {
            if (call.Target is Object o) m_PersistentCalls.Add(new PersistentCall { target = o, methodName = call.Method.Name });
            else throw new ArgumentException("A persistent listener needs a UnityEngine.Object target");
        }

        protected void InvokePersistent(object[] args)
        {
            foreach (PersistentCall pc in m_PersistentCalls.ToArray())
            {
                if (pc.target == null) continue;
                foreach (MethodInfo m in pc.target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (m.Name != pc.methodName) continue;
                    int n = m.GetParameters().Length;
                    if (n == args.Length) { m.Invoke(pc.target, args); break; }
                    if (n == 0) { m.Invoke(pc.target, null); break; }
                }
            }
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        [NonSerialized] List<UnityAction> calls;
        List<UnityAction> Calls { get { return calls ??= new List<UnityAction>(); } }
        public void AddListener(UnityAction call) { Calls.Add(call); }
        public void AddPersistentListener(UnityAction call) { AddPersistent(call); }
        public void Invoke()
        {
            InvokePersistent(new object[0]);
            foreach (UnityAction c in Calls.ToArray()) c();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        [NonSerialized] List<UnityAction<T0>> calls;
        List<UnityAction<T0>> Calls { get { return calls ??= new List<UnityAction<T0>>(); } }
        public void AddListener(UnityAction<T0> call) { Calls.Add(call); }
        public void Invoke(T0 arg0)
        {
            InvokePersistent(new object[] { arg0 });
            foreach (UnityAction<T0> c in Calls.ToArray()) c(arg0);
        }
    }
}

namespace UnityEngine
{
    public class Canvas : Behaviour
    {
        public float scaleFactor = 1f;
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool interactable = true;
        public bool blocksRaycasts = true;
    }

    // The alpha that Graphic.CrossFadeAlpha moves (a plain holder here, not a component).
    public class CanvasRenderer
    {
        float alpha = 1f;
        public float GetAlpha() { return alpha; }
        public void SetAlpha(float alpha) { this.alpha = alpha; }
    }
}

namespace UnityEngine.UI
{
    public class CanvasScaler : UIBehaviour
    {
        public Vector2 referenceResolution = new Vector2(800, 600);
    }

    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] Color m_Color = Color.white;
        [SerializeField] bool m_RaycastTarget = true;
        CanvasRenderer m_CanvasRenderer;
        [NonSerialized] Tween crossFade;

        public virtual Color color { get { return m_Color; } set { m_Color = value; } }
        public virtual bool raycastTarget { get { return m_RaycastTarget; } set { m_RaycastTarget = value; } }
        public CanvasRenderer canvasRenderer { get { return m_CanvasRenderer ??= new CanvasRenderer(); } }

        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
        {
            crossFade.Kill();
            crossFade = DOTween.To(canvasRenderer.GetAlpha, canvasRenderer.SetAlpha, alpha, duration).SetEase(Ease.Linear).SetUpdate(ignoreTimeScale).SetTarget(this);
        }
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic
    {
        [SerializeField] string m_Text = "";
        public virtual string text { get { return m_Text; } set { m_Text = value ?? ""; } }
    }

    public class Image : MaskableGraphic { }

    public class Selectable : UIBehaviour
    {
        [SerializeField] bool m_Interactable = true;

        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }

        // Interactable when itself and every CanvasGroup above it allow interaction.
        public virtual bool IsInteractable()
        {
            if (!m_Interactable) return false;
            for (Transform t = transform; t != null; t = t.parent)
            {
                CanvasGroup cg = t.GetComponent<CanvasGroup>();
                if (cg == null || !cg.enabled) continue;
                if (!cg.interactable) return false;
            }
            return true;
        }

        public virtual void Select()
        {
            if (EventSystem.current != null) EventSystem.current.SetSelectedGameObject(gameObject);
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || !IsInteractable()) return;
            m_OnClick.Invoke();
        }
    }

    public class Slider : Selectable
    {
        [Serializable] public class SliderEvent : UnityEvent<float> { }
        [SerializeField] SliderEvent m_OnValueChanged = new SliderEvent();
        [SerializeField] float m_Value;
        public float minValue = 0f;
        public float maxValue = 1f;

        public SliderEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
        public virtual float value { get { return m_Value; } set { Set(value, true); } }

        void Set(float input, bool notify)
        {
            float v = Mathf.Clamp(input, Mathf.Min(minValue, maxValue), Mathf.Max(minValue, maxValue));
            if (v == m_Value) return;
            m_Value = v;
            if (notify) m_OnValueChanged.Invoke(v);
        }
    }

    // Typing reaches it through Devices.TypeText while it is selected and focused; Enter ends the edit.
    public class InputField : Selectable, ISelectHandler, IDeselectHandler, IPointerClickHandler
    {
        [SerializeField] string m_Text = "";
        public Text textComponent;
        [NonSerialized] bool focused;

        public bool isFocused { get { return focused; } }

        /// <summary>
        /// Setting the text raises no value-changed event and applies no character limit or
        /// validation here, unlike uGUI's InputField, which has onValueChanged.
        /// </summary>
        public string text
        {
            get { return m_Text; }
            set
            {
                string v = value ?? "";
                if (v == m_Text) return;
                m_Text = v;
                if (textComponent != null) textComponent.text = v;
            }
        }

        /// <summary>
        /// Focus takes effect at once here. uGUI's InputField only records the request and focuses
        /// on its next update.
        /// </summary>
        public void ActivateInputField()
        {
            if (!IsActive() || !IsInteractable()) return;
            if (EventSystem.current != null && EventSystem.current.currentSelectedGameObject != gameObject) Select();
            focused = true;
        }

        public void DeactivateInputField() { focused = false; }

        public virtual void OnSelect(BaseEventData eventData) { ActivateInputField(); }
        public virtual void OnDeselect(BaseEventData eventData) { DeactivateInputField(); }
        public virtual void OnPointerClick(PointerEventData eventData) { if (eventData.button == PointerEventData.InputButton.Left) ActivateInputField(); }

        /// <summary>
        /// Enter only clears the focus flag here. uGUI's InputField also raises onEndEdit, which
        /// this stub does not have.
        /// </summary>
        void Update()
        {
            var kb = InputSystem.Keyboard.current;
            if (focused && kb.enterKey.wasPressedThisFrame) DeactivateInputField();
        }
    }
}
