/*
 * Drives the player's photo camera and the notebook that stores the photos. Update polls input to
 * equip the camera, toggle flash and capture: photoCapture renders the main camera and crops its
 * centre square, outsidePhoto renders a separate camera, and both feed createPhotoWithTexture,
 * which spawns a polaroid, registers its PhotoIdentifier in the static identifiers map and ticks
 * leaflet challenges through visibilityDealer. The order of allPhotos is the photo number, and
 * RefreshPhotoNumbers, PageTurner, PictureDeleter and DeParenter keep each photo's pose, parent
 * and active state in line with pageCount. ActivePhoto tracks the inspected item and steers the
 * exit, close and typing paths. SaveGame writes image bytes on a worker thread, and LoadGame
 * rebuilds photos from those files.
 */
using CMF;
using Cinemachine;
using FMODUnity;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using TMPro;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.PostProcessing;

/// <summary>
/// IsCameraOpen and Instance look this component up on the root object /ABEL_PHOTOGRAPHY, so that
/// is where it has to sit.
/// </summary>
public class PhotoSystem : MonoBehaviour
{
    private float zoomSmooth = 5f;
    private float zoomStepSize = 10f;
    public float minFOV = 20f;

    public GameObject photoPublic;
    public GameObject Findable;
    /// <summary>
    /// Materials of the most recently spawned polaroid. Slot 1 receives the photo texture.
    /// </summary>
    private Material[] mats;
    public static GameObject captureCamera;
    private CinemachineBrain CBMain;
    private Camera mainCam;
    private CinemachineVirtualCamera capCamVC;
    private CinemachineVirtualCamera noteBookCam;

    /// <summary>
    /// -1 when nothing is inspected and -2 while a leaflet addon is inspected. Otherwise it is the
    /// index in allPhotos of the inspected photo, which is also its PhotoNumber.
    /// </summary>
    [HideInInspector] public int ActivePhoto = -1;
    /// <summary>
    /// True while the photo camera is equipped. Only SwitchActive sets it.
    /// </summary>
    private bool activeCheck;
    private bool flashActive;
    /// <summary>
    /// Set when a photo is clicked and cleared at the end of Update, so inspectHandlerExited and
    /// setInterfaceHints can tell an exit raised in that same frame from a real one.
    /// </summary>
    private bool inspectHandlerStartedThisFrame;
    private bool isLeafletOpen;
    /// <summary>
    /// True while the notebook is closed and until the opening timeout has run. Update raycasts
    /// through CineManager only while it is false.
    /// </summary>
    [HideInInspector] public bool closedCheck;
    private GameObject photoCanvas;
    private GameObject notebookMesh;
    private GameObject notebookLeaflet;
    private GameObject takePicFrame;
    private GameObject challengeCheckUI;
    public PostProcessProfile photoPPProfile;
    private float targetFOV;
    private float sliderTickCooldown;
    /// <summary>
    /// Page 0 is the spread that holds photos 0 to 3. Page n of 1 or more holds up to eight photos
    /// starting at 4 + (n - 1) * 8.
    /// </summary>
    [HideInInspector] public int pageCount;

    public GameObject photoInteractionCanvas;

    /// <summary>
    /// Eight page slots filled by pictureHolderSetup. Photo i uses slot i % 8.
    /// </summary>
    private List<GameObject> pictureHolders = new List<GameObject>();
    /// <summary>
    /// One leaflet row for each non-Puzzle mapping, in mapping order, created by leafletSetup.
    /// </summary>
    private List<GameObject> findableHolders = new List<GameObject>();
    private List<GameObject> addons = new List<GameObject>();
    /// <summary>
    /// Scratch pose copies used only inside PictureDeleter, which empties the list again before it
    /// returns.
    /// </summary>
    private List<Transform> previousPositions = new List<Transform>();

    [HideInInspector] public Animator animPlayer;
    /// <summary>
    /// Handle of the pending page restore from NoteBookOpen. It is cancelled when the notebook
    /// closes before the restore fires.
    /// </summary>
    private int timeOutId;
    /// <summary>
    /// asyncSave does not write drawing byte arrays whose length is at or below this value.
    /// </summary>
    private int blackTextureByteSize;
    private int snapAnimTimeOutId;
    /// <summary>
    /// Pending hide of the camera canvas after an unequip. Equipping again cancels it.
    /// </summary>
    private int cameraFrameTID;
    private int zoomanimID;


    public Transform spawnPosition;
    /// <summary>
    /// While true, the photo key does not toggle the camera, and an equipped camera is closed on
    /// the next Update.
    /// </summary>
    [HideInInspector] public static bool Overridden;
    public static Camera lineRendererCamera;
    [SerializeField] private EventReference _cameraSounds;
    [SerializeField] public EventReference _notebookSounds;
    /// <summary>
    /// Each PlayRandomClip call overwrites it, so it only ever holds the latest instance.
    /// </summary>
    private FMOD.Studio.EventInstance fmodInstance;
    private BoxCollider clickBlocker;
    public RenderTexture renderTexture;
    private Camera outsideCamera;

    /// <summary>
    /// Created with the first photo. Maps each spawned polaroid to its PhotoIdentifier.
    /// </summary>
    public static Dictionary<GameObject, PhotoIdentifier> identifiers;

    public enum Category
    {
        Animal, Plant, Landmark, Puzzle
    }
    [System.Serializable]
    public class StringCategoryMapping
    {
        public string str;
        public Category category;
    }
    /// <summary>
    /// A mapping's index is also used as the index into findableHolders, which skips Puzzle
    /// entries. The two only line up while every Puzzle mapping comes after all the others, and
    /// mappings[0] is treated as the first challenge.
    /// </summary>
    public List<StringCategoryMapping> mappings = new List<StringCategoryMapping>();

    /// <summary>
    /// Filled and then emptied within a single visibilityDealer call.
    /// </summary>
    [HideInInspector] public List<string> visibleContent = new List<string>();
    /// <summary>
    /// Each object is asked for its VisibilityCheck when a new photo is captured.
    /// </summary>
    [HideInInspector] public List<ContentObject> contentObjects = new List<ContentObject>();
    [HideInInspector] public List<GameObject> allPhotos = new List<GameObject>();
    /// <summary>
    /// Phrases picked at random for the voice line played when a challenge is ticked.
    /// </summary>
    private List<string> randomIzer = new List<string>();


