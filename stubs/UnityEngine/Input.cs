// Stand-in for UnityEngine's legacy Input class, reading the Input System stand-in's devices.
namespace UnityEngine
{
    public static class Input
    {
        public static bool GetMouseButtonDown(int button)
        {
            var m = InputSystem.Mouse.current;
            return (button == 0 ? m.leftButton : button == 1 ? m.rightButton : m.middleButton).wasPressedThisFrame;
        }
    }
}
