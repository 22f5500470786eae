/*
 * Lets the player scrub a surface with a dry or wet sponge and checks whether the surface ends up
 * clean enough. An interaction trigger calls Setup, which turns on the sponge, its render camera
 * and the per-frame logic in Update. While the mouse is held on the glass collider, Update feeds
 * points into a LineHandler and sets the FMOD loop's volume and pitch from mouse speed. On
 * release, LineReleaser copies the render texture onto PreviousHolder and deletes the live stroke
 * objects. When the zoom camera exits, doneChecker samples the render texture to decide
 * completion, then switches the logic off until Setup runs again.
 */
using FMOD.Studio;
using FMODUnity;
using System;
using System.Collections.Generic;
using Unity.Collections;
using UnityEngine;
using UnityEngine.Rendering;

public class LineGeneratorSponge : MonoBehaviour
{
    public UnityEngine.GameObject linePrefab;
    public UnityEngine.GameObject lineTipPrefab;
    LineHandler activeLine;
    private float maxMouseSpeed = 2f;
    private float maxVolume = 0.7f;

    public Material redMarker;
    public Material blueMarker;
    public Material eraserMarker;
    Material selectedMaterial;
    public MeshRenderer PreviousHolder;
    public MeshRenderer RealtimeHolder;
    public RenderTexture renderTexture;
    Texture2D snapshot;
    Vector3 mousePosWorld = Vector3.zero;
    string soundString = "";
    private GameObject sponge;
    private float normalizedMouseSpeed;
    [SerializeField]
    private EventReference _NotebookEvent;
    private FMOD.Studio.EventInstance oneshotInstance;
    private FMOD.Studio.EventInstance loopInstance;

    /// <summary>
    /// Keys are voice lines that soundSubPlayer plays at most once; it indexes this dictionary
    /// directly, so a key added here must exist before it is played.
    /// </summary>
    Dictionary<string, bool> eventPlayedCheck = new Dictionary<string, bool>();
    GameObject spongeWet;
    GameObject spongeDry;
    Collider glassCollider;

    void Start()
    {
        spongeDry = transform.parent.Find("sponge/sponge_dry").gameObject;
        spongeWet = transform.parent.Find("sponge/sponge_wet").gameObject;
        transform.parent.Find("sponge").gameObject.SetActive(false);

        selectedMaterial = redMarker;
        linePrefab.GetComponent<LineRenderer>().material = selectedMaterial;

        // Fetch the Collider from the GameObject
        glassCollider = transform.parent.Find("sponge_collider").GetComponent<Collider>();

        sponge = transform.parent.Find("sponge").gameObject;

        // Two hookups drive the whole flow: the zoom slot's interaction calls interactTriggered to
        // start scrubbing, and the camera's Exited event calls doneChecker to end it.
        transform.parent.Find("sponge_zoomslot").GetComponent<InteractTrigger>().AddSimpleResponse(interactTriggered);
        transform.parent.Find("spongerenderer_camera").GetComponent<Camera>().enabled = false;

        loopInstance = RuntimeManager.CreateInstance(_NotebookEvent);
        loopInstance.set3DAttributes(RuntimeUtils.To3DAttributes(sponge));
        loopInstance.setParameterByNameWithLabel("Sponge Interaction", "Dry Scrub");
        transform.parent.Find("sponge_zoomslot/sponge_dirt_CINECAM/sponge_dirt_slot").GetComponent<CineCamera>().Exited += doneChecker;

        pixelCoordinates = new Vector2Int[] { new Vector2Int(64, 78), new Vector2Int(64, 96), new Vector2Int(58, 88), new Vector2Int(70, 88) };
        eventPlayedCheck.Add("Great Negative", false);
        eventPlayedCheck.Add("nice", false);
        eventPlayedCheck.Add("Huh", false);
        eventPlayedCheck.Add("not gonna work", false);
    }

