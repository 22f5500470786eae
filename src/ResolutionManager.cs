/*
 * Holds fixed tables of resolutions grouped by aspect-ratio label and tracks a selected ratio
 * label plus a resolution index within it. The constructor fills the tables, then picks the entry
 * matching the display's native size as both the current selection and the default indices. A
 * settings UI can list ratios and resolutions, change the selection through the update methods,
 * and call Apply. Apply sets the screen size from the table or, when Native is set, from the
 * display itself, then re-tunes ambient occlusion for the new height.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ResolutionManager
{
    public bool FullScreen;
    public bool Native;
    /// <summary>
    /// Each value is a list of {width, height} pairs, largest first within each ratio.
    /// </summary>
    private Dictionary<string, List<int[]>> availableResolutions;

    public ResolutionManager()
    {
        availableResolutions = new Dictionary<string, List<int[]>>();
        availableResolutions.Add("16:9", new List<int[]>() { new int[] { 3840, 2160 }, new int[] { 2560, 1440 }, new int[] { 1920, 1080 }, new int[] { 1600, 900 }, new int[] { 1536, 864 }, new int[] { 1366, 768 }, new int[] { 1360, 768 }, new int[] { 1280, 720 }, new int[] { 1176, 664 } });
        availableResolutions.Add("16:10", new List<int[]>() { new int[] { 2880, 1800 }, new int[] { 2560, 1600 }, new int[] { 1920, 1200 }, new int[] { 1680, 1050 }, new int[] { 1600, 1024 }, new int[] { 1440, 900 }, new int[] { 1280, 800 }, new int[] { 1280, 768 }, new int[] { 720, 480 } });
        availableResolutions.Add("5:4", new List<int[]>() { new int[] { 1280, 1024 }, new int[] { 720, 576 } });
        availableResolutions.Add("4:3", new List<int[]>() { new int[] { 1280, 960 }, new int[] { 1152, 864 }, new int[] { 1024, 768 }, new int[] { 800, 600 } });
        availableResolutions.Add("21:9", new List<int[]>() { new int[] { 3440, 1440 }, new int[] { 2560, 1080 }, new int[] { 1920, 800 } });

        ResetToSystemDefault();
    }

    private int currentResolution;
    private string currentAspRatio;

    public int DefaultAspectRatioIndex { get; private set; }
    public int DefaultResolutionIndex { get; private set; }

    /// <summary>
    /// value indexes the array returned by GetAspRatios. The result is true only when the selected
    /// label actually changed, and currentResolution is left as it was.
    /// </summary>
    public bool UpdateAspRatio(int value)
    {
        string tempAspRatio = GetAspRatios()[value];
        if (tempAspRatio == currentAspRatio)
        {
            return false;
        }
        currentAspRatio = tempAspRatio;
        return true;
    }

    public void UpdateResolution(int value)
    {
        currentResolution = value;
    }

    public bool IsCustom()
    {
        return Native;
    }

    public void Apply()
    {
        if (Native)
        {
            // Native ignores the table selection and uses the display's own width and height.
            Screen.SetResolution(Display.main.systemWidth, Display.main.systemHeight, FullScreen);
        }
        else
        {
            Screen.SetResolution(availableResolutions[currentAspRatio][currentResolution][0],
                availableResolutions[currentAspRatio][currentResolution][1],
                FullScreen);
        }

        // Runs after the size change because the SSAO settings are derived from Screen.height.
        SSAOManager.SetFromResolution();
    }

    public string[] GetAspRatios()
    {
        return availableResolutions.Keys.ToArray();
    }

    public string[] GetResolutions()
    {
        string[] resolutions = new string[availableResolutions[currentAspRatio].Count];
        for (int i = 0; i < resolutions.Length; i++)
        {
            // Entries are formatted as width:height, e.g. 1920:1080.
            resolutions[i] = string.Format("{0}:{1}", availableResolutions[currentAspRatio][i][0], availableResolutions[currentAspRatio][i][1]);
        }
        return resolutions;
    }

    public void ResetToSystemDefault()
    {
        // Dictionary Keys and Values enumerate in matching order, so ratioIndex here also indexes
        // the GetAspRatios array. If no entry equals the display size, nothing is assigned and the
        // fields keep their prior values.
        foreach (var (resolutions, ratioIndex) in availableResolutions.Values.WithIndex())
        {
            foreach (var (resolution, i) in resolutions.WithIndex())
            {
                if (resolution[0] == Display.main.systemWidth && resolution[1] == Display.main.systemHeight)
                {
                    currentResolution = DefaultResolutionIndex = i;
                    currentAspRatio = GetAspRatios()[DefaultAspectRatioIndex = ratioIndex];
                    return;
                }
            }
        }
    }
}
