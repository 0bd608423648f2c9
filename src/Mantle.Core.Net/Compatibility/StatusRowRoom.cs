/*
 * Works out how many status icons fit beside another box, holds that layout briefly after a window
 * closes, and derives a version floor.
 */
using System;

namespace Mantle.Compatibility;

public static class StatusRowRoom
{
    public const float Margin = 8f;

    /// <summary>
    /// Returns the native count unless the box reaches the row band and starts left of the first
    /// cell's right edge. Otherwise it fits cells into the gap before the box's right edge plus the
    /// 8 margin, within 1 to native: firstCenter 100, cell 40, right 20 gives gap 52, so 2.
    /// </summary>
    public static int PerRow(int nativePerRow, float firstCenter, float cell, float rowTop,
        float rowBottom, float left, float right, float top, float bottom)
    {
        var native = Math.Max(1, nativePerRow);
        if (cell <= 0f || bottom <= rowTop || top >= rowBottom || left >= firstCenter + cell * 0.5f)
        {
            return native;
        }
        var gap = firstCenter - cell * 0.5f - (right + Margin);
        if (gap < 0f)
        {
            return 1;
        }
        return Math.Max(1, Math.Min(native, 1 + (int)Math.Floor(gap / cell)));
    }

    public static bool Overlaps(float left, float right, float bottom, float top,
        float otherLeft, float otherRight, float otherBottom, float otherTop)
    {
        return left <= otherRight && otherLeft <= right && bottom <= otherTop && otherBottom <= top;
    }
}

public sealed class StatusRowHold
{
    public const int ReleaseFrames = 2;
    private bool holding;
    private int lastOpenFrame;

    /// <summary>
    /// Stays true for two frames after the last open frame: open at 10 makes 11 and 12 true and 13
    /// false. A frame number below the last open one ends the hold.
    /// </summary>
    public bool Holding(bool windowOpen, int frame)
    {
        if (windowOpen)
        {
            holding = true;
            lastOpenFrame = frame;
            return true;
        }
        if (holding && frame - lastOpenFrame <= ReleaseFrames && frame >= lastOpenFrame)
        {
            return true;
        }
        holding = false;
        return false;
    }

    public void Reset()
    {
        holding = false;
    }
}

public static class VersionFloor
{
    /// <summary>
    /// "1.4.7" gives "1.4.0"; throws if Version cannot parse the string.
    /// </summary>
    public static string OldestAccepted(string version)
    {
        var v = new Version(version);
        return v.Major + "." + v.Minor + ".0";
    }
}
