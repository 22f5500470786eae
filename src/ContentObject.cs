using UnityEngine;

// A photo challenge subject. It lists itself in PhotoSystem.contentObjects, and a photo taken
// while it is in view reports Mapping, the key of its PhotoSystem.mappings entry.
public class ContentObject : MonoBehaviour
{
    public string Mapping;
    const float MAX_DISTANCE = 50f;

    void Start()
    {
        PhotoSystem.Instance.contentObjects.Add(this);
    }

    // In view means: active, in front of the photo (main) camera, inside its frame, within
    // MAX_DISTANCE, and no static object between the camera and the middle of the object.
    public string VisibilityCheck()
    {
        if (!isActiveAndEnabled)
        {
            return null;
        }

        Camera camera = QHelpers.MainCamera.GetComponent<Camera>();
        Renderer objectRenderer = GetComponentInChildren<Renderer>();
        Vector3 point = objectRenderer ? objectRenderer.bounds.center : transform.position;

        Vector3 v = camera.WorldToViewportPoint(point);
        if (v.z <= 0 || v.z > MAX_DISTANCE || v.x < 0 || v.x > 1 || v.y < 0 || v.y > 1)
        {
            return null;
        }

        // The object's own colliders do not hide it.
        if (Physics.Linecast(camera.transform.position, point, out RaycastHit hit, Raycaster.StaticObjectsMask()) && !hit.transform.IsChildOf(transform))
        {
            return null;
        }
        return Mapping;
    }
}
