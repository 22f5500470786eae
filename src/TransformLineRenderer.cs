using UnityEngine;

// Draws this object's LineRenderer through the world positions of Points, every frame, so the
// line follows the points while they move. Points can be swapped at runtime (FishingPuzzle).
public class TransformLineRenderer : MonoBehaviour
{
    public Transform[] Points;
    private LineRenderer lineRenderer;

    void Start()
    {
        lineRenderer = GetComponent<LineRenderer>();
        lineRenderer.useWorldSpace = true;
    }

    // LateUpdate, so the points have already been moved by this frame's animations.
    void LateUpdate()
    {
        lineRenderer.positionCount = Points.Length;
        for (int i = 0; i < Points.Length; i++)
        {
            lineRenderer.SetPosition(i, Points[i].position);
        }
    }
}
