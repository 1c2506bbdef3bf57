/*
 * Paints a one-pixel dark frame, an optional light highlight one pixel inside it, and an optional
 * vertical gradient fill, all in GradientPalette colours. The five-argument overload always asks
 * for the highlight. The left flag draws both vertical edges, and the right flag draws the fill.
 */
using System.Drawing;
using System.Drawing.Drawing2D;

/// <summary>
/// Utility class that does the heavy lifting for instances of <see cref="System.Windows.Forms.Control"/>'s
/// that want a 3D border, gradiated background and the such like.
/// </summary>
internal static class BorderPainter
{
    internal static void DrawBorder( Graphics g, int width, int height, bool left, bool right )
	{
        DrawBorder(g, width, height, left, right, true);
	}

    internal static void DrawBorder(Graphics g, int width, int height, bool left, bool right, bool shinyTop)
    {
		// These are the last pixel coordinates: a width of 100 draws x from 0 to 99.
		int w = width - 1;
		int h = height - 1;
        using (Pen pen = new Pen(GradientPalette.DarkLineColor, 1.0F))
        {
        	// The dark top line sits at y=1, which leaves row 0 free for the highlight.
        	g.DrawLine(pen, 0, 1, w, 1);
        	g.DrawLine(pen, 0, h, w, h);
        	if (left)
        	{
        		// When left is set, both side edges are drawn, at x=0 and at x=w.
        		g.DrawLine(pen,0,1,0,h);
        		g.DrawLine(pen,w,1,w,h);
        	}
        }
		if( shinyTop )
		{
            using (Pen pen = new Pen(GradientPalette.LightLineColor, 1.0F))
            {
                g.DrawLine(pen, 0, 0, w, 0);
                // The highlight is drawn one pixel inside the dark frame. For 100×20, its lines
                // fall at y=2 and y=18 and its sides at x=1 and x=98.
                w = width - 2;
                h = height - 2;
                g.DrawLine(pen, 1, 2, w, 2);
                g.DrawLine(pen, 1, h, w, h);
                if (left)
                {
                    g.DrawLine(pen, 1, 2, 1, h);
                    g.DrawLine(pen, w, 2, w, h);
                }
            }
        }

        if (right)
        {
            if (shinyTop)
		    {
                // The fill starts below the highlight. For 100×20 with left set, the rectangle is
                // (2,3,96,15), which stays inside the highlight lines.
                Rectangle rect = new Rectangle
                    (
                        left ? 2 : 0,
                        3,
                        width - (left ? 4 : 0),
                        height - 5
                    );

                using (Brush brush = new LinearGradientBrush(rect, GradientPalette.LightBackgroundTopColor, GradientPalette.LightBackgroundBottomColor, LinearGradientMode.Vertical))
                {
                    g.FillRectangle(brush, rect);
                }
            }
		    else
		    {
                // Without a highlight, the fill starts just under the dark line. For 100×20 with
                // left set, the rectangle is (1,2,98,17), covering x 1–98 and y 2–18.
                Rectangle rect = new Rectangle
                    (
                        left ? 1 : 0,
                        2,
                        width - (left ? 2 : 0),
                        height - 3
                    );

                using (Brush brush = new LinearGradientBrush(rect, GradientPalette.LightBackgroundTopColor, GradientPalette.LightBackgroundBottomColor, LinearGradientMode.Vertical))
                {
                    g.FillRectangle(brush, rect);
                }
		    }
        }
	}
}
