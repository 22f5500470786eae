// Stand-in for Cinemachine 2: virtual cameras, the brain that follows the live one, noise and the PostFX extension.
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Rendering.PostProcessing;

namespace Cinemachine
{
    public interface ICinemachineCamera
    {
        string Name { get; }
        GameObject VirtualCameraGameObject { get; }
    }

    public struct LensSettings { public float FieldOfView, Dutch; }

    public abstract class CinemachineVirtualCameraBase : MonoBehaviour, ICinemachineCamera
    {
        static int s_Activations;
        public int m_Priority = 10;
        // Among equal priorities the camera most recently enabled or given a new priority is live, as in Cinemachine.
        internal int m_ActivationOrder;

        public string Name => name;
        public GameObject VirtualCameraGameObject => this == null ? null : gameObject;
        public int Priority
        {
            get => m_Priority;
            set { if (value != m_Priority) { m_Priority = value; m_ActivationOrder = ++s_Activations; } }
        }

        void OnEnable() => m_ActivationOrder = ++s_Activations;
    }

    // Pipeline stages live on the virtual camera's own object (Cinemachine hides them on a child).
    public abstract class CinemachineComponentBase : MonoBehaviour { }

    public class CinemachineVirtualCamera : CinemachineVirtualCameraBase
    {
        public LensSettings m_Lens = new LensSettings { FieldOfView = 40f };
        public T GetCinemachineComponent<T>() where T : CinemachineComponentBase => GetComponent<T>();

        public T AddCinemachineComponent<T>() where T : CinemachineComponentBase
        {
            var existing = GetComponent<T>();
            return existing != null ? existing : gameObject.AddComponent<T>();
        }
    }

    public class NoiseSettings : ScriptableObject { }

    public class CinemachineBasicMultiChannelPerlin : CinemachineComponentBase
    {
        public NoiseSettings m_NoiseProfile;
        /// <summary>
        /// This stub never applies noise, because UpdateLive ignores this component, whereas
        /// Cinemachine shakes the camera by these gains.
        /// </summary>
        public float m_AmplitudeGain = 1f, m_FrequencyGain = 1f;
    }

    public class CinemachineBrain : MonoBehaviour
    {
        [System.Serializable] public class VcamActivatedEvent : UnityEvent<ICinemachineCamera, ICinemachineCamera> { }
        public VcamActivatedEvent m_CameraActivatedEvent = new VcamActivatedEvent();
        CinemachineVirtualCameraBase m_Live;

        public ICinemachineCamera ActiveVirtualCamera => m_Live != null ? m_Live : null;

        static CinemachineBrain()
        {
            PlayerLoop.PostLateUpdate += () =>
            {
                foreach (var brain in FindObjectsOfType<CinemachineBrain>()) if (brain.isActiveAndEnabled) brain.UpdateLive();
            };
        }

        // Picks the enabled virtual camera of highest priority, reports a change (incoming, outgoing),
        // and puts this camera at its pose and lens.
        void UpdateLive()
        {
            CinemachineVirtualCameraBase best = null;
            foreach (var vc in FindObjectsOfType<CinemachineVirtualCameraBase>())
                if (vc.isActiveAndEnabled && (best == null || vc.m_Priority > best.m_Priority
                    || vc.m_Priority == best.m_Priority && vc.m_ActivationOrder > best.m_ActivationOrder)) best = vc;
            var outgoing = ActiveVirtualCamera;
            m_Live = best;
            if (best == null) return;
            // This stub cuts to the live camera at once, whereas Cinemachine's brain blends over
            // its default blend.
            transform.position = best.transform.position;
            transform.rotation = best.transform.rotation;
            if (best is CinemachineVirtualCamera vcam)
            {
                transform.rotation *= Quaternion.Euler(0, 0, vcam.m_Lens.Dutch);
                var cam = GetComponent<Camera>();
                if (cam != null) cam.fieldOfView = vcam.m_Lens.FieldOfView;
            }
            if (!ReferenceEquals(best, outgoing)) m_CameraActivatedEvent.Invoke(best, outgoing);
        }
    }
}

namespace Cinemachine.PostFX
{
    public class CinemachinePostProcessing : MonoBehaviour
    {
        public PostProcessProfile m_Profile = ScriptableObject.CreateInstance<PostProcessProfile>();
        /// <summary>
        /// The body is empty here; in Cinemachine this drops the cached profile copy so that
        /// profile changes are picked up.
        /// </summary>
        public void InvalidateCachedProfile() { }
    }
}