    /// <summary>
    /// Resolves scene objects by path and wires input, screen and click callbacks. captureCamera is
    /// found before capCamVC reads it, and the notebook parts are found through spawnPosition
    /// before spawnPosition is deactivated. leafletSetup runs one frame later, so findableHolders
    /// stays empty until then.
    /// </summary>
    void Start()
    {
        if (_cameraSounds.IsNull) { }

        captureCamera = transform.Find("/PLAYER/CameraRoot/CameraControls/camera_bob_container/PhotoCamera_VC").gameObject;

        Overridden = false;
        lineRendererCamera = gameObject.transform.Find("LineRenderer_Camera").GetComponent<Camera>();
        closedCheck = true;
        flashActive = false;
        ActivePhoto = -1;
        photoCanvas = GOCache.Find("/CANVAS/CAMERACANVAS/polaroid_frame");
        // GameObject.Find only returns active objects, so the challenge UI has to be active in the
        // scene until it is hidden here.
        challengeCheckUI = GameObject.Find("/CANVAS/photo_challenge_check");
        challengeCheckUI.SetActive(false);
        activeCheck = false;
        CBMain = GOCache.Find("/Main Camera").GetComponent<CinemachineBrain>();
        capCamVC = captureCamera.GetComponent<CinemachineVirtualCamera>();
        mainCam = GOCache.Find("/Main Camera").GetComponent<Camera>();
        photoCanvas.SetActive(activeCheck);
        photoCanvas.transform.Find("flash_icon_glow").gameObject.SetActive(false);

        noteBookCam = GOCache.Find("/PLAYER/CameraRoot/CameraControls/camera_bob_container/NotebookCamera_VC").GetComponent<CinemachineVirtualCamera>();

        notebookMesh = spawnPosition.Find("notebook_mesh").gameObject;
        animPlayer = notebookMesh.transform.Find("page_turn").GetComponent<Animator>();
        notebookLeaflet = notebookMesh.transform.Find("notebook_front/book_inside_left/zeropage_container/notebook_inside_leaflet").gameObject;
        clickBlocker = notebookMesh.transform.Find("clickblocker").GetComponent<BoxCollider>();
        Timeout.NextFrame(leafletSetup);
        pictureHolderSetup();
        spawnPosition.gameObject.SetActive(false);
        InspectHandler.GlobalExiting += inspectHandlerExited;
        InputManager.SubscribePress("free_mouse", notebookMouseCloser);
        // Open and close requests for the notebook screen go to NoteBookOpen, and its bool result
        // is passed back to the consumer.
        ScreenManager.NewScreenConsumer("notebook", (open) => NoteBookOpen(open));

        // A click on any child of exit_colliders goes to exitClicked.
        foreach (Transform trigger in spawnPosition.Find("exit_colliders"))
        {
            trigger.GetComponent<ButtonEventProxy>().PointerClick += exitClicked;
        }

        animPlayer.gameObject.GetComponent<triggerPasser>().scriptHolder = gameObject;
        captureCamera.GetComponent<triggerPasser>().scriptHolder = gameObject;

        outsideCamera = transform.Find("outside_photo_camera").GetComponent<Camera>();
        takePicFrame = photoCanvas.transform.parent.Find("take_pic_frame").gameObject;
        takePicFrame.SetActive(false);

        // Both page buttons are registered with PageTurner as their slot callback.
        DragManager.AddSlot(notebookMesh.transform.Find("next_button").gameObject, PageTurner);
        DragManager.AddSlot(notebookMesh.transform.Find("previous_button").gameObject, PageTurner);
        testBlackTextureSize();

        InputManager.SubscribePress("escmenu", checkEscCloseCamera);

        randomIzer = new List<string>()
        {
            "Got it", "nice", "That's it"
        };
    }

    /// <summary>
    /// Sets the fixed drawing-size threshold that asyncSave compares against.
    /// </summary>
    void testBlackTextureSize()
    {
        blackTextureByteSize = 1000;
    }

    /// <summary>
    /// Polls input once per frame, and nothing runs until DontHaveCameraYet turns false. The order
    /// matters because the photo-key toggle runs before the checks that read activeCheck.
    /// </summary>
    void Update()
    {
        if (DontHaveCameraYet)
            return;

        // Flash toggles only while the camera is equipped, and the glow icon mirrors the new
        // state.
        if (InputManager.IsKeyPress("flash") && activeCheck)
        {
            if (flashActive)
                PlayRandomClip("CameraSounds", "flashClose");
            if (!flashActive)
                PlayRandomClip("CameraSounds", "flashOpen");

            flashActive = !flashActive;
            photoCanvas.transform.Find("flash_icon_glow").gameObject.SetActive(flashActive);
        }

        // Overridden blocks this toggle, and the next check also forces an equipped camera shut.
        if (InputManager.IsKeyPress("photo") && !Overridden)
        {
            SwitchActive(!activeCheck);
        }
        if (activeCheck && Overridden)
        {
            SwitchActive(false);
        }

        // In Focus mode a photo is taken when click is released; in the other modes, when it is
        // pressed. With flash on, the flash animation and sound start first and the capture runs
        // one frame later.
        if (activeCheck && InputManager.IsKeyRelease("click") && flashActive && CameraProMode.currentMode == CameraProMode.Mode.Focus)
        {
            capCamVC.VirtualCameraGameObject.GetComponent<Animator>().Play("Base Layer.camera_flash");
            PlayRandomClip("CameraSounds", "snapFlash");

            Timeout.NextFrame(() =>
            {
                createPhotoWithTexture(photoCapture());
            });
        }
        if (activeCheck && InputManager.IsKeyRelease("click") && !flashActive && CameraProMode.currentMode == CameraProMode.Mode.Focus)
        {
            createPhotoWithTexture(photoCapture());
        }
        if (activeCheck && InputManager.IsKeyPress("click") && flashActive && CameraProMode.currentMode != CameraProMode.Mode.Focus)
        {
            capCamVC.VirtualCameraGameObject.GetComponent<Animator>().Play("Base Layer.camera_flash");
            PlayRandomClip("CameraSounds", "snapFlash");

            // Outside Focus mode the flashed capture waits 0.033333 s, which is about one frame at
            // 30 fps.
            Timeout.SetTimeout(0.033333f, () =>
            {
                createPhotoWithTexture(photoCapture());
            });
        }
        if (activeCheck && InputManager.IsKeyPress("click") && !flashActive && CameraProMode.currentMode != CameraProMode.Mode.Focus)
        {
            createPhotoWithTexture(photoCapture());
        }

        // Takes a photo of a screen overlay with the outside camera, but not over the escmenu,
        // notebook or console screens. It runs after the toggle above, so it sees activeCheck as
        // already updated this frame.
        if (!activeCheck && InputManager.IsKeyPress("photo") && ScreenManager.SomethingActive && !ScreenManager.IsActive("escmenu") &&
            !ScreenManager.IsActive("notebook") && !ScreenManager.IsActive("console"))
        {
            createPhotoWithTexture(outsidePhoto());
        }

        // The previous or next key stops the equip zoom animation, so its callback no longer
        // writes the capture camera's field of view.
        if(activeCheck)
        {
            if (InputManager.IsKeyPress("previous"))
                AnimController.StopAnim(zoomanimID);
            else if (InputManager.IsKeyPress("next"))
                AnimController.StopAnim(zoomanimID);
        }

        // Reset only after all of this frame's clicks have been handled.
        inspectHandlerStartedThisFrame = false;
        if (!closedCheck)
            CineManager.Raycast();
    }

