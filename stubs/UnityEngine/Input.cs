// Stand-in for UnityEngine's legacy Input class, reading the Input System stand-in's devices.
namespace UnityEngine
{
    public static class Input
    {
        // The game asks for the left button (0) only.
        public static bool GetMouseButtonDown(int button) => button == 0 && InputSystem.Mouse.current.leftButton.wasPressedThisFrame;
    }
}
