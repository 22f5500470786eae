/*
 * Looks up the PhotoIdentifier registered for a GameObject in PhotoSystem.identifiers, returning
 * null when that table is missing or holds no entry for the object. The non-generic overload
 * forwards to the generic one.
 */
using FMODUnity;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;

public static class PhotoSystemExtensions
{
    public static PhotoIdentifier GetPhotoIdentifier<T>(this GameObject photoObject) where T : PhotoIdentifier
    {
        if (PhotoSystem.identifiers == null)
        {
            return null;
        }

        if (!PhotoSystem.identifiers.ContainsKey(photoObject))
        {
            return null;
        }
        return PhotoSystem.identifiers[photoObject];
    }
    public static PhotoIdentifier GetPhotoIdentifier(this GameObject photoObject) => photoObject.GetPhotoIdentifier<PhotoIdentifier>();
}
