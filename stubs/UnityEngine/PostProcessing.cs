// Stand-in for Unity's Post Processing Stack v2: volumes, profiles, layers and effect settings as data holders.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Rendering.PostProcessing
{
    /// <summary>
    /// The effect, profile, volume and layer types here only hold values and draw nothing, so
    /// changing a setting alters no rendering as it would in Unity, and a parameter carries only
    /// its value, without Unity's override state.
    /// </summary>
    public class ParameterOverride<T> { public T value; }
    public sealed class FloatParameter : ParameterOverride<float> { }
    public sealed class BoolParameter : ParameterOverride<bool> { }

    public class PostProcessEffectSettings : ScriptableObject
    {
        public bool active = true;
        public BoolParameter enabled = new BoolParameter();
    }

    public sealed class Bloom : PostProcessEffectSettings { public FloatParameter intensity = new FloatParameter(); }
    public sealed class ChromaticAberration : PostProcessEffectSettings { public FloatParameter intensity = new FloatParameter(); }
    public sealed class LensDistortion : PostProcessEffectSettings { public FloatParameter intensity = new FloatParameter(); }
    public sealed class ColorGrading : PostProcessEffectSettings { public FloatParameter postExposure = new FloatParameter(); }
    public sealed class DepthOfField : PostProcessEffectSettings { }
    public sealed class MotionBlur : PostProcessEffectSettings { }
    public sealed class Grain : PostProcessEffectSettings { }

    public sealed class AmbientOcclusion : PostProcessEffectSettings
    {
        public FloatParameter intensity = new FloatParameter(), thicknessModifier = new FloatParameter { value = 1f };
    }

    public sealed class PostProcessProfile : ScriptableObject
    {
        public List<PostProcessEffectSettings> settings = new List<PostProcessEffectSettings>();

        // Null for an effect the profile lacks, as in Unity; the scene's profiles get theirs through AddSettings.
        public T GetSetting<T>() where T : PostProcessEffectSettings => settings.OfType<T>().FirstOrDefault();

        public PostProcessEffectSettings AddSettings(System.Type type)
        {
            var added = (PostProcessEffectSettings)System.Activator.CreateInstance(type);
            added.enabled.value = true;
            settings.Add(added);
            return added;
        }
    }

    public sealed class PostProcessVolume : MonoBehaviour
    {
        PostProcessProfile m_Profile;
        public PostProcessProfile profile
        {
            get { if (m_Profile == null) m_Profile = ScriptableObject.CreateInstance<PostProcessProfile>(); return m_Profile; }
            set => m_Profile = value;
        }
    }

    public sealed class SubpixelMorphologicalAntialiasing
    {
        public enum Quality { Low, Medium, High }
        public Quality quality = Quality.High;
    }

    public sealed class PostProcessLayer : MonoBehaviour
    {
        public enum Antialiasing { None, SubpixelMorphologicalAntialiasing }
        public Antialiasing antialiasingMode;
        public SubpixelMorphologicalAntialiasing subpixelMorphologicalAntialiasing = new SubpixelMorphologicalAntialiasing();
        PostProcessProfile m_Overrides;

        // The layer's own override of an effect, over whatever the volumes give; the layer has one for every effect.
        public T GetSettings<T>() where T : PostProcessEffectSettings
        {
            if (m_Overrides == null) m_Overrides = ScriptableObject.CreateInstance<PostProcessProfile>();
            return m_Overrides.GetSetting<T>() ?? (T)m_Overrides.AddSettings(typeof(T));
        }
    }
}
