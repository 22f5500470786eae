/*
 * Shakes a Cinemachine virtual camera briefly. It loads a noise profile from Resources and
 * attaches a multi-channel Perlin component with that profile and the given frequency. It then
 * passes time, amplitude and 0 to AnimController.Animation, with a callback that writes each value
 * into the amplitude gain.
 */
using Cinemachine;
using UnityEngine;
public static class CamNoiseImpulse
{
    private static NoiseSettings noise6D;
    public static void Impulse(CinemachineVirtualCamera virtualCamera, float amplitude = 0.3f, float frequency = 0.5f, float time = 0.2f)
    {
        // The profile is loaded on every call, before the camera is checked for null.
        noise6D = Resources.Load("6D Wobble") as NoiseSettings;
        Debug.Log(noise6D.name);
        if (virtualCamera == null)
        {
            Debug.LogError("Virtual Camera reference is null!");
            return;
        }
        // Inject Perlin Noise component in runtime & set profile
        virtualCamera.AddCinemachineComponent<CinemachineBasicMultiChannelPerlin>();
        CinemachineBasicMultiChannelPerlin animatedNoise = virtualCamera.GetCinemachineComponent<CinemachineBasicMultiChannelPerlin>();
        animatedNoise.m_NoiseProfile = noise6D;
        animatedNoise.m_FrequencyGain = frequency; // Set Frequency

        // The lambda captures this component, so every animated value lands on the camera's noise.
        AnimController.Animation(time, amplitude, 0f, (value) => { animatedNoise.m_AmplitudeGain = value; }, false);
    }
}