    void interactTriggered()
    {
        // The checks are independent, so if both items are held, the wet branch runs second and
        // its Setup and sound labels win.
        if (Inventory.HasItem("sponge"))
        {
            Setup(Color.red, true);
            soundString = "Dry Touch";
            loopInstance.setParameterByNameWithLabel("Sponge Interaction", "Dry Scrub");
            // Queues the dry-sponge remark three seconds after setup; soundSubPlayer makes it a
            // one-time line.
            Timeout.SetTimeout(3, delegate { soundSubPlayer("not gonna work"); });

        }
        if (Inventory.HasItem("sponge_wet"))
        {
            Setup(Color.green, false);
            soundString = "Wet Touch";
            loopInstance.setParameterByNameWithLabel("Sponge Interaction", "Wet Scrub");
        }

    }

    void Setup(Color color, bool isDry)
    {
        SetColor(color);
        spongeDry.SetActive(isDry);
        spongeWet.SetActive(!isDry);
        transform.parent.Find("sponge_zoomslot/sponge_dirt_CINECAM/sponge_dirt_slot").GetComponent<CineCamera>().EnterClicked();
        active = true;
        transform.parent.Find("sponge").gameObject.SetActive(true);
        transform.parent.Find("spongerenderer_camera").GetComponent<Camera>().enabled = true;
        // Clearing alreadyRan lets the next camera exit run doneChecker again.
        alreadyRan = false;
    }

    bool active = false;
    void Update()
    {
        if (!active)
            return;

        // A press starts a stroke only if it lands on the glass collider; initialHit is kept so
        // later frames can tell where the drag began.
        if (InputManager.IsKeyPress("click"))
        {
            if (Raycaster.InteractRay(out initialHit))
            {
                if (initialHit.collider == glassCollider)
                {
                    sponge.SetActive(true);
                    CreateLine();
                    playOneShot("");
                }

            }

        }

        // Everything below runs only when the interaction ray hits something, including the
        // release that bakes a stroke.
        if (Raycaster.InteractRay(out hitInfo))
        {
            if (InputManager.IsKeyRelease("click"))
            {
                if (activeLine != null)
                {
                    LineReleaser();
                    loopInstance.setParameterByName("Scrub Volume", 0f);
                    playOneShot("");
                }
            }
            if (activeLine != null)
            {
                // Drawing continues only while the drag began on the glass and the cursor is still
                // on it; the early return skips the hover logic below.
                if (initialHit.collider == glassCollider)
                {
                    if (hitInfo.collider == glassCollider)
                    {
                        if (InputManager.IsKeyDown("click"))
                        {
                            mousePosWorld = hitInfo.point;
                            spongeTransformer();
                            activeLine.UpdateLine(mousePosWorld);
                            AudioDealer();
                            return;
                        }
                    }

                }
            }
            // Button held but off the glass or with no stroke: the scrub loop is muted.
            if (InputManager.IsKeyDown("click"))
            {
                loopInstance.setParameterByName("Scrub Volume", 0f);
                return;
            }
            if (!InputManager.IsKeyDown("click"))
            {
                // Hovering without clicking shows the sponge just off the hit point, tilted 30
                // degrees, so it reads as not touching.
                if (hitInfo.collider == glassCollider)
                {
                    sponge.SetActive(true);
                    spongeTransformer(0.1f, 30);
                    return;

                }
                else
                {
                    sponge.SetActive(false);
                    loopInstance.setParameterByName("Scrub Volume", 0f);
                }
            }
        }

    }
    Vector2Int[] pixelCoordinates;
    /// <summary>
    /// Succeeds only when the pixel at (64, 88) and every listed coordinate read exactly green; any
    /// other colour returns early. The texture is destroyed on every path.
    /// </summary>
    void pixelChecker(Vector2Int[] pixelCoordinates)
    {
        Texture2D snapshot = new Texture2D(renderTexture.width, renderTexture.height);
        // Set the active RenderTexture to the one you want to read the pixel from
        RenderTexture.active = renderTexture;
        // Read the pixel from the RenderTexture into the Texture2D
        snapshot.ReadPixels(new Rect(0, 0, renderTexture.width, renderTexture.height), 0, 0);
        // Apply the changes to the Texture2D
        snapshot.Apply();

        // Get the pixel color at position x, y
        Color middle = snapshot.GetPixel(64, 88);

        if (middle != Color.green) {
            Destroy(snapshot);
            return;
        }
        foreach (var coord in pixelCoordinates)
        {
            Color pixelColor = snapshot.GetPixel(coord.x, coord.y);

            if (pixelColor != Color.green)
            {
                Destroy(snapshot);
                return;
            }

        }
        Destroy(snapshot);
        PuzzleManager.GetPuzzle<PhotoBoothPuzzle>().CleaningCompleted();
        // If doneChecker already passed, it marked this line as played, so only its "nice" line is
        // heard.
        soundSubPlayer("Huh");
    }
    bool alreadyRan;
    /// <summary>
    /// Runs once per session, when the zoom camera exits. It first reduces the whole render texture
    /// to one pixel and passes if that pixel's green channel is above 0.64, then runs the stricter
    /// per-pixel check.
    /// </summary>
    void doneChecker()
    {

        // Exited can fire again after the first check; alreadyRan keeps the completion logic from
        // repeating until Setup resets it.
        if (alreadyRan)
            return;
        loopInstance.setParameterByName("Scrub Volume", 0f);
        transform.parent.Find("sponge").gameObject.SetActive(false);

        RenderTexture temporary = RenderTexture.GetTemporary(1, 1, 0, renderTexture.format);
        Graphics.Blit(renderTexture, temporary);
        AsyncGPUReadbackRequest request = AsyncGPUReadback.Request(temporary);
        // Blocks until the GPU readback finishes so the pixel can be read in the same frame.
        request.WaitForCompletion();
        NativeArray<Color32> pixelData = request.GetData<Color32>();

        // Ensure there's data before reading
        if (pixelData.Length > 0)
        {
            // Color32 converts to Color with channels in 0..1, which is the scale the threshold
            // uses.
            Color pixelColor = pixelData[0]; // Get the color at (0,0)
            float threshold = .64f;

            if (pixelColor.g > threshold)
            {
                PuzzleManager.GetPuzzle<PhotoBoothPuzzle>().CleaningCompleted();
                soundSubPlayer("nice");
                eventPlayedCheck["Huh"] = true;
            }
        }

        // Release the temporary texture
        RenderTexture.ReleaseTemporary(temporary);
        // The camera is disabled after sampling, which keeps the texture fixed once scrubbing
        // ends; pixelChecker still reads it after this.
        transform.parent.Find("spongerenderer_camera").GetComponent<Camera>().enabled = false;
        pixelChecker(pixelCoordinates);

        // pixelChecker leaves the render texture active, so it is reset here.
        RenderTexture.active = null;
        active = false;
        alreadyRan = true;
    }

