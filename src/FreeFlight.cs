/*
 * Lets the player fly freely when the flying cheat is on. Toggle switches between walking, which
 * uses the rigidbody, mover, walker, collider and head-bob animator, and flying, which turns those
 * off. While flying, Update moves the transform directly along the main camera's axes, with a
 * speed that ramps up while Shift is held.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class FreeFlight : MonoBehaviour {

  [SerializeField]
  private float normalSpeed = 15f;
  [SerializeField]
  private float fastMinSpeed = 50f;
  [SerializeField]
  private float fastMaxSpeed = 5000f;
  [SerializeField]
  private float getToMaxSpeedFrames = 10000f;

  public bool Flying { get; private set; }
  /// <summary>
  /// Counts the frames Shift has been held, so the ramp to fastMaxSpeed depends on frame rate
  /// rather than elapsed time.
  /// </summary>
  private float fastFrames = 0f;

  private GameObject player;
  private Camera mainCamera;
  private bool wasHeadbob = false;

  void Start() {
    player = gameObject;
    mainCamera = QHelpers.MainCamera.GetComponent<Camera>();
  }

  public void Toggle() {
    Flying = !Flying;
    player.GetComponent<Rigidbody>().isKinematic = Flying;
    player.GetComponent<CMF.Mover>().enabled = !Flying;
    player.GetComponent<CMF.AdvancedWalkerController>().enabled = !Flying;
    player.GetComponent<CapsuleCollider>().enabled = !Flying;
    if(Flying) {
      // The head-bob animator's state is saved on takeoff so that landing restores it instead of
      // forcing it on.
      wasHeadbob = QHelpers.HeadBobContainer.GetComponent<Animator>().enabled;
      QHelpers.HeadBobContainer.GetComponent<Animator>().enabled = false;
    } else {
      QHelpers.HeadBobContainer.GetComponent<Animator>().enabled = wasHeadbob;
    }
  }

  void Update() {
    if(!Config.Cheats.Flying) { return; }

    // A Z press while left Ctrl is held does not toggle; left Ctrl is also the descend key below.
    if(Keyboard.current.zKey.wasPressedThisFrame && !Keyboard.current.leftCtrlKey.isPressed) {
      Toggle();
    }
    if(!Flying) { return; }

    if(Keyboard.current.fKey.wasPressedThisFrame) {
      Focus();
    }

    float speed = normalSpeed;
    if(Keyboard.current.cKey.isPressed) {
      speed = 1f;
    }
    if(Keyboard.current.leftShiftKey.wasPressedThisFrame) {
      fastFrames = 0f;
    }
    if(Keyboard.current.leftShiftKey.isPressed) {
      // Mathf.Lerp clamps its factor to 0..1. With the defaults, 5000 held frames give 50 + 0.5 ×
      // 4950 = 2525, and from frame 10000 on the speed stays at 5000.
      speed = Mathf.Lerp(fastMinSpeed, fastMaxSpeed, fastFrames / getToMaxSpeedFrames);
      fastFrames++;
    }

    // This uses the camera's full forward vector, so moving forward while looking up or down also
    // climbs or sinks.
    player.transform.position += InputManager.MovementVector.y * mainCamera.transform.forward * Time.deltaTime * speed;
    player.transform.position += InputManager.MovementVector.x * mainCamera.transform.right * Time.deltaTime * speed;

    if(Keyboard.current.spaceKey.isPressed || Keyboard.current.eKey.isPressed) {
      player.transform.position += mainCamera.transform.up * Time.deltaTime * speed;
    }
    if(Keyboard.current.leftCtrlKey.isPressed || Keyboard.current.qKey.isPressed) {
      player.transform.position -= mainCamera.transform.up * Time.deltaTime * speed;
    }
  }

  private void Focus() {
    if(Physics.Raycast(mainCamera.transform.position, mainCamera.transform.forward, out RaycastHit hit, float.PositiveInfinity)) {
      Debug.Log(hit.transform.gameObject.name);

      // Moves the player to the hit object's transform origin, not to the hit point.
      player.transform.position = hit.transform.position;
    }
  }

  private Bounds CalculateBounds(GameObject go) {
    var bounds = new Bounds(go.transform.position, Vector3.zero);
    foreach(Renderer renderer in go.GetComponentsInChildren(typeof(Renderer))) {
      bounds.Encapsulate(renderer.bounds);
    }

    return bounds;
  }

  private void FocusCameraOnGameObject(Camera c, GameObject go) {
    Bounds b = CalculateBounds(go);
    Vector3 max = b.size;

    // Get the radius of a sphere circumscribing the bounds
    float radius = Mathf.Max(max.x, Mathf.Max(max.y, max.z));

    float fov = c.fieldOfView * Mathf.Deg2Rad;

    // The largest bounds edge serves as the radius. With a 60° field of view, sin(30°) = 0.5, so
    // the player ends up twice that radius behind the object, along the player's own facing.
    float dist = radius / (Mathf.Sin(fov / 2f));

    player.transform.position = go.transform.position + player.transform.rotation * Vector3.forward * -dist;
  }
}
