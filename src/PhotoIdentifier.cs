/*
 * Records what a photo holds so it can be saved and its on-photo markers rebuilt. contentsOnMe
 * maps each subject to the category marker shown for it and is serialized. The transform and the
 * PNG-encoded textures are not serialized and come from SetTransform. SetTransform must run before
 * any method that looks up markers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class PhotoIdentifier
{
    //KEYS
    public string ID;

    [SerializeField] 
    SerializableDictionary<string, string> contentsOnMe = new SerializableDictionary<string, string>();

    public int PhotoNumber;

    [NonSerialized]
    public Transform transform;
    [NonSerialized]
    public byte[] mainTexture;
    [NonSerialized]
    public byte[] drawingTexture;

    /// <summary>
    /// Every new instance gets its own GUID string as its ID.
    /// </summary>
    public PhotoIdentifier()
    {
        ID = Guid.NewGuid().ToString();


    }
    public void RefreshEverything(string label = null)
    {
    }
    public void SetTransform(Transform photoTransform)
    {
        transform = photoTransform;
        // Both textures are read from fixed material slots and encoded to PNG at the moment of the
        // call, so later edits to the photo are not captured.
        mainTexture = ((Texture2D)transform.Find("polaroid_model").GetComponent<Renderer>().materials[1].mainTexture).EncodeToPNG();
        drawingTexture = ((Texture2D)transform.Find("polaroid_lineholder_final").GetComponent<Renderer>().materials[0].mainTexture).EncodeToPNG();


    }

    public void SpecialHandler(string subject, string category)
    {
        (transform.Find("category/" + category).GetComponent<MeshRenderer>()).enabled = true;
        // Each marker gets a random tilt between -10 and 10 degrees around its local Z axis.
        transform.Find("category/" + category).localRotation = Quaternion.Euler(-90, 0, UnityEngine.Random.Range(-10f, 10f));
        // TryAdd keeps the first category given for a subject; later calls with the same subject
        // still show the marker but do not change the record.
        contentsOnMe.TryAdd(subject, category);

        transform.Find("category/" + category).GetComponent<TooltipManager>().TooltipLookup = subject;
        transform.Find("category/" + category).GetComponent<TooltipManager>().forceSetup();


    }
    public void SpecialColliderHandler(bool shouldEnable)
    {
        foreach (var content in contentsOnMe)
        {
            transform.Find("category/" + content.Value).GetComponent<Collider>().enabled = shouldEnable;

        }
    }
    /// <summary>
    /// Redisplays every saved marker with a new random tilt after loading; the returned string is
    /// always empty.
    /// </summary>
    public string LoadContents()
    {
        foreach (var content in contentsOnMe)
        {
            (transform.Find("category/" + content.Value).GetComponent<MeshRenderer>()).enabled = true;
            transform.Find("category/" + content.Value).localRotation = Quaternion.Euler(-90, 0, UnityEngine.Random.Range(-10f, 10f));

            transform.Find("category/" + content.Value).GetComponent<TooltipManager>().TooltipLookup = content.Key;
            transform.Find("category/" + content.Value).GetComponent<TooltipManager>().forceSetup();
        }

        return "";
    }

    public List<string> ContentPasser()
    {
        List<string> contentsList = new List<string>(contentsOnMe.Keys);

        return contentsList;
    }

    /// <summary>
    /// Returns null when nothing is recorded or the ray misses a marker. Otherwise it finds the
    /// marker by its collider name and joins every subject sharing that category, for example
    /// "cat,\ndog".
    /// </summary>
    public string TooltipShower()
    {
        if (contentsOnMe.Count < 1)
        {
            return null;
        }
        if (Raycaster.InteractRay(out RaycastHit hit))
        {
            if (contentsOnMe.ContainsValue(hit.collider.name))
            {
                string foundContents = null;
                foreach (var item in contentsOnMe)
                {
                    if (item.Value == hit.collider.name)
                    {
                        if (foundContents != null)
                            foundContents += ",\n";

                        foundContents += item.Key;
                    }
                }
                return foundContents;
            }
        }
        return null;
    }

}