    public void SetColor(Color color, float sizeMultiplier = 2f)
    {
        // Every colour is written onto the redMarker material itself, which CreateLine then reads
        // back through selectedMaterial.
        selectedMaterial = redMarker;
        selectedMaterial.color = color;
        loopInstance.start();
        playOneShot("");
    }

    /// <summary>
    /// Example: a look delta of magnitude 500 gives 500 × 0.002 = 1, divided by 2 gives 0.5, so the
    /// volume is 0.5 and the pitch is clamped up to 0.9. A magnitude of 1000 gives a volume capped
    /// at 0.7 and a pitch of 1.0.
    /// </summary>
    private void AudioDealer(bool ending= false)
    {
        Vector2 mouseSpeed = InputManager.DeltaLookVector;
        float multiplier = .002f;
        float combinedMouseSpeeds = mouseSpeed.magnitude * multiplier;
        normalizedMouseSpeed = Mathf.Clamp(combinedMouseSpeeds / maxMouseSpeed, 0f, maxVolume);
        loopInstance.setParameterByName("Scrub Volume", ending? 0f : normalizedMouseSpeed);
        float pitch = Mathf.Clamp(combinedMouseSpeeds / maxMouseSpeed, .9f, 1.1f);
     loopInstance.setPitch(pitch);

    }
    private void OnDisable()
    {
        loopInstance.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
        loopInstance.release();
    }

    void playOneShot(string labelSuffix = "")
    {
        // A fresh instance is made per call; releasing right after start lets FMOD free it once it
        // finishes playing.
        oneshotInstance = RuntimeManager.CreateInstance(_NotebookEvent);
        oneshotInstance.set3DAttributes(RuntimeUtils.To3DAttributes(sponge));

        oneshotInstance.setParameterByNameWithLabel("Sponge Interaction", soundString + labelSuffix);
        oneshotInstance.start();
        oneshotInstance.release();
    }

