// Engine stand-in (not Unity's API): Instantiate's copy, as Unity's serializer does it (hierarchy, serialized fields, remapped references).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine.StandIn
{
    internal static class Cloner
    {
        static readonly Assembly standIn = typeof(Object).Assembly;
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static Object Instantiate(Object original, Transform parent, bool worldStays, Vector3? pos, Quaternion? rot)
        {
            if (Object.Dead(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            var src = original as GameObject ?? (original as Component)?.go;
            // Unity's Instantiate also copies ScriptableObjects and other Object types; here any
            // Object that is neither a GameObject nor a component throws.
            if (src == null) throw new ArgumentException("Only GameObjects and components are cloned by this stand-in.");
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var sd = parent != null ? parent.go.sd : Engine.Target();
            var root = CloneGo(src, map, sd);
            root.name = src.name + "(Clone)";
            foreach (var kv in map.ToList())
                if (kv.Key is Component sc && !(sc is Transform)) CopyComponent(sc, (Component)kv.Value, map);
            var t = root.tr;
            if (parent != null) { t.par = parent; parent.children.Add(t); }
            if (pos.HasValue) { t.position = pos.Value; t.rotation = rot.Value; }
            else if (parent == null || worldStays)
            {
                t.position = src.tr.position; t.rotation = src.tr.rotation;
                t.ls = Transform.Div(src.tr.lossyScale, parent != null ? parent.lossyScale : Vector3.one);
            }
            if (root.activeInHierarchy) Engine.Activate(root);
            return original is GameObject ? root : map[original];
        }

        static GameObject CloneGo(GameObject src, Dictionary<Object, Object> map, SceneData sd)
        {
            var t = (Transform)Activator.CreateInstance(src.tr.GetType(), true);
            t.CopyFrom(src.tr);
            var g = new GameObject(src.name, t, true) { layer = src.layer, tag = src.tag };
            g.active = src.active;
            g.sd = sd; sd?.objects.Add(g);
            map[src] = g; map[src.tr] = t;
            foreach (var c in src.components)
            {
                if (c is Transform) continue;
                var cc = (Component)Activator.CreateInstance(c.GetType(), true);
                cc.go = g;
                g.components.Add(cc);
                map[c] = cc;
            }
            foreach (var child in src.tr.children)
            {
                var cg = CloneGo(child.go, map, sd);
                cg.tr.par = t; t.children.Add(cg.tr);
            }
            return g;
        }

        static void CopyComponent(Component src, Component dst, Dictionary<Object, Object> map)
        {
            if (src is Behaviour b) ((Behaviour)dst).isEnabled = b.isEnabled;
            for (var t = src.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != null; t = t.BaseType)
                CopyFields(t, src, dst, map, 0);
        }

        static void CopyFields(Type t, object src, object dst, Dictionary<Object, Object> map, int depth)
        {
            bool all = t.Assembly == standIn;
            foreach (var f in t.GetFields(Fields))
            {
                if (!Serialized(f, all)) continue;
                f.SetValue(dst, Copy(f.GetValue(src), f.FieldType, map, all, depth));
            }
        }

        // Engine types keep all their state; game types keep public and [SerializeField] fields of serializable types.
        static bool Serialized(FieldInfo f, bool all)
        {
            if (f.IsDefined(typeof(NonSerializedAttribute), false)) return false;
            if (all) return true;
            if (f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false))) return false;
            return SerializableType(f.FieldType);
        }

        static bool SerializableType(Type t)
        {
            if (t.IsArray) return t.GetArrayRank() == 1 && SerializableElement(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return SerializableElement(t.GetGenericArguments()[0]);
            return SerializableElement(t);
        }
        static bool SerializableElement(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsArray || t.IsAbstract) return false;
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return false;
            return t.IsDefined(typeof(SerializableAttribute), false) || t.Assembly == standIn;
        }
        static bool PlainSerializableClass(Type t) => t.IsClass && !t.IsAbstract && t != typeof(string) && !typeof(Object).IsAssignableFrom(t)
            && !typeof(Delegate).IsAssignableFrom(t) && t.IsDefined(typeof(SerializableAttribute), false);

        static object New(Type t)
        {
            try { return Activator.CreateInstance(t, true); }
            catch (MissingMethodException) { return RuntimeHelpers.GetUninitializedObject(t); }
        }

        static object Copy(object v, Type declared, Dictionary<Object, Object> map, bool all, int depth)
        {
            if (v == null)
            {
                if (all || depth > 7) return null;
                if (declared.IsArray) return Array.CreateInstance(declared.GetElementType(), 0);
                if (declared.IsGenericType && declared.GetGenericTypeDefinition() == typeof(List<>)) return New(declared);
                return PlainSerializableClass(declared) ? New(declared) : null;
            }
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
            if (v is Delegate d) return Remap(d, map);
            var t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || v is decimal || t.IsPointer) return v;
            if (depth > 10) return all ? v : null;
            if (t.IsArray)
            {
                var a = (Array)v; var et = t.GetElementType();
                if (a.Rank != 1) return a.Clone();
                var na = Array.CreateInstance(et, a.Length);
                for (int i = 0; i < a.Length; i++) na.SetValue(Copy(a.GetValue(i), et, map, all, depth + 1), i);
                return na;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var et = t.GetGenericArguments()[0]; var nl = (IList)Activator.CreateInstance(t);
                foreach (var e in (IList)v) nl.Add(Copy(e, et, map, all, depth + 1));
                return nl;
            }
            if (v is IDictionary dict && t.IsGenericType)
            {
                var nd = (IDictionary)Activator.CreateInstance(t);
                var vt = t.GetGenericArguments().Last();
                foreach (DictionaryEntry e in dict) nd[e.Key] = Copy(e.Value, vt, map, all, depth + 1);
                return nd;
            }
            bool ours = t.Assembly == standIn;
            if (!ours && !t.IsDefined(typeof(SerializableAttribute), false)) return v;
            if (t.IsValueType && t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).All(f => f.FieldType.IsPrimitive || f.FieldType.IsEnum || (f.FieldType.IsValueType && f.FieldType.Assembly == standIn)))
                return v;
            var n = t.IsValueType ? v : New(t);
            if (t.IsValueType) n = RuntimeHelpers.GetObjectValue(v);
            for (var bt = t; bt != null && bt != typeof(object) && bt != typeof(ValueType); bt = bt.BaseType) CopyFields(bt, v, n, map, depth + 1);
            return n;
        }

        static Delegate Remap(Delegate d, Dictionary<Object, Object> map)
        {
            Delegate res = null;
            foreach (var x in d.GetInvocationList())
            {
                var nx = x;
                if (x.Target is Object o && map.TryGetValue(o, out var m)) nx = Delegate.CreateDelegate(x.GetType(), m, x.Method);
                res = Delegate.Combine(res, nx);
            }
            return res;
        }
    }
}
