/*
 * Supplies CameraInput with camera rotation read from InputManager. The look vector drives both
 * axes, the turn keys add to the horizontal axis, and CameraSensitivity scales the result.
 */
using UnityEngine;

namespace CMF
{
    public class CameraSystemInput : CameraInput
    {
        
        private const float NEW_SYSTEM_MULTIPLIER = .05f;

        public override float GetHorizontalCameraInput() {
            // Dividing by deltaTime turns a per-frame delta into a per-second rate. For example, x
            // = 1 at deltaTime 0.02 gives 1 / 0.02 * 0.05 = 2.5 before sensitivity.
            return (InputManager.LookVector.x / Time.deltaTime * NEW_SYSTEM_MULTIPLIER
                + keyboardTurn * Config.Constants.KeyboardTurnMultiplier) * InputManager.CameraSensitivity;
        }

        public override float GetVerticalCameraInput() {
            // The sign is -1 unless InvertMouse is set, so by default a positive look y gives
            // negative vertical input.
            return InputManager.LookVector.y / Time.deltaTime * NEW_SYSTEM_MULTIPLIER
                * (InputManager.InvertMouse ? 1 : -1) * InputManager.CameraSensitivity;
        }

        private float keyboardTurn { get {
                // Holding both turn keys gives 1 + -1 = 0.
                return (InputManager.IsKeyDown("turn_right") ? 1 : 0) + (InputManager.IsKeyDown("turn_left") ? -1 : 0);
            } }
    }
}
