using System.Drawing;

/// <summary>
/// Colour arithmetic for the breadcrumb painting.
/// </summary>
internal static class ColorUtils
{
    /// <summary>
    /// Blends two colours, channel by channel and alpha included, in the proportion
    /// firstWeight : secondWeight.
    /// </summary>
    internal static Color DeriveColor(Color first, Color second, int firstWeight, int secondWeight)
    {
        int total = firstWeight + secondWeight;
        if (total <= 0)
        {
            return first;
        }
        return Color.FromArgb(
            (first.A * firstWeight + second.A * secondWeight) / total,
            (first.R * firstWeight + second.R * secondWeight) / total,
            (first.G * firstWeight + second.G * secondWeight) / total,
            (first.B * firstWeight + second.B * secondWeight) / total);
    }

    /// <summary>
    /// A darker shade of the colour (two thirds of each channel), used for reflections.
    /// </summary>
    internal static Color Darkness(Color color)
    {
        return Color.FromArgb(color.A, color.R * 2 / 3, color.G * 2 / 3, color.B * 2 / 3);
    }
}
