using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;

/// <summary>
/// Reads the project-wide input actions by name. Subscriptions are called from Update on their
/// action's press (or release) edge, in the order they were made; Awake drops them all.
/// </summary>
public static class InputManager
{
    struct Subscription
    {
        public string Action;
        public bool OnRelease;
        public ParamlessFunction Callback;
    }

    static List<Subscription> subscriptions = new List<Subscription>();

    public static float CameraSensitivity = 1f;
    public static bool InvertMouse = false;

    /// <summary>
    /// Every scene start calls this, because the subscribers are rebuilt with the scene.
    /// </summary>
    public static void Awake()
    {
        subscriptions.Clear();
    }

    /// <summary>
    /// Pumps the subscriptions; runs once per frame. A callback added during the pump waits for the
    /// next frame.
    /// </summary>
    public static void Update()
    {
        foreach (var sub in subscriptions.ToArray())
        {
            if (sub.OnRelease ? IsKeyRelease(sub.Action) : IsKeyPress(sub.Action))
                sub.Callback();
        }
    }

    public static InputAction GetInputAction(string name)
    {
        return InputSystem.actions.FindAction(name);
    }

    public static bool HasInputAction(string name)
    {
        return GetInputAction(name) != null;
    }

    // An unknown action is never pressed.
    public static bool IsKeyPress(string name)
    {
        return GetInputAction(name)?.WasPressedThisFrame() ?? false;
    }

    public static bool IsKeyDown(string name)
    {
        return GetInputAction(name)?.IsPressed() ?? false;
    }

    public static bool IsKeyRelease(string name)
    {
        return GetInputAction(name)?.WasReleasedThisFrame() ?? false;
    }

    public static void SubscribePress(string name, ParamlessFunction callback)
    {
        subscriptions.Add(new Subscription { Action = name, Callback = callback });
    }

    public static void SubscribeInteractPress(ParamlessFunction callback)
    {
        SubscribePress("interact", callback);
    }

    public static void SubscribeInteractRelease(ParamlessFunction callback)
    {
        subscriptions.Add(new Subscription { Action = "interact", OnRelease = true, Callback = callback });
    }

    public static Vector2 MovementVector => GetInputAction("move").ReadValue<Vector2>();

    /// <summary>
    /// Change this frame: mouse movement in pixels, or the stick's deflection on a controller.
    /// </summary>
    public static Vector2 LookVector => GetInputAction("look").ReadValue<Vector2>();

    /// <summary>
    /// LookVector as a per-second rate.
    /// </summary>
    public static Vector2 DeltaLookVector => Time.deltaTime > 0 ? LookVector / Time.deltaTime : Vector2.zero;

    public static bool IsController()
    {
        return Gamepad.current != null;
    }
}