    /// <summary>
    /// Equips or unequips the camera. Either way, the capture camera takes the field of view of
    /// whichever virtual camera is live. Priority 9 makes it live while equipped, and 0 hands
    /// control back. Equipping replays EQUIP and animates the lens through a callback that sets
    /// targetFOV minus the animated value. Unequipping plays UNEQUIP and hides the canvas after 0.5
    /// s.
    /// </summary>
    private void SwitchActive(bool active)
    {
        activeCheck = active;
        FreeMouse.Overridden = active;
        FreeMouse.SkipFrame = true;
        InteractIndicator.Overridden = active;
        capCamVC.m_Lens.FieldOfView = CBMain.ActiveVirtualCamera.VirtualCameraGameObject.GetComponent<CinemachineVirtualCamera>().m_Lens.FieldOfView;
        targetFOV = CBMain.ActiveVirtualCamera.VirtualCameraGameObject.GetComponent<CinemachineVirtualCamera>().m_Lens.FieldOfView;
        capCamVC.Priority = active ? 9 : 0;
        if (active)
        {
            capCamVC.m_Lens.Dutch = 0f;
            photoCanvas.SetActive(true);
            // Cancels the 0.5 s hide left by a recent unequip, so it cannot hide the canvas that
            // was just shown.
            Timeout.CancelTimeout(cameraFrameTID);
            // Resetting before setting drops any trigger still pending from an earlier call. The
            // same pattern is used for the other triggers in this class.
            photoCanvas.GetComponent<Animator>().ResetTrigger("EQUIP");
            photoCanvas.GetComponent<Animator>().SetTrigger("EQUIP");
        }
        PlayRandomClip("CameraSounds", "cameraEquip");

        if (active)
        {
            Timeout.SetTimeout(0.3f, () =>
            {
                PlayRandomClip("CameraSounds", "zoomSound");
            });

            zoomanimID = AnimController.Animation(0.6f, 0f, -5f, (float value) =>
            {
                capCamVC.m_Lens.FieldOfView = targetFOV - value;
            });
        }

        CrosshairAndCursor.currentPointerObject.SetActive(!active);
        PlayerControl.SlowPlayer(active, 0.9f);

        List<InterfaceInputHint> list = new List<InterfaceInputHint>
        {
            new InterfaceInputHint { Input = "click", TextKey = "take_photo" },
            new InterfaceInputHint { Input = "scroll", TextKey = "adjust" },
            new InterfaceInputHint { Input = "flash", TextKey = "flash_toggle" },
            new InterfaceInputHint { Input = "sprint", TextKey = "switch_mode" },
        };
        InterfaceHints.SetUI(active, list);
        CMF.AnimationControl.OutsideBob(active ? "CAMERA_BOB" : "REVERSE_CAMERA_BOB");

        if (!active)
        {
            photoCanvas.GetComponent<Animator>().ResetTrigger("UNEQUIP");
            photoCanvas.GetComponent<Animator>().SetTrigger("UNEQUIP");
            cameraFrameTID = Timeout.SetTimeout(0.5f, () =>
            {
                photoCanvas.SetActive(false);
            });
            // The camera controller is re-enabled only when no screen is open.
            if (!ScreenManager.SomethingActive)
                QHelpers.CamHolder.GetComponent<CameraController>().enabled = true;
        }
    }


    /// <summary>
    /// Handles the free_mouse press. With the notebook open and nothing inspected, it asks
    /// ScreenManager to background the notebook. It also unequips the camera.
    /// </summary>
    private void notebookMouseCloser()
    {
        if (!closedCheck && ActivePhoto == -1)
            ScreenManager.RequestBackground("notebook");
        if (activeCheck)
            SwitchActive(false);
    }
    /// <summary>
    /// While the camera is equipped, the esc press unequips it and sets EscMenu.IgnoreNextPress.
    /// </summary>
    private void checkEscCloseCamera()
    {
        if (activeCheck)
        {
            SwitchActive(false);
            EscMenu.IgnoreNextPress = true;
        }
    }

    /// <summary>
    /// Spawns a polaroid under spawnPosition, puts the texture on material slot 1 and the drawing
    /// (or black) on the line holder, and registers the photo. A null identifier marks a fresh
    /// capture, which gets a new PhotoIdentifier and a challenge check through visibilityDealer. A
    /// loaded photo passes its saved identifier and skips that check.
    /// </summary>
    private void createPhotoWithTexture(Texture2D texture, Texture2D drawing = null, PhotoIdentifier identifier = null)
    {
        GameObject newPhotoPublic = Instantiate(photoPublic, spawnPosition);
        mats = newPhotoPublic.transform.Find("polaroid_model").GetComponent<Renderer>().materials;
        mats[1].mainTexture = texture;
        // Unity's object truth test sends both a null and a destroyed drawing to the black
        // texture.
        newPhotoPublic.transform.Find("polaroid_lineholder_final").GetComponent<Renderer>().materials[0].mainTexture = drawing ? drawing : Texture2D.blackTexture;
        newPhotoPublic.GetComponent<ButtonEventProxy>().PointerClick += () => { PhotoClicked(newPhotoPublic); };


        allPhotos.Add(newPhotoPublic);

        if (identifiers == null) identifiers = new Dictionary<GameObject, PhotoIdentifier>();

        // Dictionary.Add throws on a key that is already present. Each call adds an object
        // instantiated just above.
        identifiers.Add(newPhotoPublic, identifier ?? new PhotoIdentifier());

        identifiers[newPhotoPublic].SetTransform(newPhotoPublic.transform);

        // Renumbers and re-lays out every photo, so the new one takes the last number and appears
        // only if it falls on the current page.
        RefreshPhotoNumbers();
        if (identifier == null) visibilityDealer(newPhotoPublic);
    }
    /// <summary>
    /// Starts inspecting a photo unless it is already the inspected one, matched by PhotoNumber.
    /// ActivePhoto becomes that number, and the flag set here stops an exit in the same frame from
    /// undoing it.
    /// </summary>
    public void PhotoClicked(GameObject photo)
    {
        if (ActivePhoto != photo.GetPhotoIdentifier().PhotoNumber)
        {
            photo.GetComponent<InspectHandler>().Clicked();
            PhotoInteractionCanvasHandler.ForceDrawingOff();
            ActivePhoto = photo.GetPhotoIdentifier().PhotoNumber;
            photoInteractionCanvas.SetActive(true);
            inspectHandlerStartedThisFrame = true;
            photo.GetPhotoIdentifier().SpecialColliderHandler(true);
            BookSystem.SetUI(false, null, true);
        }
    }
    /// <summary>
    /// photoId is an index into allPhotos, which matches the PhotoNumber once RefreshPhotoNumbers
    /// has run.
    /// </summary>
    public void PhotoClicked(int photoId)
    {
        PhotoClicked(allPhotos[photoId]);
    }
    public void TakeOutsidePhoto()
    {
        createPhotoWithTexture(outsidePhoto());
    }
    /// <summary>
    /// Subscribed to InspectHandler.GlobalExiting. An exit in the frame a photo was clicked leaves
    /// the canvas and ActivePhoto alone. Otherwise the inspection state is cleared on all photos.
    /// The page-turn hints return whenever the notebook is open.
    /// </summary>
    private void inspectHandlerExited()
    {
        if (!inspectHandlerStartedThisFrame)
        {
            ConfirmationDialog.CancelDialog();
            photoInteractionCanvas.SetActive(false);
            PhotoInteractionCanvasHandler.ForceDrawingOff();
            ActivePhoto = -1;
            foreach (GameObject photo in allPhotos)
                photo.GetPhotoIdentifier().SpecialColliderHandler(false);
        }
        if (!closedCheck)
            setInterfaceHints(true);
    }

    private void exitClicked()
    {
        // With no photo inspected this leaves the notebook. Otherwise the inspected photo is faded
        // back, and an addon (-2), released, fades itself back.
        if (ActivePhoto == -1)
            ScreenManager.RequestBackground();
        else if (ActivePhoto == -2)
            InspectHandler.activeFadeGO = null;
        else
            allPhotos[ActivePhoto].GetComponent<InspectHandler>().FadeBack();
    }

    /// <summary>
    /// Plays a one-shot on the notebook event when eventName is NotebookSounds, and on the camera
    /// event for any other name. The labelled parameter of that name picks the clip. Releasing
    /// right after start lets FMOD free the instance once it stops.
    /// </summary>
    private void PlayRandomClip(string eventName, string parameterName)
    {
        if (eventName == "NotebookSounds")
            fmodInstance = RuntimeManager.CreateInstance(_notebookSounds);
        else
            fmodInstance = RuntimeManager.CreateInstance(_cameraSounds);
        fmodInstance.setParameterByNameWithLabel(eventName, parameterName);
        fmodInstance.start();
        fmodInstance.release();
    }

