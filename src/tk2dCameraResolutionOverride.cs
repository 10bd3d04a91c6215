/*
 * A resolution and scale pair. Match succeeds only when both pixel width and pixel height are
 * exactly equal.
 */
using System;
using UnityEngine;

[Serializable]
public class tk2dCameraResolutionOverride
{
    public int width;
    public int height;
    public float scale;

    public bool Match(int pixelWidth, int pixelHeight)
    {
        return ((pixelWidth == this.width) && (pixelHeight == this.height));
    }
}
