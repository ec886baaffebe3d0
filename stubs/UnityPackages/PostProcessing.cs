// Stands in for the Post Processing package (volume, profile, depth of field settings).
using System;
using System.Collections.Generic;

namespace UnityEngine.Rendering.PostProcessing
{
    [Serializable]
    public abstract class ParameterOverride
    {
        public bool overrideState;
        internal ParameterOverride Clone() { return (ParameterOverride)MemberwiseClone(); }
    }

    [Serializable]
    public class ParameterOverride<T> : ParameterOverride
    {
        public T value;
        public ParameterOverride() { }
        public void Override(T x) { overrideState = true; value = x; }
        public static implicit operator T(ParameterOverride<T> prop) { return prop.value; }
    }

    [Serializable] public sealed class FloatParameter : ParameterOverride<float> { }

    public abstract class PostProcessEffectSettings : ScriptableObject { }

    public sealed class DepthOfField : PostProcessEffectSettings
    {
        public FloatParameter focusDistance = new FloatParameter { value = 10f };
    }

    public sealed class PostProcessProfile : ScriptableObject
    {
        public List<PostProcessEffectSettings> settings = new List<PostProcessEffectSettings>();

        /// <summary>
        /// A second effect of the same type is simply added here. The package's AddSettings throws
        /// when the profile already holds that effect type.
        /// </summary>
        public T AddSettings<T>() where T : PostProcessEffectSettings
        {
            var s = CreateInstance<T>();
            settings.Add(s);
            return s;
        }

        public bool TryGetSettings<T>(out T outSetting) where T : PostProcessEffectSettings
        {
            outSetting = (T)settings.Find(s => s is T);
            return outSetting != null;
        }
    }

    // profile is the volume's own copy of sharedProfile, made on first use as in Unity.
    public sealed class PostProcessVolume : MonoBehaviour
    {
        public PostProcessProfile sharedProfile;
        [NonSerialized] PostProcessProfile m_InternalProfile;

        public PostProcessProfile profile
        {
            get
            {
                if (m_InternalProfile == null)
                {
                    m_InternalProfile = ScriptableObject.CreateInstance<PostProcessProfile>();
                    if (sharedProfile != null)
                        foreach (PostProcessEffectSettings s in sharedProfile.settings)
                            m_InternalProfile.settings.Add(Copy(s));
                }
                return m_InternalProfile;
            }
            set { m_InternalProfile = value; }
        }

        static PostProcessEffectSettings Copy(PostProcessEffectSettings s)
        {
            var c = (PostProcessEffectSettings)ScriptableObject.CreateInstance(s.GetType());
            foreach (var f in s.GetType().GetFields())
            {
                object v = f.GetValue(s);
                f.SetValue(c, v is ParameterOverride p ? p.Clone() : v);
            }
            return c;
        }
    }
}