    /// <summary>
    /// Bakes what the render camera sees into a point-filtered texture on PreviousHolder, so the
    /// stroke stays visible after its line object is removed.
    /// </summary>
    public void LineReleaser()
    {
        AudioDealer(true);
        // The previous snapshot is destroyed before being replaced so textures do not pile up
        // across strokes.
        if (snapshot != null)
        {
            UnityEngine.Object.Destroy(snapshot);
        }

        snapshot = new Texture2D(renderTexture.width, renderTexture.height, TextureFormat.RGB24, false);
        RenderTexture.active = renderTexture;
        snapshot.ReadPixels(new Rect(0, 0, renderTexture.width, renderTexture.height), 0, 0);
        snapshot.Apply();
        snapshot.filterMode = FilterMode.Point;

        PreviousHolder.material.mainTexture = snapshot;
        PreviousHolder.enabled = true;

        if (activeLine != null)
        {
            Destroy(activeLine.gameObject);
        }
        activeLine = null;

        // Destroy all child objects
        foreach (Transform child in transform)
        {
            Destroy(child.gameObject);
        }


    }
    Ray ray;
    RaycastHit hitInfo;
    RaycastHit initialHit;
    void spongeTransformer(float xDistance = 0f, float zRotation = 0f)
    {

        // Position and local rotation are reset every call, so the mouse-driven Rotate calls below
        // only add that frame's small wobble.
        sponge.transform.position = hitInfo.point;
        sponge.transform.localPosition += new Vector3(xDistance, 0, 0);
        // Define your local rotation in Euler angles (X, Y, and Z)
        Vector3 localEulerAngles = new Vector3(0, 0, zRotation);
        // Convert Euler angles to a Quaternion rotation
        Quaternion localRotation = Quaternion.Euler(localEulerAngles);
        // Apply the local rotation to the sponge
        sponge.transform.localRotation = localRotation;
        float rotateSpeed = 1f;
        float pitch = InputManager.DeltaLookVector.x * rotateSpeed;
        float yaw = InputManager.DeltaLookVector.y * rotateSpeed;
        sponge.transform.Rotate(Vector3.right, pitch * Time.deltaTime);
        sponge.transform.Rotate(Vector3.left, yaw * Time.deltaTime);
    }

    private void CreateLine()
    {
        // Parented to this transform so LineReleaser's child cleanup removes it.
        GameObject newLine = Instantiate(linePrefab, this.transform, false);
        
        activeLine = newLine.GetComponent<LineHandler>();
        newLine.GetComponent<LineRenderer>().material.color = selectedMaterial.color;
        float newSize = 0.1f;
        newLine.GetComponent<LineRenderer>().startWidth = newSize;
        // Seeds the stroke at the press point; UpdateLine adds the first vertex on the next drag
        // frame.
        mousePosWorld = initialHit.point;
    }

    void soundSubPlayer(string soundBite)
    {
        if (!eventPlayedCheck[soundBite])
        {

            EmilyVoicePlayer.Play($"event:/DIALOG/Emily Voice", soundBite);
            eventPlayedCheck[soundBite] = true;
        }
    }
}

/// <summary>
/// Keeps one stroke's points in the line's local space and pushes them into its LineRenderer;
/// lineRenderer must be assigned on the prefab.
/// </summary>
public class LineHandler : MonoBehaviour
{
    public LineRenderer lineRenderer;
    List<Vector3> localPoints;

    void Awake()
    {
        localPoints = new List<Vector3>();
    }

    void SetPoint(Vector3 localPoint)
    {
        localPoints.Add(localPoint);
        lineRenderer.positionCount = localPoints.Count;
        lineRenderer.SetPosition(localPoints.Count - 1, localPoint);
    }

    public void UpdateLine(Vector3 worldPosition)
    {
        Vector3 localPosition = transform.InverseTransformPoint(worldPosition);

        // Each point is put on a fixed plane just in front of the surface.
        localPosition.z = -.002f;
        // A point is added only when it is more than 0.0025 units from the last one, which keeps
        // slow drags from stacking duplicate vertices.
        if (localPoints.Count == 0 || Vector3.Distance(localPoints[localPoints.Count - 1], localPosition) > .0025f)
        {
            SetPoint(localPosition);
        }
    }

}
