/*
 * Tracks a toggled free-mouse mode that unlocks the cursor and turns the camera at screen edges;
 * Overridden and SkipFrame let other code suspend it.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public static class FreeMouse {

  public static bool Overridden = false;
  public static bool RotationOverridden = false;
  public static bool SkipFrame = false;

  private static bool freeMouse = false;
  public static bool Active {
    get { return freeMouse; }
  }

  public static void Update() {

    // While Overridden, the mode is cleared without calling apply, so the camera is not reset and
    // the cursor lock is not changed.
    if(freeMouse && Overridden) {
      freeMouse = false;
    }
    if(Overridden) {
      return;
    }
    if(SkipFrame) {
      SkipFrame = false;
      return;
    }

    if(InputManager.IsKeyPress("free_mouse")) {
      freeMouse = !freeMouse;
      apply();
    }

    if(freeMouse && !RotationOverridden && !ScreenManager.SomethingActive) {
      FreeMouseRotation.Update();
    }
  }

  public static void SetFreeMouse(bool active) {
    freeMouse = active;
    apply();
  }

  private static void apply() {
    if(!freeMouse) {
      // Leaving the mode resets the camera rotation before the cursor is locked again.
      QHelpers.ResetCameraRotation();
    }
    CursorLock.LockCursor(!freeMouse);
  }
}