    /// <summary>
    /// Numbers the photos by list position and snaps each to its slot pose, using slot i %
    /// pictureHolders.Count (photo 9 uses slot 1). DeParenter then fixes parents and visibility for
    /// the current page. pictureHolderSetup must have run first, or the modulo divides by zero.
    /// </summary>
    private void RefreshPhotoNumbers()
    {
        for (int i = 0; i < allPhotos.Count; i++)
        {
            PhotoIdentifier identifier = allPhotos[i].GetPhotoIdentifier();

            if (identifier != null)
            {
                int holderIndex = i % pictureHolders.Count;
                identifier.PhotoNumber = i;
                identifier.RefreshEverything();

                Transform parentTransform = pictureHolders[holderIndex].transform.GetChild(0);
                allPhotos[i].transform.position = parentTransform.position;
                allPhotos[i].transform.rotation = parentTransform.rotation;
                allPhotos[i].transform.localScale = parentTransform.localScale;
            }
        }
        DeParenter();
    }

    private void photoRotator(Transform holder)
    {
    }
    /// <summary>
    /// Turns one page forward or back, and refuses while notebook_next or notebook_back is playing.
    /// The handled photos are snapped to their slots, parented under the slot so they move with the
    /// animation, and shown. pageCount then changes and the page display updates. The click blocker
    /// stays on for 0.6666 s going forward and 1 s going back.
    /// </summary>
    public void PageTurner(bool next)
    {
        if (next)
        {
            int picturesOnPage = 8;
            int endIndex = Mathf.Min(pageCount * picturesOnPage + picturesOnPage, allPhotos.Count);

            // An open leaflet is closed when turning forward from page 0, even if the turn is then
            // refused.
            if (pageCount == 0 && isLeafletOpen)
            {
                leafletClicked();
            }

            // A forward turn stops when no photo lies past the current page. With 12 photos on
            // page 1, 12 <= 1 * 8 + 4, so it returns.
            if (allPhotos.Count <= pageCount * picturesOnPage + 4 || animPlayer.GetCurrentAnimatorStateInfo(0).IsName("notebook_back") || animPlayer.GetCurrentAnimatorStateInfo(0).IsName("notebook_next"))
                return;

            animPlayer.Play("Base Layer.notebook_next", 0, 0);
            PlayRandomClip("NotebookSounds", "Pageturn");

            // Turning forward from page p handles photos p * 8 to p * 8 + 7, clamped to the count.
            // From page 0 that is photos 0 to 7.
            for (int i = pageCount * picturesOnPage; i < endIndex; i++)
            {
                int holderIndex = i % pictureHolders.Count;

                Transform holderParentTransform = pictureHolders[holderIndex].transform;
                Transform parentTransform = pictureHolders[holderIndex].transform.GetChild(0);

                allPhotos[i].transform.position = parentTransform.position;
                allPhotos[i].transform.rotation = parentTransform.rotation;
                allPhotos[i].transform.localScale = parentTransform.localScale;

                allPhotos[i].transform.SetParent(holderParentTransform);
                allPhotos[i].SetActive(true);
            }

            pageCount++;
            // The total page count is 1 + ceil((count - 4) / 8). Thirteen photos give 1 + 2 = 3,
            // and four or fewer give 1.
            BookSystem.UpdatePageNumber(pageCount + 1, Mathf.CeilToInt((allPhotos.Count - 4) / 8f) + 1);

            spawnPosition.gameObject.GetComponentInChildren<Animator>().ResetTrigger("Wiggle");
            spawnPosition.gameObject.GetComponentInChildren<Animator>().SetTrigger("Wiggle");

            clickBlocker.enabled = true;
            Timeout.SetTimeout(0.6666f, () =>
            {
                clickBlocker.enabled = false;
            });

            // Every addon's inspection is forced to stop when a page turns.
            foreach (GameObject addon in addons)
                addon.GetComponent<InspectHandler>().ForceStop();
        }
        else
        {
            // A back turn is refused on page 0.
            if (pageCount == 0 || animPlayer.GetCurrentAnimatorStateInfo(0).IsName("notebook_back")
                || animPlayer.GetCurrentAnimatorStateInfo(0).IsName("notebook_next"))
                return;

            animPlayer.Play("Base Layer.notebook_back", 0, 0);
            PlayRandomClip("NotebookSounds", "Pageturn");

            int picturesOnPage = 8;
            // Turning back from page p handles photos (p - 1) * 8 to (p - 1) * 8 + 7. From page 1
            // that is photos 0 to 7.
            int startIndex = (pageCount - 1) * picturesOnPage;
            int endIndex = Mathf.Min(startIndex + picturesOnPage, allPhotos.Count);

            for (int i = startIndex; i < endIndex; i++)
            {
                int holderIndex = i % pictureHolders.Count;


                Transform holderParentTransform = pictureHolders[holderIndex].transform;
                Transform parentTransform = pictureHolders[holderIndex].transform.GetChild(0);

                allPhotos[i].transform.position = parentTransform.position;
                allPhotos[i].transform.rotation = parentTransform.rotation;
                allPhotos[i].transform.localScale = parentTransform.localScale;

                allPhotos[i].transform.SetParent(holderParentTransform);
                allPhotos[i].SetActive(true);
            }

            pageCount--;
            BookSystem.UpdatePageNumber(pageCount + 1, Mathf.CeilToInt((allPhotos.Count - 4) / 8f) + 1);

            spawnPosition.gameObject.GetComponentInChildren<Animator>().ResetTrigger("Wiggle");
            spawnPosition.gameObject.GetComponentInChildren<Animator>().SetTrigger("Wiggle");

            clickBlocker.enabled = true;
            Timeout.SetTimeout(1f, () =>
            {
                clickBlocker.enabled = false;
            });

            foreach (GameObject addon in addons)
                addon.GetComponent<InspectHandler>().ForceStop();
        }
        InspectHandler.PositionFocusTarget(spawnPosition);
    }  

    /// <summary>
    /// Removes photo indexToDelete and closes the gap, using pose copies taken first. Each later
    /// photo moves into the pose held by the photo one place before it. With photos 0 to 5 and
    /// index 2, photo 3 takes old slot 2, photo 4 takes slot 3 and photo 5 takes slot 4. Numbers
    /// are then reassigned by position.
    /// </summary>
    public void PictureDeleter(int indexToDelete)
    {

        foreach (GameObject photo in allPhotos)
        {
            // Each copy is a new scene GameObject and is destroyed again further down.
            Transform newTransform = new GameObject().transform;
            newTransform.position = photo.transform.position;
            newTransform.rotation = photo.transform.rotation;
            newTransform.localScale = photo.transform.localScale;

            previousPositions.Add(newTransform);
        }

        GameObject goToDelete = allPhotos[indexToDelete];

        PhotoInteractionCanvasHandler.ForceDrawingOff();
        // The line-renderer camera is moved under this object before the photo is destroyed.
        // Destroy also removes children, so this keeps the camera alive if it sat under the photo.
        lineRendererCamera.gameObject.transform.SetParent(gameObject.transform);


        allPhotos.RemoveAt(indexToDelete);
        Destroy(goToDelete);

        PlayRandomClip("NotebookSounds", "PictureDelete");

        for (int j = indexToDelete; j < allPhotos.Count; j++)
        {
            allPhotos[j].transform.position = previousPositions[j].position;
            allPhotos[j].transform.rotation = previousPositions[j].rotation;
            allPhotos[j].transform.localScale = previousPositions[j].localScale;
        }

        foreach (Transform previous in previousPositions)
            Destroy(previous.gameObject);
        previousPositions.Clear();

        for (int i = 0; i < allPhotos.Count; i++)
        {
            PhotoIdentifier identifier = allPhotos[i].GetPhotoIdentifier();

            if (identifier != null)
            {
                identifier.PhotoNumber = i;
                identifier.RefreshEverything();
            }
        }

        // Deleting the only photo of the last page goes back a page, and the bar shows the new
        // page count.
        if (pageCount > 0 && allPhotos.Count <= 4 + (pageCount - 1) * 8)
        {
            pageCount--;
            notebookLeaflet.transform.parent.gameObject.SetActive(pageCount == 0);
        }
        BookSystem.UpdatePageNumber(pageCount + 1, Mathf.CeilToInt((allPhotos.Count - 4) / 8f) + 1);
        // DeParenter then shows only the current page.
        DeParenter();
        InspectHandler.PositionFocusTarget(spawnPosition);
    }

