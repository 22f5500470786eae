/*
 * Shows and hides a first-person hand holding a photo. State lives in static fields, so other code
 * can call TakePhotoInHand and PutPhotoAway without a reference. Start caches the animators and
 * photo renderers, then hides this hand and a second outside hand under the main camera. It also
 * listens for Cinemachine camera changes. Leaving the main view for another camera puts the photo
 * away fast and may show the outside hand. Returning to MainCamera_VC with a re-equip pending
 * takes the photo back and retires the outside hand. Zoom and put-away input hints appear while
 * the photo is held.
 */
using Cinemachine;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
public class PhotoHandHandler : MonoBehaviour
{
    /// <summary>
    /// True while the photo is held; the static entry points and the input handlers all check it.
    /// </summary>
    private static bool isActive = false;
    /// <summary>
    /// Whether the photo should come back into hand when the view returns to MainCamera_VC.
    /// </summary>
    private static bool shouldEquip = false;
    public List<CinemachineVirtualCamera> noHandCameras = new List<CinemachineVirtualCamera>();
    /// <summary>
    /// Camera names for which the outside hand stays hidden and the return equip plays at normal
    /// speed.
    /// </summary>
    private static List<string> noHandStrings = new List<string>();
    private static Animator animator;
    private static Animator outAnimator;
    private static int timeoutID;
    private static int uiTimeoutID;
    private static int outsideTID;
    private Transform photoTransform;
    private static MeshRenderer pModel;
    private static MeshRenderer pLineholderFinal;
    private static MeshRenderer outModel;
    private static MeshRenderer outLineholderFinal;
    private static GameObject mySelf;
    /// <summary>
    /// Time.time of the last zoom toggle, used for the 0.3 second debounce.
    /// </summary>
    private static float timeOfZoom;
    private GameObject outsideHand;

