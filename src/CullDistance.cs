using UnityEngine;

// On the main scene's program object. The detail distance setting (0 lowest, 1 highest) sets how
// far the main camera draws objects on DetailLayers; other layers keep 0, which means the far clip
// plane.
public class CullDistance : MonoBehaviour
{
    public LayerMask DetailLayers;
    public float MinDistance = 30f;
    public float MaxDistance = 150f;

    public void SetDetailDistance(float value)
    {
        float[] distances = new float[32];
        for (int layer = 0; layer < 32; layer++)
        {
            if ((DetailLayers & (1 << layer)) != 0)
            {
                distances[layer] = Mathf.Lerp(MinDistance, MaxDistance, value);
            }
        }
        QHelpers.MainCamera.GetComponent<Camera>().layerCullDistances = distances;
    }
}
