/*
 * Stores an FMOD event and one parameter. Unity's Reset callback copies both from a
 * StudioEventEmitter on the same object, taking its first parameter only when it has any.
 */
using UnityEngine;
using FMODUnity;

public class FMODEditorPlayer : MonoBehaviour
{
    [HideInInspector]
    public ParamRef Param;

        public EventReference reference;

        void Reset()
        {
            if (GetComponent<FMODUnity.StudioEventEmitter>() != null)
            {
                reference = GetComponent<FMODUnity.StudioEventEmitter>().EventReference;
                if (GetComponent<FMODUnity.StudioEventEmitter>().Params.Length > 0)
                    Param = GetComponent<FMODUnity.StudioEventEmitter>().Params[0];
            }
        }
}
