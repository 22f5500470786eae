/*
 * Feeds CharacterInput straight from InputManager. The movement vector's x and y become the
 * horizontal and vertical axes, and jump is true while the "jump" key is down.
 */
using UnityEngine;

namespace CMF
{
    public class CharacterSystemInput : CharacterInput
    {
        public override float GetHorizontalMovementInput() {
            return InputManager.MovementVector.x;
        }

        public override float GetVerticalMovementInput() {
            return InputManager.MovementVector.y;
        }

        public override bool IsJumpKeyPressed() {
            return InputManager.IsKeyDown("jump");
        }
    }
}
