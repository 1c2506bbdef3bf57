/*
 * Hosts an ordered stack of Breadcrumb child controls and paints the strip behind them. AddPage
 * and RemovePage push and pop at the end of the list. They link each new crumb to the previous one
 * as parent and child, and toggle fading so the newest crumb has fading off and the one before it
 * on. The scroll and location members read or move only the first or last crumb, by its X
 * position. OnPaint draws a dark background with a top glow. When the first crumb sits right of
 * x=0, it also fills the gap to its left with a gradient whose colors follow that crumb's
 * dragging, active and fade state.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using C5;

namespace ZalriLio.ExceptionHunter.UI
{
	internal class BreadcrumbCanvas : UserControl
	{
		#region private fields
		/// <summary>
		/// Crumbs in display order: index 0 is the first page and the last index is the most
		/// recently added one.
		/// </summary>
		private ArrayList<Breadcrumb> _breadcrumbs;
		private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Backs ShowNavigation; when true, OnPaint starts the background one pixel in from the
        /// left and passes the flag to BorderPainter.
        /// </summary>
        private bool _drawArrow = true;
		/// <summary>
		/// Height in pixels of the gradient band painted at the top of the background; zero or less
		/// skips that band.
		/// </summary>
		private int _glowDepth = 10;
		#endregion

		#region constructors
		public BreadcrumbCanvas()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			_breadcrumbs = new ArrayList<Breadcrumb>();
			// With these styles all drawing goes through OnPaint into an off-screen buffer, and
			// the control may take a transparent BackColor.
			SetStyle(ControlStyles.AllPaintingInWmPaint |
				ControlStyles.OptimizedDoubleBuffer |
				ControlStyles.SupportsTransparentBackColor |
				ControlStyles.UserPaint, true);
		}
		#endregion

		#region properties 
		/// <summary>
		/// True as soon as any crumb reports dragging; an empty stack gives false.
		/// </summary>
		public bool HasActivePage
		{
			get 
			{
				foreach (Breadcrumb b in _breadcrumbs) 
				{
					if (b.GetIsDragging()) 
					{
						return true;
					}
				}
				return false;
			}
		}
        public bool ShowNavigation
        {
            get
            {
                return _drawArrow;
            }
        }

        /// <summary>
        /// Only stores the flag and does not call Invalidate, so the change shows on the next
        /// repaint.
        /// </summary>
        public void SetShowNavigation(bool value)
        {
            _drawArrow = value;
        }

		#endregion

		#region public methods
		/// <summary>
		/// A null crumb is ignored. Example: with crumbs A and B held, adding C sets B's child to C
		/// and C's parent to B, and enables fading on B while leaving it disabled on C.
		/// </summary>
		public void AddPage( Breadcrumb breadcrumb )
		{
			if (breadcrumb == null) 
			{
				return;
			}

			Breadcrumb old = null;
			if (_breadcrumbs.Count > 0) 
			{
				old = _breadcrumbs[_breadcrumbs.Count-1];
			}
			_breadcrumbs.Add(breadcrumb);
			breadcrumb.SetFadeTimer(true);
			breadcrumb.SetIsFadeEnabled(false);
			Controls.Add(breadcrumb);
			if (old != null) 
			{
				old.SetChildCrumb(breadcrumb);
				old.SetIsFadeEnabled(true);
				breadcrumb.SetParentCrumb(old);
			}
		}
		/// <returns>The breadcrumb removed from the collection</returns>
		public Breadcrumb RemovePage()
		{
			if (_breadcrumbs.Count == 0) 
			{
				return null;
			}
			// C5's RemoveAt returns the removed element, so this pops the last crumb in one step.
			Breadcrumb toBeRemovedBC = _breadcrumbs.RemoveAt(_breadcrumbs.Count-1);
			Breadcrumb priorBC = (_breadcrumbs.Count == 0) ? null : _breadcrumbs[_breadcrumbs.Count-1];
			// Links are only cleared when another crumb remains; a lone crumb has no parent or
			// child to unlink.
			if (priorBC != null) 
			{
				priorBC.SetChildCrumb(null);
				toBeRemovedBC.SetParentCrumb(null);
				// The new last crumb loses fading, and it and its own parent are repainted so both
				// ends of the trail redraw in their new state.
				priorBC.SetIsFadeEnabled(false);
				priorBC.Invalidate();
				Breadcrumb upstream = priorBC.GetParentCrumb();
				if (upstream != null) 
				{
					upstream.Invalidate();
				}
			}

			// The popped crumb's timer is stopped and it is detached from Controls before the
			// caller gets it back.
			toBeRemovedBC.SetFadeTimer(false);
			Controls.Remove(toBeRemovedBC);
			return toBeRemovedBC;
		}

		public int PageCount
		{
			get { return _breadcrumbs.Count;}
		}
		
		public Breadcrumb FirstPage
		{
			get { return (_breadcrumbs.Count == 0) ? null : _breadcrumbs[0]; }
		}
		public Breadcrumb LastPage
		{
			get 
			{ 
				int nEntries = _breadcrumbs.Count;
				return (nEntries == 0) ? null : _breadcrumbs[nEntries-1]; 
			}
		}

		public int TotalWidth
		{
			get
			{
				int totalW = 0;
				foreach (Breadcrumb b in _breadcrumbs)
				{
					totalW += b.Width;
				}
				return totalW;
			}
		}
		/// <summary>
		/// True when the first crumb has been moved past the left edge, which means part of the
		/// trail lies off-screen to the left.
		/// </summary>
		public bool CanScrollLeft
		{
			get
			{
				return (_breadcrumbs.Count > 0 && _breadcrumbs[0].Location.X < 0);
			}
		}

		/// <summary>
		/// True when the last crumb starts right of x=0; false on an empty stack.
		/// </summary>
		public bool CanScrollRight
		{
			get
			{
				return (_breadcrumbs.Count > 0 && _breadcrumbs[_breadcrumbs.Count-1].Location.X > 0);
			}
		}
		public Point FirstPageLocation
		{
			get
			{
				return (_breadcrumbs.Count > 0) ? _breadcrumbs[0].Location : new Point(0,0);
			}
		}

		/// <summary>
		/// Moves only the first crumb, and does nothing when the stack is empty.
		/// </summary>
		public void SetFirstPageLocation(Point value)
		{
			if (_breadcrumbs.Count > 0) 
			{
				_breadcrumbs[0].Location = value;
			}
		}
		#endregion

		#region UserControl overrides
		/// <summary>
		/// The background and strip are sized from Width and Height, so the whole control is
		/// repainted on every resize.
		/// </summary>
		protected override void OnSizeChanged(EventArgs e)
		{
			base.OnSizeChanged (e);
			// paint the background
			Invalidate();
		}
		#endregion

		/// <summary>
		/// Active state is cleared on every crumb only when the cursor has left the canvas; while
		/// it is inside, nothing changes.
		/// </summary>
		internal void ClearPageHover()
		{
			if (!ClientRectangle.Contains(PointToClient(Control.MousePosition))) 
			{
				foreach (var breadcrumb in _breadcrumbs)
				{
					breadcrumb.SetIsActive(false);
				}
			}
		}

		/// <summary>
		/// Fills two bands Width pixels wide. The top band runs from about y=2 to Height/2+1 with
		/// startColor fading to endColor. The bottom band runs from there to Height-2, starting
		/// darker than endColor and blending toward startColor. Example: Height 20 gives a top band
		/// from 2 to 11 and a bottom band from 11 to 18.
		/// </summary>
		private static void PaintHorizontalGradient(Graphics g, Color startColor, Color endColor,  int Width, int Height)
		{
			using (Brush topBrush = new LinearGradientBrush(new Rectangle(0, 2, Width, Height/2),  startColor, endColor,  LinearGradientMode.Vertical))
			{
				Point[] topPolygon = new Point[] { new Point(0, 3), new Point(Width, 2), new Point(Width, (Height / 2) + 1), new Point(0, (Height / 2) + 1) };
				using (var topPath = new GraphicsPath())
				{
					topPath.AddPolygon(topPolygon);
					g.FillPath(topBrush, topPath);
				}
			}
			Color bottomStart = ColorUtils.DeriveColor(endColor, ColorUtils.Darkness(endColor), 8, 1);
			using (Brush bottomBrush = new LinearGradientBrush(new Rectangle(0, Height / 2, Width, Height / 2),  bottomStart, ColorUtils.DeriveColor(bottomStart, startColor, 5, 3), LinearGradientMode.Vertical))
			{
				Point[] bottomPolygon = new Point[] { new Point(0, (Height / 2) + 1), new Point(Width, (Height / 2) + 1), new Point(Width, Height - 2), new Point(0, Height-2) };
				using (var bottomPath = new GraphicsPath())
				{
					bottomPath.AddPolygon(bottomPolygon);
					g.FillPath(bottomBrush, bottomPath);
				}
			}
		}

		/// <summary>
		/// Only the first and last entries of colors are used: the last is drawn on rows 1 and
		/// height-1, the first on rows 2 and height-2. The array must not be empty.
		/// </summary>
		private void PaintLinearNGradient(System.Drawing.Graphics g, Color[] colors, int width, int height)
		{
			int ciMax = colors.Length;
			using (Pen pTop = new Pen(colors[ciMax-1]))
			{
				g.DrawLine(pTop, 0, 1, width, 1);
				g.DrawLine(pTop, 0, height-1,  width, height-1);
			}
			using (Pen pBottom = new Pen(colors[0]))
			{
				g.DrawLine(pBottom, 0, 2, width, 2);
				g.DrawLine(pBottom, 0, height-2,  width, height-2);
			}
		}


	    /// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing && components != null ) 
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.SuspendLayout();
			// 
			// BreadcrumbCanvas
			// 
			this.AutoScaleMode = AutoScaleMode.Inherit;
			this.Name = "BreadcrumbCanvas";
			this.Size = new System.Drawing.Size(602, 97);
			this.ResumeLayout(false);
		}
		#endregion

		protected override void OnPaint(PaintEventArgs e)
		{
			// call the base control's OnPaint method
			base.OnPaint (e);


			int width = Width;
			int height = Height;
			bool drawArrow = ShowNavigation;
			// paint the border
			BorderPainter.DrawBorder(e.Graphics, Width, Height, ShowNavigation, false, false);

			// paint the non-background
			Graphics g = e.Graphics;
			// Example: a 602x97 control with the arrow shown gives a fill rectangle of (1, 2, 601,
			// 94); without the arrow it is (0, 2, 602, 94).
			Rectangle rect = new Rectangle( ((drawArrow) ? 1 : 0), 2, width - ((drawArrow) ? 1 : 0), height - 3);
			using (Brush backgroundBrush = new SolidBrush(ColorUtils.DeriveColor(SystemColors.ControlDarkDark, Color.Black, 2, 1)))
			{
				g.FillRectangle(backgroundBrush, rect);
			}
			if (_glowDepth > 0)
			{
				Rectangle spot = new Rectangle(rect.X, rect.Y, rect.Width, _glowDepth);
				// An angle of 90 makes the glow run vertically, from the lighter blend at the top
				// into the background blend below.
				using (Brush gradientBrush = new LinearGradientBrush(spot, ColorUtils.DeriveColor(SystemColors.ControlDarkDark, Color.Black, 1, 2), ColorUtils.DeriveColor(SystemColors.ControlDarkDark, Color.Black, 2, 1), 90))
				{
					g.FillRectangle(gradientBrush, spot);
				}

			}
			if (PageCount > 0) 
			{
				Color startColor;
				Color endColor;
				Color[] borderColor;

				// The colored strip covers x from 0 up to the first crumb's left edge, so it is
				// painted only when that edge is right of zero.
				int pSX = _breadcrumbs[0].Location.X;
				if (pSX > 0) 
				{
					if (_breadcrumbs.Count == 1) 
					{
						startColor = GradientPalette.DarkBlueColor;
						endColor = GradientPalette.LightBlueColor;
						borderColor = GradientPalette.BlueColorArray;
					}
					else if (_breadcrumbs[0].GetIsDragging())
					{
						endColor = GradientPalette.GetBlueActiveColor(255);
						startColor = GradientPalette.GetBlueColor(255);
						borderColor = GradientPalette.ActiveBlueColorArray;
					}
					else if (_breadcrumbs[0].GetIsActive() && _breadcrumbs[0].GetFadeLevel() > 0)
					{
						// In the active-and-fading case a plain blue-to-teal gradient is painted
						// first. The gradient built from the fade-level colors is then painted
						// over it below.
						BreadcrumbCanvas.PaintHorizontalGradient(e.Graphics, GradientPalette.BlueColor, GradientPalette.TealColor, pSX, Height);
						startColor = GradientPalette.GetBlueActiveColor(_breadcrumbs[0].GetFadeLevel());
						endColor = GradientPalette.GetBlueColor(_breadcrumbs[0].GetFadeLevel());
						borderColor = GradientPalette.ActiveBlueColorArray;
					}
					else
					{
						startColor = GradientPalette.BlueColor;
						endColor = GradientPalette.TealColor;
						borderColor = GradientPalette.TealColorArray;
					}
					// paint it
					BreadcrumbCanvas.PaintHorizontalGradient(e.Graphics, startColor, endColor, pSX, Height);
					// paint the border
					PaintLinearNGradient(e.Graphics, borderColor, pSX, Height);

				}
			}
		}
	}
}
