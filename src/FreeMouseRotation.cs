/*
 * Turns the camera controller while the mouse is within 3 pixels of a screen edge. Each edge's
 * border animation plays forward when that edge becomes active and in reverse when it stops being
 * active. The previous frame's active edges are kept to detect those changes.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public static class FreeMouseRotation {
  private const float VERTICAL_SPEED = 60f;
  private const float HORIZONTAL_SPEED = 90f;

  /// <summary>
  /// Indexed 0 left, 1 bottom, 2 right, 3 top, matching side(); it is created on the first update.
  /// </summary>
  private static bool[] lastActiveSides;

  public static void Update() {

    if(lastActiveSides == null) {
      lastActiveSides = new bool[4];
    }

    bool[] active = new bool[4];
    // Left
    if(Mouse.current.position.ReadValue().x < 3) {
      // rotate takes signs for (pitch, yaw). The left edge yaws negative, the bottom edge pitches
      // positive and the top edge pitches negative; in a corner, two edges apply together.
      rotate(0, -1);
      active[0] = true;
    }
    // Bottom
    if(Mouse.current.position.ReadValue().y < 3) {
      rotate(1, 0);
      active[1] = true;
    }
    // Right
    if(Mouse.current.position.ReadValue().x > Screen.width - 3) {
      rotate(0, 1);
      active[2] = true;
    }
    // Top
    if(Mouse.current.position.ReadValue().y > Screen.height - 3) {
      rotate(-1, 0);
      active[3] = true;
    }

    for(int i = 0; i < 4; i++) {
      if(active[i] && !lastActiveSides[i]) {
        Helpers.PlayForward(GOCache.Find("/CANVAS/mouse_only_borders/" + side(i)).GetComponent<Animation>());
      }
      if(!active[i] && lastActiveSides[i]) {
        Helpers.PlayReverse(GOCache.Find("/CANVAS/mouse_only_borders/" + side(i)).GetComponent<Animation>());
      }
    }

    // A new array is built every frame, so storing the reference is enough to remember this
    // frame's state.
    lastActiveSides = active;
  }

  private static void rotate(float x, float y) {

    Transform t = QHelpers.CameraControllerTransform;
    // Vertical rotation
    t.localEulerAngles = Helpers.ReplaceX(t.localEulerAngles, t.localEulerAngles.x + x * Time.deltaTime * VERTICAL_SPEED);
    // Clamp top down
    if(Helpers.Angle(t.localEulerAngles.x) < 180 && Helpers.Angle(t.localEulerAngles.x) > 77) {
      // Pitch readings between 77 and 180 snap to 77, and readings between 180 and 272 snap to 272
      // (that is, −88).
      t.localEulerAngles = Helpers.ReplaceX(t.localEulerAngles, 77f);
    } else if(Helpers.Angle(t.localEulerAngles.x) > 180 && Helpers.Angle(t.localEulerAngles.x) < 272) {
      t.localEulerAngles = Helpers.ReplaceX(t.localEulerAngles, 272f);
    }
    // Horizontal rotation
    t.localEulerAngles = Helpers.ReplaceY(t.localEulerAngles, t.localEulerAngles.y + y * Time.deltaTime * HORIZONTAL_SPEED);
  }

  private static string side(int sideNum) {
    return new string[]{ "left", "bot", "right", "top" }[sideNum];
  }
}
