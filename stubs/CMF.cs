// Stand-in for the Character Movement Fundamentals asset (namespace CMF) with the game's two additions.
using System;
using UnityEngine;

namespace CMF
{
    public abstract class CameraInput : MonoBehaviour
    {
        public abstract float GetHorizontalCameraInput();
        public abstract float GetVerticalCameraInput();
    }

    public abstract class CharacterInput : MonoBehaviour
    {
        public abstract float GetHorizontalMovementInput();
        public abstract float GetVerticalMovementInput();
        public abstract bool IsJumpKeyPressed();
    }

    // Each frame, reads the CameraInput on its own object and turns its transform: yaw about up, pitch about
    // its right, pitch clamped to [-upperVerticalLimit, lowerVerticalLimit] (negative looks up).
    public class CameraController : MonoBehaviour
    {
        public float cameraSpeed = 250f;
        public float upperVerticalLimit = 60f;
        public float lowerVerticalLimit = 60f;
        float currentXAngle, currentYAngle;
        bool synced;

        // Angles are taken from the transform when enabled, so turns made while disabled are kept.
        void OnEnable() { synced = false; }

        void Update()
        {
            if (!synced)
            {
                Vector3 e = transform.localEulerAngles;
                SetRotationAngles(e.x > 180 ? e.x - 360 : e.x, e.y);
            }
            CameraInput input = GetComponent<CameraInput>();
            if (input == null) return;
            currentYAngle += input.GetHorizontalCameraInput() * cameraSpeed * Time.deltaTime;
            currentXAngle += input.GetVerticalCameraInput() * cameraSpeed * Time.deltaTime;
            SetRotationAngles(currentXAngle, currentYAngle);
        }

        public void SetRotationAngles(float xAngle, float yAngle)
        {
            currentXAngle = Mathf.Clamp(xAngle, -upperVerticalLimit, lowerVerticalLimit);
            currentYAngle = yAngle;
            synced = true;
            transform.localRotation = Quaternion.Euler(currentXAngle, currentYAngle, 0);
        }
    }

    // Each frame, reads the CharacterInput on its own object and moves its transform on the ground plane
    // relative to cameraTransform (its own transform when unset) at movementSpeed. A jump (key pressed again
    // while grounded) raises OnJump with the velocity and keeps the mover off the ground for JumpTime.
    // No gravity or collisions.
    public class AdvancedWalkerController : MonoBehaviour
    {
        public const float JumpTime = 0.5f;
        public float movementSpeed = 7f;
        public float jumpSpeed = 10f;
        public Transform cameraTransform;
        public event Action<Vector3> OnJump;
        internal float jumpEnd = float.NegativeInfinity;
        bool jumpKeyLocked;
        Vector3 movementVelocity;

        // The ground velocity of the last move; none while disabled.
        public Vector3 GetMovementVelocity() => enabled ? movementVelocity : Vector3.zero;

        void Update()
        {
            CharacterInput input = GetComponent<CharacterInput>();
            if (input == null) return;
            Transform view = cameraTransform != null ? cameraTransform : transform;
            Vector3 up = transform.up;
            Vector3 right = view.right - up * Vector3.Dot(view.right, up);
            Vector3 forward = view.forward - up * Vector3.Dot(view.forward, up);
            Vector3 dir = right.normalized * input.GetHorizontalMovementInput() + forward.normalized * input.GetVerticalMovementInput();
            if (dir.magnitude > 1) dir.Normalize();
            Vector3 velocity = movementVelocity = dir * movementSpeed;
            transform.position += velocity * Time.deltaTime;

            if (!input.IsJumpKeyPressed()) jumpKeyLocked = false;
            else if (!jumpKeyLocked && Time.time >= jumpEnd)
            {
                jumpKeyLocked = true;
                jumpEnd = Time.time + JumpTime;
                OnJump?.Invoke(velocity + up * jumpSpeed);
            }
        }
    }

    public class Mover : MonoBehaviour
    {
        public bool IsGrounded()
        {
            AdvancedWalkerController walker = GetComponent<AdvancedWalkerController>();
            return walker == null || Time.time >= walker.jumpEnd;
        }

        // Game addition: true while this object's collider is in a trigger contact (its box overlapping the zone's) with a zone of that name.
        public bool IsInsideCollider(string name) => Physics.IsInside(gameObject, name);
    }

    // On the character beside its controller: each frame, the first Animator among its children (the body)
    // gets its "walking" bool set while the controller moves the character along the ground, and its
    // "IsGrounded" bool while the character's Mover is grounded.
    public class AnimationControl : MonoBehaviour
    {
        AdvancedWalkerController controller;
        Animator animator;

        void Awake()
        {
            controller = GetComponent<AdvancedWalkerController>();
            animator = GetComponentInChildren<Animator>();
        }

        void Update()
        {
            animator.SetBool("walking", controller.GetMovementVelocity() != Vector3.zero);
            animator.SetBool("IsGrounded", GetComponent<Mover>().IsGrounded());
        }

        // Game addition. The real one sets the trigger on the head-bob Animator, which is art that is not here.
        public static void OutsideBob(string trigger) { }
    }
}