    /// <summary>
    /// Parents every photo to the notebook mesh and shows only the current page's range. Page 0
    /// shows photos 0 to 3; page p shows up to eight photos from 4 + (p - 1) * 8, so page 2 shows
    /// 12 to 19. Photos off the page are deactivated at once.
    /// </summary>
    public void DeParenter()
    {
        int picturesPerPage = 8;
        int picturesOut = 2 + 2; // 2 on each side
        int startIndex;
        int endIndex;

        if (pageCount == 0)
        {
            startIndex = 0;
            endIndex = Mathf.Min(picturesOut, allPhotos.Count);
        }
        else
        {
            startIndex = picturesOut + (pageCount - 1) * picturesPerPage;
            endIndex = Mathf.Min(startIndex + picturesPerPage, allPhotos.Count);
        }

        for (int i = 0; i < allPhotos.Count; i++)
        {
            allPhotos[i].transform.SetParent(notebookMesh.transform);

            if (i >= startIndex && i < endIndex)
            {
                allPhotos[i].SetActive(true);
            }
            else
            {
                allPhotos[i].SetActive(false);
                photoRotator(allPhotos[i].transform);
            }
        }
    }

    /// <summary>
    /// Uses the same range as DeParenter but leaves parents alone. Photos on the page are shown at
    /// once, and the rest are hidden after 0.15 s by DeactivatePhotoDelayed. On page 0 the leaflet
    /// container is shown here; on other pages each delayed hide also hides it.
    /// </summary>
    public void DeactivatePhotosOnPage()
    {
        int picturesPerPage = 8;
        int picturesOut = 2 + 2; // 2 on each side
        int startIndex;
        int endIndex;

        if (pageCount == 0)
        {
            startIndex = 0;
            endIndex = Mathf.Min(picturesOut, allPhotos.Count);
            notebookLeaflet.transform.parent.gameObject.SetActive(true);
        }
        else
        {
            startIndex = picturesOut + (pageCount - 1) * picturesPerPage;
            endIndex = Mathf.Min(startIndex + picturesPerPage, allPhotos.Count);
        }

        for (int i = 0; i < allPhotos.Count; i++)
        {
            if (i >= startIndex && i < endIndex)
            {
                allPhotos[i].SetActive(true);
            }
            else
            {
                StartCoroutine(DeactivatePhotoDelayed(i));
            }
        }
    }
    /// <summary>
    /// i is the index captured when the coroutine was scheduled, and it is read again after the
    /// wait.
    /// </summary>
    IEnumerator DeactivatePhotoDelayed(int i)
    {
        yield return new WaitForSeconds(0.15f);

        allPhotos[i].SetActive(false);

        if (pageCount != 0)
            notebookLeaflet.transform.parent.gameObject.SetActive(false);
    }

    /// <summary>
    /// Only valid while ActivePhoto holds a photo index, not -1 or -2.
    /// </summary>
    public GameObject CurrentPhoto()
    {
        return allPhotos[ActivePhoto];
    }
    /// <summary>
    /// No inspection (-1) and an addon inspection (-2) never count as typing. For a photo, the
    /// answer comes from its line_generator TextGenerator.
    /// </summary>
    public bool IsTypingToCurrentPhoto()
    {
        return ActivePhoto != -1 && ActivePhoto != -2 && CurrentPhoto().transform.Find("line_generator").GetComponent<TextGenerator>().IsActive();
    }

    /// <summary>
    /// Controls the opening delays in NoteBookOpen: photos appear after half of it, and SideWiggle
    /// fires at 70 percent.
    /// </summary>
    public float timeouttimer;

    /// <summary>
    /// Opens or closes the notebook and returns whether it did. It refuses to open while the player
    /// is not grounded, and refuses any change while a page turn is playing or while typing into
    /// the inspected photo, where a cancel press cancels the typing instead. The notebook camera's
    /// priority of 15 is above the capture camera's 9.
    /// </summary>
    public bool NoteBookOpen(bool open, bool bob = true)
    {
        if (open && !QHelpers.Player.GetComponent<Mover>().IsGrounded()) return false;

        ConfirmationDialog.CancelDialog();
        if (animPlayer.GetCurrentAnimatorStateInfo(0).IsName("notebook_back") || animPlayer.GetCurrentAnimatorStateInfo(0).IsName("notebook_next"))
            return false;
        animPlayer.SetTrigger("ForceStop");

        if (allPhotos.Count > 0 && IsTypingToCurrentPhoto())
        {
            if (InputManager.IsKeyPress("cancel"))
                allPhotos[ActivePhoto].transform.Find("line_generator").GetComponent<TextGenerator>().Cancel();
            return false;
        }

        // The player's rigidbody is kinematic while the notebook is open.
        QHelpers.Player.GetComponent<Rigidbody>().isKinematic = open;
        spawnPosition.gameObject.SetActive(open);
        if (bob)
            CMF.AnimationControl.OutsideBob(open ? "NOTEBOOK_BOB" : "REVERSE_NOTEBOOK_BOB");
        IngameMenu.SetMenu(open, "notebook");
        noteBookCam.Priority = open ? 15 : 0;

        if (!open)
        {
            BookSystem.SetUI(false, null, true);
            foreach (GameObject addon in addons)
                addon.GetComponent<InspectHandler>().ForceStop();
            PlayRandomClip("NotebookSounds", "Close");
            PhotoInteractionCanvasHandler.ForceDrawingOff();
            photoInteractionCanvas.SetActive(false);
            // Only photos that are still inspecting or fading are force-stopped.
            for (int i = 0; i < allPhotos.Count; i++)
            {
                if (allPhotos[i].GetComponent<InspectHandler>().isFading || allPhotos[i].GetComponent<InspectHandler>().isActive)
                    allPhotos[i].GetComponent<InspectHandler>().ForceStop();
            }
            spawnPosition.gameObject.GetComponentInChildren<Animator>().SetTrigger("Close");
            isLeafletOpen = false;
            closedCheck = true;
            // Cancels the delayed page restore if the notebook closes before it fires.
            Timeout.CancelTimeout(timeOutId);
        }

        if (open)
        {
            BookSystem.UpdatePageNumber(pageCount + 1, Mathf.CeilToInt((allPhotos.Count - 4) / 8f) + 1);

            PlayRandomClip("NotebookSounds", "Open");
            // Places the notebook in front of the main camera, at five times its own x scale.
            spawnPosition.position = mainCam.transform.position + mainCam.transform.forward * spawnPosition.localScale.x * 5;

            spawnPosition.localRotation = Quaternion.Euler(new Vector3(0, 90, -90));
            spawnPosition.gameObject.GetComponentInChildren<Animator>().SetTrigger("Open");
            // All photos stay hidden during the open animation, and the saved page is restored
            // after timeouttimer / 2.
            foreach (GameObject photo in allPhotos)
                photo.SetActive(false);
            timeOutId = Timeout.SetTimeout(timeouttimer / 2, () =>
            {
                // For a saved page above 0, pageCount is lowered by one and PageTurner(true) turns
                // forward onto it, replaying the turn. A saved page 1 drops to 0 first, so the
                // leaflet container is shown again before that turn.
                if (pageCount != 0)
                {
                    pageCount--;
                    if (pageCount == 0)
                        notebookLeaflet.transform.parent.gameObject.SetActive(true);

                    PageTurner(true);
                }
                else
                {
                    DeactivatePhotosOnPage();
                }
                // Raycasting in Update only starts from this point.
                closedCheck = false;
                InspectHandler.PositionFocusTarget(spawnPosition);
            });

            Timeout.SetTimeout(timeouttimer * 0.7f, () =>
            {
                spawnPosition.GetComponentInChildren<Animator>().ResetTrigger("SideWiggle");
                spawnPosition.GetComponentInChildren<Animator>().SetTrigger("SideWiggle");
            });
        }

        setInterfaceHints(open);

        return true;
    }

