// Stand-in for the post-processing stack (UnityEngine.Rendering.PostProcessing): volumes, profiles
// and effect settings kept as values; nothing is rendered.
using System;
using System.Collections.Generic;

namespace UnityEngine.Rendering.PostProcessing
{
    public class ParameterOverride<T>
    {
        public T value;
        public bool overrideState;
    }
    public class BoolParameter : ParameterOverride<bool> { }
    public class FloatParameter : ParameterOverride<float> { }

    public class PostProcessEffectSettings
    {
        public bool active = true;
        public BoolParameter enabled = new BoolParameter { value = true };
    }
    public class Bloom : PostProcessEffectSettings { }
    public class ChromaticAberration : PostProcessEffectSettings { }
    public class MotionBlur : PostProcessEffectSettings { }
    public class AmbientOcclusion : PostProcessEffectSettings
    {
        public FloatParameter intensity = new FloatParameter(), radius = new FloatParameter { value = 0.25f };
    }
    public class ColorGrading : PostProcessEffectSettings
    {
        public FloatParameter saturation = new FloatParameter(), brightness = new FloatParameter();
    }
    public class DepthOfField : PostProcessEffectSettings
    {
        public FloatParameter focusDistance = new FloatParameter { value = 10f };
    }

    // A profile holds one setting of each kind, made when first asked for.
    public class PostProcessProfile : Object
    {
        Dictionary<Type, PostProcessEffectSettings> settings = new Dictionary<Type, PostProcessEffectSettings>();
        public T GetSetting<T>() where T : PostProcessEffectSettings, new()
        {
            // An effect the profile does not hold yet is made and kept here, so this never returns
            // null; the real GetSetting returns null for an effect the profile lacks.
            if (!settings.TryGetValue(typeof(T), out var s)) settings[typeof(T)] = s = new T();
            return (T)s;
        }
    }

    public class PostProcessVolume : Behaviour
    {
        public PostProcessProfile profile = new PostProcessProfile();
    }

    public class PostProcessLayer : Behaviour
    {
        public enum Antialiasing { None, FastApproximateAntialiasing }
        public Antialiasing antialiasingMode;
    }
}
