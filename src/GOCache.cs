using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Finds objects by absolute path ("/ROOT/child/child"), inactive ones included, and keeps what it
/// found until Clear. A trailing "/" names the object itself. Absent paths give null and are not
/// cached, so an object created later is still found.
/// </summary>
public static class GOCache
{
    static Dictionary<string, GameObject> cache = new Dictionary<string, GameObject>();

    public static GameObject Find(string absolutePath)
    {
        string path = absolutePath.TrimEnd('/');

        // A destroyed object compares equal to null, so it is looked up again.
        if (cache.TryGetValue(path, out GameObject cached) && cached != null)
        {
            return cached;
        }

        GameObject found = GameObject.Find(path) ?? findInactive(path);
        if (found != null)
        {
            cache[path] = found;
        }
        return found;
    }

    public static void Clear()
    {
        cache.Clear();
    }

    /// <summary>
    /// GameObject.Find sees active objects only, so the scene roots are searched as well.
    /// </summary>
    static GameObject findInactive(string path)
    {
        string[] parts = path.TrimStart('/').Split('/', 2);
        for (int i = 0; i < SceneManager.sceneCount; i++)
        {
            foreach (GameObject root in SceneManager.GetSceneAt(i).GetRootGameObjects())
            {
                if (root.name != parts[0]) continue;
                if (parts.Length == 1) return root;

                Transform child = root.transform.Find(parts[1]);
                if (child != null) return child.gameObject;
            }
        }
        return null;
    }
}