    void Start()
    {
        animator = GetComponent<Animator>();
        QHelpers.MainCamera.GetComponent<CinemachineBrain>().m_CameraActivatedEvent.AddListener(cameraChange);
        photoTransform = transform.Find("emily_hand_left_container/emily_left_hand_pivot/emily_hand_left_joints/left_elbow/left_wrist/polaroid_transform_container/polaroid_transform");
        pModel = photoTransform.Find("polaroid_model").GetComponent<MeshRenderer>();
        pLineholderFinal = photoTransform.Find("polaroid_lineholder_final").GetComponent<MeshRenderer>();
        InputManager.SubscribePress("photo_hand_inspect", () => { zoomHandler(); });
        InputManager.SubscribePress("escmenu", checkEscPutAway);
        mySelf = gameObject;
        // The hand starts hidden until TakePhotoInHand activates it.
        mySelf.SetActive(false);
        outsideHand = GOCache.Find("/Main Camera/photo_hands_vc_container/emily_photo_hands");
        outAnimator = outsideHand.GetComponent<Animator>();
        outModel = outsideHand.transform.Find("emily_hand_left_container/emily_left_hand_pivot/emily_hand_left_joints/left_elbow/left_wrist/polaroid_transform_container/polaroid_transform/polaroid_model").GetComponent<MeshRenderer>();
        outLineholderFinal = outsideHand.transform.Find("emily_hand_left_container/emily_left_hand_pivot/emily_hand_left_joints/left_elbow/left_wrist/polaroid_transform_container/polaroid_transform/polaroid_lineholder_final").GetComponent<MeshRenderer>();
        outsideHand.SetActive(false);
        noHandCameraSetup();
    }
    void checkEscPutAway()
    {
        if (isActive)
        {
            PutPhotoAway(false, true);
            // Flags EscMenu to ignore the next press, since this escape press was used to put the
            // photo away.
            EscMenu.IgnoreNextPress = true;
        }
    }
    void cameraChange(ICinemachineCamera cameraTo, ICinemachineCamera cameraFrom)
    {
        // Any camera other than the main and notebook cameras puts the photo away fast with
        // re-equip pending. It then shows the outside hand; cancelling outsideTID stops a hide
        // still pending from an earlier return.
        if (cameraTo.Name != "MainCamera_VC" && cameraTo.Name != "NotebookCamera_VC")
        {
            if (isActive)
            {
                PutPhotoAway(true, false, true);
                outsideHandler(true, cameraTo.Name);
                Timeout.CancelTimeout(outsideTID);
            }
        }
        if (cameraTo.Name == "NotebookCamera_VC")
        {
            if (isActive)
            {
                // Entering the notebook puts the photo away without re-equip, so returning to the
                // main camera leaves it away.
                PutPhotoAway(false, false);
            }
        }

        if (cameraTo.Name == "MainCamera_VC")
        {
            if (!isActive && shouldEquip)
            {
                // Returning from a no-hand, fishing or inventory camera plays the normal equip;
                // any other camera, where the outside hand was showing, gets the fast one.
                if (noHandStrings.Contains(cameraFrom.Name) || cameraFrom.Name.Contains("fishing") || cameraFrom.Name.Contains("inventory"))
                {
                    TakePhotoInHand(photoTransform, false);
                }
                else
                {
                    TakePhotoInHand(photoTransform, true);
                }
                outsideHandler(false, cameraTo.Name);
            }
        }
    }
    public static void PutPhotoAway(bool reequip = true, bool cancelIndicatorOverride = true, bool fast = false)
    {
        if (isActive)
        {
            // Clearing the trigger first drops any copy still pending from an earlier call before
            // setting it again.
            animator.ResetTrigger(fast ? "FAST_AWAY" : "PUT_AWAY");
            animator.SetTrigger(fast ? "FAST_AWAY" : "PUT_AWAY");
            // Deactivation waits one second for the put-away animation; TakePhotoInHand cancels it
            // so a quick re-equip is not hidden.
            timeoutID = Timeout.SetTimeout(1, () => { mySelf.SetActive(false); });
            isActive = false;
            shouldEquip = reequip;
            // Stops a delayed hint display from setUi(true) from appearing after this hide.
            Timeout.CancelTimeout(uiTimeoutID);
            setUi(false);
            if (cancelIndicatorOverride)
            {
                InteractIndicator.Overridden = false;
            }
        }
    }
    void zoomHandler()
    {
        if (!isActive) { return; }
        if (Time.time < timeOfZoom + 0.3f) { return; }
        // Toggles the zoomed pose, and overrides the interact indicator while zoomed.
        animator.SetBool("ZOOM", !animator.GetBool("ZOOM"));
        InteractIndicator.Overridden = (animator.GetBool("ZOOM"));
        timeOfZoom = Time.time;
    }
    public static void TakePhotoInHand(Transform photo, bool fast = false)
    {
        isActive = true;
        Timeout.CancelTimeout(timeoutID);
        mySelf.SetActive(true);
        // Copies the photo's textures onto both the first-person and outside hands: material 1 of
        // the model and material 0 of the line holder.
        pModel.materials[1].mainTexture = photo.transform.Find("polaroid_model").GetComponent<MeshRenderer>().materials[1].mainTexture;
        pLineholderFinal.materials[0].mainTexture = photo.transform.Find("polaroid_lineholder_final").GetComponent<Renderer>().materials[0].mainTexture;
        outModel.materials[1].mainTexture = photo.transform.Find("polaroid_model").GetComponent<MeshRenderer>().materials[1].mainTexture;
        outLineholderFinal.materials[0].mainTexture = photo.transform.Find("polaroid_lineholder_final").GetComponent<Renderer>().materials[0].mainTexture;
        animator.ResetTrigger(fast ? "FAST_EQUIP" : "EQUIP");
        animator.SetTrigger(fast ? "FAST_EQUIP" : "EQUIP");
        shouldEquip = true;
        setUi(isActive);
    }
    static void setUi(bool active)
    {
        // Hiding is immediate; showing waits 0.2 seconds, and the stored ID lets PutPhotoAway
        // cancel it.
        if (!active) {InterfaceHints.SetUI(active, null, true, true); return;}
        var inputHints = new List<InterfaceInputHint>()
        {
            new InterfaceInputHint(){Input = "photo_hand_inspect", TextKey="zoom"},
            new InterfaceInputHint(){Input = "escmenu", TextKey="put_away"},
        };
        uiTimeoutID = Timeout.SetTimeout(0.2f, () => { InterfaceHints.SetUI(active, inputHints, false, false); });
    }
    void outsideHandler(bool start, string camName)
    {
        if (start)
        {
            if (!noHandStrings.Contains(camName) && !camName.Contains("fishing") && !camName.Contains("inventory"))
            {
                outsideHand.SetActive(true);
                outAnimator.ResetTrigger("EQUIP");
                outAnimator.SetTrigger("EQUIP");
            }
        }
        else
        {
            outAnimator.ResetTrigger("PUT_AWAY");
            outAnimator.SetTrigger("PUT_AWAY");
            // The outside hand is deactivated 0.25 seconds after its put-away trigger.
            outsideTID = Timeout.SetTimeout(0.25f, () => { outsideHand.SetActive(false); });
        }
    }
    void noHandCameraSetup()
    {
        // Holds built-in names plus the GameObject names of the inspector-assigned cameras; the
        // list is static, so the last instance to start defines it.
        noHandStrings = new List<string>(){"NotebookCamera_VC", "PhotoCamera_VC", "inspect_camera_VC", "escmenu_camera_VC", "MainCamera_VC", "sponge_dirt_vcamera",
        "seagull_scare_VC", "rota_door_VC","demo_ending_camera_VC", "bt_paper_vcamera", "doc_drawer_vcamera", "ladder_bot_vcamera", "pet_cat_VC", "station_fence_gate_vcamera",
        "street_phone_spy_vcamera", "visa_check_chair_vcamera"
        };
        foreach (var noHandCam in noHandCameras)
        {
            noHandStrings.Add(noHandCam.name);
        }
    }
} 