    /// <summary>
    /// Closes without the bob animation, returns to page 0, re-lays out the photos and reopens,
    /// again without the bob.
    /// </summary>
    void zeroPage()
    {
        NoteBookOpen(false, false);
        pageCount = 0;
        RefreshPhotoNumbers();
        NoteBookOpen(true, false);
    }
    /// <summary>
    /// Shows or hides the page-turn hint and BookSystem's page UI. After a photo click in the same
    /// frame, the book UI is hidden again.
    /// </summary>
    void setInterfaceHints(bool value)
    {
        List<InterfaceInputHint> list = new List<InterfaceInputHint>();
        list.Add(new InterfaceInputHint { Input = "left", TextKey = "page_turn", AltInput = "right" });
        InterfaceHints.SetUI(value, list);

        BookSystem.SetUI(value, PageTurner, false);
        if (inspectHandlerStartedThisFrame)
            BookSystem.SetUI(false, null, true);
    }
    /// <summary>
    /// Builds one leaflet row for each non-Puzzle mapping, titled through Texts with the key
    /// interface_hints.tooltips.&lt;str&gt;_title. It also hooks up the leaflet click and every
    /// addon child that has a ButtonEventProxy. Clicking an addon inspects it and sets ActivePhoto
    /// to -2.
    /// </summary>
    void leafletSetup()
    {
        Transform parent = notebookLeaflet.transform.Find("left_side/texts");
        int counter = 0;
        for (int i = 0; i < mappings.Count; i++)
        {
            if (mappings[i].category == Category.Puzzle)
                continue;

            GameObject go = Instantiate(Findable, parent);
            go.transform.rotation = parent.rotation;
            go.transform.Find("text").GetComponent<TextMeshPro>().text = Texts.Get("interface_hints.tooltips." + mappings[i].str + "_title");
            // Rows stack along local z by counter / 66, so the third row sits at 2 / 66, about
            // 0.030.
            Vector3 pos = new Vector3(0, 0, counter / 66f);
            go.transform.localPosition = pos;
            findableHolders.Add(go);

            counter++;
        }


        notebookLeaflet.GetComponent<ButtonEventProxy>().PointerClick += leafletClicked;
        foreach (Transform child in notebookLeaflet.transform.parent.Find("addon_container"))
        {
            if (child.TryGetComponent(out ButtonEventProxy bep))
            {
                addons.Add(child.gameObject);
                bep.PointerClick += () => { PhotoInteractionCanvasHandler.ForceDrawingOff(); child.GetComponent<InspectHandler>().Clicked(); ActivePhoto = -2; };
            }
        }
    }

    /// <summary>
    /// Collects the slots picture_holder0 to picture_holder7 under page_turn. The count of eight
    /// matches the eight photos a later page holds.
    /// </summary>
    void pictureHolderSetup()
    {
        for (int i = 0; i < 8; i++)
        {
            pictureHolders.Add(notebookMesh.transform.Find($"page_turn/picture_holder{i}").gameObject);
        }
    }

    /// <summary>
    /// Toggles the leaflet open or closed with the matching trigger and sound. Either way it clears
    /// InspectHandler.activeFadeGO.
    /// </summary>
    public void leafletClicked()
    {
        Animator anim = notebookLeaflet.GetComponent<Animator>();

        if (!isLeafletOpen)
        {
            anim.SetTrigger("Open");
            isLeafletOpen = true;
            PlayRandomClip("NotebookSounds", "LeafletOpen");
        }
        else
        {
            anim.SetTrigger("Close");
            isLeafletOpen = false;
            PlayRandomClip("NotebookSounds", "LeafletClose");
        }

        InspectHandler.activeFadeGO = null;
    }

    /// <summary>
    /// Removes the handler from the static GlobalExiting event, which would otherwise keep calling
    /// into this destroyed component, and resets the challenge count.
    /// </summary>
    private void OnDestroy()
    {
        InspectHandler.GlobalExiting -= inspectHandlerExited;
        completedChallenges = 0;

    }

    /// <summary>
    /// Both properties look the component up on /ABEL_PHOTOGRAPHY through GOCache on every access.
    /// </summary>
    public static bool IsCameraOpen => GOCache.Find("/ABEL_PHOTOGRAPHY").GetComponent<PhotoSystem>().activeCheck;
    public static PhotoSystem Instance => GOCache.Find("/ABEL_PHOTOGRAPHY").GetComponent<PhotoSystem>();

