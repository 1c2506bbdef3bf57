/*
 * Holds the fixed colours for the bar's lines, background and start, middle and end segments, and
 * derives faded variants by replacing only the alpha of a base colour.
 */
using System.Drawing;

/// <summary>
/// The colours the breadcrumb bar and its borders are painted with. Methods taking an alpha value
/// return the colour faded to that opacity (0 transparent, 255 opaque).
/// </summary>
internal static class GradientPalette
{
    internal static readonly Color DarkLineColor = Color.FromArgb(110, 110, 110);
    internal static readonly Color LightLineColor = Color.FromArgb(255, 255, 255);
    internal static readonly Color LightBackgroundTopColor = Color.FromArgb(252, 252, 252);
    internal static readonly Color LightBackgroundBottomColor = Color.FromArgb(224, 224, 224);

    internal static readonly Color DarkBlueColor = Color.FromArgb(30, 68, 130);
    internal static readonly Color LightBlueColor = Color.FromArgb(120, 170, 230);
    internal static readonly Color BlueColor = Color.FromArgb(58, 110, 180);
    internal static readonly Color TealColor = Color.FromArgb(70, 160, 170);

    /// <summary>
    /// Each array holds two colours.
    /// </summary>
    internal static readonly Color[] BlueColorArray = new Color[] { Color.FromArgb(150, 190, 240), Color.FromArgb(20, 50, 110) };
    internal static readonly Color[] ActiveBlueColorArray = new Color[] { Color.FromArgb(190, 220, 255), Color.FromArgb(40, 80, 150) };
    internal static readonly Color[] TealColorArray = new Color[] { Color.FromArgb(160, 220, 225), Color.FromArgb(30, 90, 100) };

    private static readonly Color s_ActiveTopColor = Color.FromArgb(110, 170, 240);
    private static readonly Color s_ActiveBottomColor = Color.FromArgb(40, 100, 190);

    internal static Color GetBlueColor(int alpha)
    {
        // Color.FromArgb(alpha, baseColor) keeps the base colour's red, green and blue and throws
        // for alpha outside 0 to 255, so the value is clamped first.
        return Color.FromArgb(Clamp(alpha), BlueColor);
    }

    internal static Color GetBlueActiveColor(int alpha)
    {
        // Uses the same base colour as GetTopColor.
        return Color.FromArgb(Clamp(alpha), s_ActiveTopColor);
    }

    internal static Color GetStartTopColor()
    {
        return LightBlueColor;
    }

    internal static Color GetStartBottomColor()
    {
        return DarkBlueColor;
    }

    internal static Color[] GetStartHighlights()
    {
        // Returns the shared static array itself, so writing into it would change the colours for
        // every caller.
        return BlueColorArray;
    }

    internal static Color GetTopColor(int alpha)
    {
        return Color.FromArgb(Clamp(alpha), s_ActiveTopColor);
    }

    internal static Color GetBottomColor(int alpha)
    {
        return Color.FromArgb(Clamp(alpha), s_ActiveBottomColor);
    }

    internal static Color[] GetHighlights()
    {
        return ActiveBlueColorArray;
    }

    internal static Color GetEndTopColor()
    {
        return Color.FromArgb(150, 215, 220);
    }

    internal static Color GetEndBottomColor()
    {
        return TealColor;
    }

    internal static Color[] GetEndHighlights()
    {
        return TealColorArray;
    }

    private static int Clamp(int alpha)
    {
        // Limits alpha to 0..255, for example Clamp(300) gives 255, Clamp(-5) gives 0 and
        // Clamp(128) stays 128.
        return alpha < 0 ? 0 : (alpha > 255 ? 255 : alpha);
    }
}
