// Stand-in for the Post-processing Stack v2 PostProcessProfile: an asset holding a list of effect
// settings, which can be added, found and removed by type. Nothing is rendered.
using System;
using System.Collections.Generic;

namespace UnityEngine.Rendering.PostProcessing
{
    public sealed class PostProcessProfile : ScriptableObject
    {
        public List<PostProcessEffectSettings> settings = new List<PostProcessEffectSettings>();

        public bool isDirty = true;

        public T AddSettings<T>() where T : PostProcessEffectSettings
        {
            return (T)AddSettings(typeof(T));
        }

        public PostProcessEffectSettings AddSettings(Type type)
        {
            if (HasSettings(type)) throw new InvalidOperationException("An effect of this type is already in the profile.");
            PostProcessEffectSettings effect = (PostProcessEffectSettings)CreateInstance(type);
            effect.active = true;
            settings.Add(effect);
            isDirty = true;
            return effect;
        }

        public PostProcessEffectSettings AddSettings(PostProcessEffectSettings effect)
        {
            if (HasSettings(effect.GetType())) throw new InvalidOperationException("An effect of this type is already in the profile.");
            settings.Add(effect);
            isDirty = true;
            return effect;
        }

        public void RemoveSettings<T>() where T : PostProcessEffectSettings { RemoveSettings(typeof(T)); }

        public void RemoveSettings(Type type)
        {
            // Every effect of exactly this type is removed, and a type that is not in the list is
            // no error; the real RemoveSettings removes only the first match and throws when there
            // is none.
            settings.RemoveAll(s => s != null && s.GetType() == type);
            isDirty = true;
        }

        public bool HasSettings<T>() where T : PostProcessEffectSettings { return HasSettings(typeof(T)); }

        public bool HasSettings(Type type)
        {
            foreach (PostProcessEffectSettings s in settings) if (s != null && s.GetType() == type) return true;
            return false;
        }

        public T GetSetting<T>() where T : PostProcessEffectSettings
        {
            foreach (PostProcessEffectSettings s in settings)
            {
                T t = s as T;
                if (t != null) return t;
            }
            return null;
        }

        public bool TryGetSettings<T>(out T outSetting) where T : PostProcessEffectSettings
        {
            outSetting = GetSetting<T>();
            return outSetting != null;
        }
    }
}