    /// <summary>
    /// A linear scan using ordinal string equality. When str values repeat, the first match wins.
    /// </summary>
    public int FindIndexByString(List<StringCategoryMapping> list, string searchString)
    {
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i].str == searchString)
            {
                return i; // Return the index of the found item
            }
        }

        return -1; // Return -1 if the item is not found
    }

    /// <summary>
    /// The camera is unavailable until the SurveyPuzzle is completed, unless console cheats are on
    /// or the scene has no survey.
    /// </summary>
    public static bool DontHaveCameraYet => !Config.Cheats.Console && PuzzleManager.GetPuzzle<SurveyPuzzle>()?.IsCompleted == false;

    /// <summary>
    /// The number of ticked leaflet rows. photoChallengeCheck compares it with
    /// findableHolders.Count.
    /// </summary>
    int completedChallenges;
    /// <summary>
    /// Runs for each freshly captured photo and matches the strings from
    /// ContentObject.VisibilityCheck against mappings. A non-Puzzle match ticks its leaflet row
    /// once, raises the count, and schedules the challenge popup at 0.5 s and a voice line at 1.2
    /// s. Every match is passed to the photo's SpecialHandler with its category name. Row 0 is
    /// ticked by the first photo, whatever it shows.
    /// </summary>
    void visibilityDealer(GameObject newPhotoPublic)
    {
        foreach (ContentObject contentO in contentObjects)
        {
            // VisibilityCheck is called twice for each object: once to test the result and once to
            // store it.
            if (!string.IsNullOrEmpty(contentO.VisibilityCheck()))
                visibleContent.Add(contentO.VisibilityCheck());
        }

        foreach (string str in visibleContent)
        {
            int index = FindIndexByString(mappings, str);
            if (index != -1 && mappings[index].category != Category.Puzzle)
            {
                // A row that is already ticked is not counted again, but the photo is still tagged
                // below.
                if (!findableHolders[index].transform.Find("checkwin").GetComponent<MeshRenderer>().enabled)
                {
                    findableHolders[index].transform.Find("checkwin").GetComponent<MeshRenderer>().enabled = true;
                    completedChallenges++;
                    Timeout.SetTimeout(0.5f, () =>
                    {
                        // index is declared inside the loop, so each timeout keeps its own value.
                        photoChallengeCheck(mappings[index].str);
                    });
                    Timeout.SetTimeout(1.2f, () =>
                    {
                        EmilyVoicePlayer.Play("event:/DIALOG/Emily Voice", randomIzer.GetRandom());
                    });
                }

                newPhotoPublic.GetPhotoIdentifier().SpecialHandler(mappings[index].str, mappings[index].category.ToString());
            }
            if (index != -1 && mappings[index].category == Category.Puzzle)
            {
                newPhotoPublic.GetPhotoIdentifier().SpecialHandler(mappings[index].str, mappings[index].category.ToString());
            }
        }
        if (!findableHolders[0].transform.Find("checkwin").GetComponent<MeshRenderer>().enabled)
        {
            findableHolders[0].transform.Find("checkwin").GetComponent<MeshRenderer>().enabled = true;
            newPhotoPublic.GetPhotoIdentifier().SpecialHandler(mappings[0].str, mappings[0].category.ToString());
            completedChallenges++;
            Timeout.SetTimeout(0.5f, () =>
            {
                photoChallengeCheck(mappings[0].str);
            });
        }
        // Cleared so the next photo starts from an empty list.
        visibleContent.Clear();
    }

    /// <summary>
    /// Shows the challenge popup for one mapping with its title, a completed line and the tally,
    /// for example (3/5) when three of five rows are ticked. The popup hides after the chosen
    /// clip's length, and a printing sound plays in 2D.
    /// </summary>
    void photoChallengeCheck(string mapping)
    {
        Animation anim = challengeCheckUI.GetComponent<Animation>();
        // The "done" clip plays once every leaflet row (the non-Puzzle mappings) is ticked.
        // Otherwise the regular clip plays.
        anim.clip = anim[completedChallenges == findableHolders.Count ? "photo_challenge_zone_done" : "photo_challenge_awake"].clip;
        challengeCheckUI.SetActive(true);
        challengeCheckUI.transform.Find("photo_challenge_name_text").GetComponent<TextMeshProUGUI>().text = Texts.Get("interface_hints.tooltips." + mapping + "_title");
        challengeCheckUI.transform.Find("photo_challenge_text").GetComponent<TextMeshProUGUI>().text = Texts.Get("interface_hints.tooltips.photo_challenge_completed");
        challengeCheckUI.transform.Find("check_container/number_text").GetComponent<TextMeshProUGUI>().text = "(" + completedChallenges.ToString() + "/" + findableHolders.Count.ToString() + ")";
        Timeout.SetTimeout(challengeCheckUI.GetComponent<Animation>().clip.length, () =>
        {
            challengeCheckUI.SetActive(false);
        });
        SoundManager.TwoD(SoundManager.Play("event:/SOUND FX/Animations/Unique Animation/Survey Machine/wm Ticket Printing"));
    }

    /// <summary>
    /// Renders the main camera into a screen-sized render texture, reads it back, crops the centred
    /// square and resizes it to PhotoResolution square. On 1920 x 1080 the square is 1080 wide and
    /// starts at x = 420, y = 0. The camera target and active render texture are cleared and the
    /// intermediate textures destroyed; the caller owns the returned texture.
    /// </summary>
    private Texture2D photoCapture()
    {
        PlayRandomClip("CameraSounds", "snapShot");
        int screenWidth = Screen.width;
        int screenHeight = Screen.height;
        RenderTexture renderTexture = new RenderTexture(screenWidth, screenHeight, 24);
        mainCam.targetTexture = renderTexture;
        mainCam.Render();
        RenderTexture.active = renderTexture;


        Texture2D screenshot = new Texture2D(screenWidth, screenHeight, TextureFormat.RGB24, false);
        // ReadPixels copies from RenderTexture.active, which is why that was set just above.
        screenshot.ReadPixels(new Rect(0f, 0f, screenWidth, screenHeight), 0, 0);
        screenshot.Apply();


        int dimension = Mathf.Min(screenWidth, screenHeight);
        int startX = (screenWidth - dimension) / 2;
        int startY = (screenHeight - dimension) / 2;


        Texture2D croppedTexture = new Texture2D(dimension, dimension, TextureFormat.RGB24, false);
        croppedTexture.SetPixels(screenshot.GetPixels(startX, startY, dimension, dimension));
        croppedTexture.Apply();

        Texture2D CorrectedTexture = ResizeTexture(croppedTexture, Config.Constants.PhotoResolution, Config.Constants.PhotoResolution);
        mainCam.targetTexture = null;
        RenderTexture.active = null;

        Destroy(renderTexture);
        Destroy(screenshot);
        Destroy(croppedTexture);

        // The notebook tutorial hint is scheduled 1.5 s after each capture.
        Timeout.SetTimeout(1.5f, () =>
        {
            Tutorial.ShowHint("notebook");
        });
        takePictureFrameAnim();
        return CorrectedTexture;
    }

    /// <summary>
    /// Graphics.Blit stretches the whole source over the target, so the aspect ratio only survives
    /// when the source and target are both square, as they are when photoCapture calls this.
    /// </summary>
    private Texture2D ResizeTexture(Texture2D sourceTexture, int targetWidth, int targetHeight)
    {
        // Create a new RenderTexture with the target dimensions
        RenderTexture rt = new RenderTexture(targetWidth, targetHeight, 24);

        // Blit the source texture to the new RenderTexture
        Graphics.Blit(sourceTexture, rt);

        // Create a new Texture2D to store the resized result
        Texture2D resizedTexture = new Texture2D(targetWidth, targetHeight, TextureFormat.RGB24, false);

        // Copy the RenderTexture into the resized Texture2D
        RenderTexture.active = rt;
        resizedTexture.ReadPixels(new Rect(0, 0, targetWidth, targetHeight), 0, 0);
        resizedTexture.Apply();

        // Release the RenderTexture
        RenderTexture.active = null;
        Destroy(rt);

        return resizedTexture;
    }

    /// <summary>
    /// Shows the capture frame for 0.5 s. Cancelling the earlier timeout stops a previous shot's
    /// hide from cutting a new frame short. Switching the frame off and on re-enables it even when
    /// it is already showing. Also triggers PhotoTaken on the camera canvas.
    /// </summary>
    private void takePictureFrameAnim()
    {
        Timeout.CancelTimeout(snapAnimTimeOutId);
        takePicFrame.SetActive(false);
        takePicFrame.SetActive(true);
        snapAnimTimeOutId = Timeout.SetTimeout(0.5f, () =>
        {
            takePicFrame.SetActive(false);
        });

        photoCanvas.GetComponent<Animator>().ResetTrigger("PhotoTaken");
        photoCanvas.GetComponent<Animator>().SetTrigger("PhotoTaken");
    }

    /// <summary>
    /// Renders a square PhotoResolution image from outsideCamera, placed at the main camera's pose
    /// and field of view. For the render, lens distortion is switched off and chromatic aberration
    /// and bloom are cut to 40 and 30 percent, so a bloom of 1.0 renders at 0.3. All three values
    /// are restored after the read-back.
    /// </summary>
    private Texture2D outsidePhoto()
    {
        LensDistortion ld = outsideCamera.GetComponent<PostProcessVolume>().profile.GetSetting<LensDistortion>();
        ChromaticAberration ca = outsideCamera.GetComponent<PostProcessVolume>().profile.GetSetting<ChromaticAberration>();
        Bloom b = outsideCamera.GetComponent<PostProcessVolume>().profile.GetSetting<Bloom>();

        float ldVal = ld.intensity.value;
        float caVal = ca.intensity.value;
        float bVal = b.intensity.value;

        ca.intensity.value = caVal * 0.4f;
        b.intensity.value = bVal * 0.3f;
        ld.intensity.value = 0;
        outsideCamera.fieldOfView = mainCam.fieldOfView;
        outsideCamera.gameObject.transform.position = mainCam.gameObject.transform.position;
        outsideCamera.gameObject.transform.rotation = mainCam.gameObject.transform.rotation;

        PlayRandomClip("CameraSounds", "snapShot");

        RenderTexture renderTexture = new RenderTexture(Config.Constants.PhotoResolution, Config.Constants.PhotoResolution, 24);
        outsideCamera.targetTexture = renderTexture;
        outsideCamera.Render();
        RenderTexture.active = renderTexture;


        Texture2D screenshot = new Texture2D(Config.Constants.PhotoResolution, Config.Constants.PhotoResolution, TextureFormat.RGB24, false);
        screenshot.ReadPixels(new Rect(0f, 0f, Config.Constants.PhotoResolution, Config.Constants.PhotoResolution), 0, 0);
        screenshot.Apply();

        ld.intensity.value = ldVal;
        ca.intensity.value = caVal;
        b.intensity.value = bVal;

        outsideCamera.targetTexture = null;
        RenderTexture.active = null;

        Destroy(renderTexture);

        takePictureFrameAnim();
        return screenshot;
    }

    public PhotoSystemDTO SaveGame(string path, string slotpath)
    {
        // The identifier list returned for the DTO is built on the calling thread. Disk writes run
        // from it on a separate thread, so photos taken or deleted meanwhile do not reach them.
        List<PhotoIdentifier> ids = new List<PhotoIdentifier>();
        
        foreach (GameObject go in allPhotos)
        {
            ids.Add(go.GetPhotoIdentifier());
        }
        // asyncSave only uses System.IO, the identifiers' image bytes and blackTextureByteSize,
        // and touches no Unity objects.
        Thread thread = new Thread(() => asyncSave(path, slotpath, ids));
        thread.Start();

        return new PhotoSystemDTO()
        {
            Photos = ids
        };
    } 

    /// <summary>
    /// Writes each photo's image once to &lt;path&gt;/notebook/&lt;ID&gt;.png and keeps any file
    /// that already exists. The slot's drawings folder is emptied first. A drawing is then written
    /// only when its length exceeds blackTextureByteSize: with the threshold at 1000, a 1000-byte
    /// drawing is skipped and a 1001-byte one is written.
    /// </summary>
    private void asyncSave(string path, string slotPath, List<PhotoIdentifier> ids)
    {
        if (!Directory.Exists(notebookPath(path))) Directory.CreateDirectory(notebookPath(path));
        if (!Directory.Exists(slotPath + "/drawings")) Directory.CreateDirectory(slotPath + "/drawings");

        // Emptying the folder first means a drawing that is not written this time does not linger
        // from an earlier save.
        foreach (FileInfo file in new DirectoryInfo(slotPath + "/drawings").GetFiles()) file.Delete();

        foreach (PhotoIdentifier id in ids)
        {
            if (!File.Exists(notebookPath(path) + "/" + id.ID + ".png"))
                File.WriteAllBytes(notebookPath(path) + "/" + id.ID + ".png", id.mainTexture);

            if (id.drawingTexture.Length >= blackTextureByteSize + 1)
                File.WriteAllBytes(slotPath + "/drawings/" + id.ID + ".drawing.png", id.drawingTexture);
        }
    }

    /// <summary>
    /// Rebuilds the photos in dto order from the PNGs under &lt;path&gt;/notebook, and does nothing
    /// if that folder is missing. IDs without an image file are skipped. Passing the saved
    /// identifier to createPhotoWithTexture keeps its ID and skips visibilityDealer. Leaflet rows
    /// are ticked instead from the names that ContentPasser returns.
    /// </summary>
    public void LoadGame(PhotoSystemDTO dto, string path, string slotPath)
    {
        if (!Directory.Exists(notebookPath(path))) return;

        List<string> photoNames = new();

        foreach (PhotoIdentifier id in dto.Photos)
        {
            if (File.Exists(notebookPath(path) + "/" + id.ID + ".png"))
            {
                try
                {
                    var fileData = File.ReadAllBytes(notebookPath(path) + "/" + id.ID + ".png");
                    Texture2D texture = new Texture2D(Config.Constants.PhotoResolution, Config.Constants.PhotoResolution, TextureFormat.RGB24, false);
                    // LoadImage replaces the texture's size and format with those of the file, so
                    // the constructor values only matter until this call.
                    texture.LoadImage(fileData);

                    if (File.Exists(slotPath + "/drawings/" + id.ID + ".drawing.png"))
                    {
                        fileData = File.ReadAllBytes(slotPath + "/drawings/" + id.ID + ".drawing.png");
                        Texture2D drawingTexture = new Texture2D(2048, 2048, TextureFormat.RGB24, false);
                        drawingTexture.LoadImage(fileData);
                        createPhotoWithTexture(texture, drawingTexture, id);
                    }
                    else
                    {
                        // A photo with no drawing file gets the black texture on its line holder.
                        createPhotoWithTexture(texture, Texture2D.blackTexture, id);
                    }

                    id.LoadContents();
                    photoNames.AddRange(id.ContentPasser());
                }
                catch { }
            }

            // photoNames accumulates across photos and is scanned after each one. A tick only
            // counts a row whose checkwin is still off, so repeated names add nothing.
            foreach (string el in photoNames)
            {
                int index = FindIndexByString(mappings, el);
                if (index != -1 && mappings[index].category != Category.Puzzle)
                {
                    // Deferred by a frame, as leafletSetup is, and leafletSetup is what creates
                    // findableHolders.
                    Timeout.NextFrame(() =>
                    {
                        if (!findableHolders[index].transform.Find("checkwin").GetComponent<MeshRenderer>().enabled)
                        {
                            findableHolders[index].transform.Find("checkwin").GetComponent<MeshRenderer>().enabled = true;
                            completedChallenges++;
                        }
                    });
                }
            }
        
            Timeout.NextFrame(() =>
            {
                // Row 0 is ticked on load once the photo tutorial hint has been completed.
                if (Tutorial.IsHintCompleted("photo") && !findableHolders[0].transform.Find("checkwin").GetComponent<MeshRenderer>().enabled)
                {
                    findableHolders[0].transform.Find("checkwin").GetComponent<MeshRenderer>().enabled = true;
                    completedChallenges++;
                }
            });
        }
    }
    /// <summary>
    /// All photo images live in this subfolder of the given path.
    /// </summary>
    private string notebookPath(string parentpath)
    {
        return parentpath + "/notebook";
    }
}
