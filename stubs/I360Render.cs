// Stand-in for the I360Render 360-degree capture plugin: a blank equirectangular image.
using UnityEngine;

public static class I360Render
{
    // A flat grey PNG of width x width/2 (PNG even when JPEG is asked for).
    public static byte[] Capture(int width = 1024, bool encodeAsJPEG = true, Camera renderCam = null, bool faceCameraDirection = true) =>
        ImageConversion.BlankPNG(width, width / 2);
}
