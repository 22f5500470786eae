/*
 * Pauses spline animation while the object is off-screen.
 */
using UnityEngine;
using UnityEngine.Splines;

public class DisableSplineAnimateIfNotVisible : MonoBehaviour
{
    void Update()
    {
        var v = QHelpers.MainCamera.GetComponent<Camera>().WorldToViewportPoint(transform.position);

        // Viewport 0..1 is padded by 0.2 on each side, and a positive z means the object is in
        // front of the camera.
        var enable = v.x > -0.2f && v.x < 1.2f && v.y > -0.2f && v.y < 1.2f      && v.z > 0;
        GetComponent<SplineAnimate>().enabled = enable;
    }
}
