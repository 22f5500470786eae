using UnityEngine;

// Marker strokes on a photo, the photo twin of LineGeneratorSponge. It sits on the photo's
// line_generator child and is enabled while drawing. Strokes are line objects under this
// transform, seen into renderTexture by the line renderer camera that PhotoInteractionCanvasHandler
// places on the photo; RealtimeHolder shows that texture live. A released stroke is baked into a
// snapshot shown on PreviousHolder. Finishing puts the drawing on FinalHolder (the photo's
// polaroid_lineholder_final, which the photo's saved data is read from).
public class LineGenerator : MonoBehaviour
{
    public GameObject linePrefab;
    public MeshRenderer RealtimeHolder;
    public MeshRenderer PreviousHolder;
    public MeshRenderer FinalHolder;
    public RenderTexture renderTexture;
    // Set when a UI action used this frame's click, so that click starts no stroke.
    [HideInInspector]
    public bool StartedInThisFrame;

    LineHandler activeLine;
    Texture2D snapshot;
    Color selectedColor = Color.red;
    float lineWidth = 2 * WIDTH_PER_SIZE;
    string soundLabel = "Marker";
    Collider photoCollider;
    RaycastHit hitInfo;

    const float WIDTH_PER_SIZE = 0.001f;

    void Start()
    {
        photoCollider = transform.parent.GetComponent<Collider>();
    }

    void Update()
    {
        if (StartedInThisFrame)
        {
            StartedInThisFrame = false;
            return;
        }

        // Only the photo itself is drawn on. A stroke ends on release, wherever the cursor is.
        bool onPhoto = Raycaster.InteractRay(out hitInfo) && hitInfo.collider == photoCollider;
        if (InputManager.IsKeyPress("click") && onPhoto)
        {
            CreateLine();
        }
        if (activeLine == null)
        {
            return;
        }
        if (InputManager.IsKeyRelease("click"))
        {
            LineReleaser(false, false);
        }
        else if (onPhoto && InputManager.IsKeyDown("click"))
        {
            activeLine.UpdateLine(hitInfo.point);
        }
    }

    // The eraser is the colour pure green at three times the size; sound is the stroke's sound
    // label ("Marker" or "Eraser").
    public void SetColor(Color color, float sizeMultiplier, string sound)
    {
        selectedColor = color;
        lineWidth = sizeMultiplier * WIDTH_PER_SIZE;
        soundLabel = sound;
    }

    // Bakes the strokes into PreviousHolder, or with clear wipes the drawing (strokes, labels and
    // the baked texture). With final the result also goes onto FinalHolder, shown while not
    // drawing, and into the photo's saved data.
    public void LineReleaser(bool final, bool clear)
    {
        // The snapshot FinalHolder shows is kept.
        if (snapshot != null && snapshot != FinalHolder.material.mainTexture)
        {
            Destroy(snapshot);
        }

        if (clear)
        {
            snapshot = null;
            PreviousHolder.material.mainTexture = null;
            PreviousHolder.enabled = false;
            foreach (Transform child in transform)
            {
                Destroy(child.gameObject);
            }
        }
        else
        {
            // Read before the line objects go, so the current stroke is in it.
            snapshot = new Texture2D(renderTexture.width, renderTexture.height, TextureFormat.RGB24, false);
            RenderTexture.active = renderTexture;
            snapshot.ReadPixels(new Rect(0, 0, renderTexture.width, renderTexture.height), 0, 0);
            snapshot.Apply();
            RenderTexture.active = null;
            snapshot.filterMode = FilterMode.Point;
            PreviousHolder.material.mainTexture = snapshot;
            PreviousHolder.enabled = true;
            // Text labels under this transform stay.
            foreach (LineHandler line in GetComponentsInChildren<LineHandler>())
            {
                Destroy(line.gameObject);
            }
        }
        activeLine = null;

        if (final)
        {
            FinalHolder.material.mainTexture = clear ? Texture2D.blackTexture : snapshot;
            FinalHolder.enabled = !enabled;
            PreviousHolder.enabled = enabled && !clear;
            PhotoSystem.identifiers[transform.parent.gameObject].SetTransform(transform.parent);
        }
    }

    private void CreateLine()
    {
        PhotoSystem.Instance._notebookSounds.Play().Param("NotebookSounds", soundLabel);
        // Not keeping world position, so the line's local space is this object's, which
        // LineHandler stores its points in.
        GameObject newLine = Instantiate(linePrefab, transform, false);
        activeLine = newLine.GetComponent<LineHandler>();
        LineRenderer lineRenderer = newLine.GetComponent<LineRenderer>();
        lineRenderer.material.color = selectedColor;
        lineRenderer.startWidth = lineWidth;
        lineRenderer.endWidth = lineWidth;
        activeLine.UpdateLine(hitInfo.point);
    }
}
