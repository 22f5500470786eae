// Stand-in for the LuxWater package: a flat sea (no wave displacement) and the wave description holder.
using UnityEngine;

public static class LuxWaterUtils
{
    public struct GersterWavesDescription { }

    public static Vector3 GetGestnerDisplacement(Vector3 WorldPosition, GersterWavesDescription Description, float TimeOffset) => Vector3.zero;
}

public class LuxWater_SetToGeristnerHeight : MonoBehaviour
{
    public LuxWaterUtils.GersterWavesDescription Description;
}
