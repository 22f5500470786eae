/*
 * Static registry that links scene objects to interaction callbacks. Objects add click slots and
 * hover handlers; callers report clicks through Interact and hovering through MouseOver and
 * MouseNotOver. Both lists are created lazily on first use and dropped by Destroy. An object may
 * hold several bindings, and each one fires.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class InteractionManager
{
    private class Binding
    {
        public GameObject Trigger;
        public ParamlessFunction Callback;
        /// <summary>
        /// When true, the callback runs 0.33 s later through Timeout instead of at once.
        /// </summary>
        public bool HandAnimation = false;
    }
    
    private class MouseOverBinding
    {
        public GameObject Trigger;
        public BoolFunction Callback;
    }

    private static List<Binding> bindings;
    private static List<MouseOverBinding> mouseOverBindings;

    /// <summary>
    /// One binding of the hovered object, which stands for that object; null when nothing is
    /// hovered.
    /// </summary>
    private static MouseOverBinding currentMouseOver;

    public delegate void ObjectCallback(GameObject obj);

    public static void Destroy()
    {
        bindings = null;
        mouseOverBindings = null;
        currentMouseOver = null;
    }

    private static void checkStart()
    {
        if (bindings == null)
        {
            bindings = new List<Binding>();
        }

        if (mouseOverBindings == null)
        {
            mouseOverBindings = new List<MouseOverBinding>();
        }
    }

    public static void AddSlot(GameObject colliderObject, ParamlessFunction callback, bool buttonPress = false)
    {
        checkStart();

        bindings.Add(new Binding()
        {
            Trigger = colliderObject,
            Callback = callback,
            HandAnimation = buttonPress
        });
    }
    
    public static void AddMouseOver(GameObject colliderObject, BoolFunction callback)
    {
        checkStart();

        mouseOverBindings.Add(new MouseOverBinding()
        {
            Trigger = colliderObject,
            Callback = callback
        });
    }

    /// <summary>
    /// Runs every binding whose trigger is obj. Immediate callbacks are wrapped so one exception is
    /// logged and the rest still run; delayed ones are only scheduled here.
    /// </summary>
    public static void Interact(GameObject obj)
    {
        checkStart();

        foreach (var binding in bindings)
        {
            if (binding.Trigger == obj)
            {
                if (binding.HandAnimation)
                {
                    Timeout.SetTimeout(0.33f, binding.Callback);
                }
                else
                {
                    try
                    {
                        binding.Callback();
                    }
                    catch (System.Exception e)
                    {
                        Debug.LogException(e);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Moving onto another object first sends false to the old one. Hovering an object with no
    /// bindings leaves the state empty.
    /// </summary>
    public static void MouseOver(GameObject obj)
    {
        checkStart();

        if (currentMouseOver != null && currentMouseOver.Trigger != obj)
        {
            MouseNotOver();
        }
        
        // Every binding of a newly hovered object gets true once; none gets it again while
        // hovering.
        bool entering = currentMouseOver == null;
        foreach (var binding in mouseOverBindings)
        {
            if (binding.Trigger == obj && entering)
            {
                binding.Callback(true);
                currentMouseOver = binding;
            }
        }
    }
    
    public static void MouseNotOver()
    {
        if (currentMouseOver != null)
        {
            // Every binding of the hovered object gets false.
            foreach (var binding in mouseOverBindings.Where(b => b.Trigger == currentMouseOver.Trigger).ToList())
                binding.Callback(false);
            currentMouseOver = null;
        }
    }

    public static bool IsInteractable(GameObject obj)
    {
        return bindings != null && bindings.Exists(binding => binding.Trigger == obj);
    }
    
    public static List<GameObject> GetAllSlotObjects()
    {
        // Returns one entry per binding, so an object registered twice appears twice; this is
        // empty before first use.
        return bindings?.Select(binding => binding.Trigger).ToList() ?? new List<GameObject>();
    }
}
