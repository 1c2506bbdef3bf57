/*
 * A panel that insets its content by a margin. It holds one inner panel, and its Controls property
 * hands out that inner panel's collection, so children added through a PaddedPanel reference land
 * inside the inset. Whenever the outer panel is resized or its Padding is assigned, the inner
 * panel is sized to the outer size minus the horizontal and vertical padding and placed at the
 * left and top offsets. Padding is a small mutable class of four edges with a sum for each axis.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace PInvokeDotNetAddIn
{
    public class PaddedPanel : Panel
    {
        private Panel panel;
        private Padding padding = new Padding(0);
        private System.ComponentModel.Container components = null;

        public PaddedPanel()
        {
            InitializeComponent();
            panel = new Panel();
            // base.Controls is needed here because this class's own Controls returns the inner
            // panel's collection, and adding through it would put the panel inside itself.
            base.Controls.Add(panel);
            this.Resize += new EventHandler(PaddedPanel_Resize);
            // Assigned only after the inner panel exists, because the setter runs the resize
            // handler, which sizes that panel.
            Padding = new Padding(0);
        }

        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if(components != null)
                {
                    components.Dispose();
                }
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
            this.components = new System.ComponentModel.Container();
        }
        #endregion

        /// <summary>
        /// This hides the base control's own Padding, so only code holding a PaddedPanel reference
        /// reaches it. The setter keeps the object reference, so changing that object's edges
        /// afterwards has no effect until the next resize or assignment.
        /// </summary>
        public Padding Padding
        {
            get
            {
                return padding;
            }
            set
            {
                padding = value;
                PaddedPanel_Resize(this, new EventArgs());
            }
        }

        /// <summary>
        /// This hides Control.Controls without overriding it, so code that treats the object as a
        /// Panel or Control still gets the outer collection, which holds the inner panel.
        /// </summary>
        public Panel.ControlCollection Controls
        {
            get
            {
                return panel.Controls;
            }
        }

        /// <summary>
        /// Mono's auto-scaling scales the inner panel again after the outer one has sized it, so it
        /// overflowed the panel; sizing it on every layout puts it back inside.
        /// </summary>
        protected override void OnLayout(LayoutEventArgs levent)
        {
            PaddedPanel_Resize(this, EventArgs.Empty);
            base.OnLayout(levent);
        }

        /// <summary>
        /// Example: an outer size of 200 by 100 with Padding(5) gives an inner panel of 190 by 90
        /// at (5, 5).
        /// </summary>
        private void PaddedPanel_Resize(object sender, EventArgs e)
        {
            panel.Size = new Size(Size.Width - Padding.Horizontal,
                Size.Height - Padding.Vertical);
            panel.Location = new Point(Padding.Left,
                Padding.Top);
        }
    }

    /// <summary>
    /// A reference type, so two owners given the same instance share every later change to its
    /// edges.
    /// </summary>
    public class Padding
    {
        private int left;
        private int right;
        private int top;
        private int bottom;

        public Padding()
        {
            All = 0;
        }

        public Padding(int all)
        {
            All = all;
        }

        public Padding(int left, int top, int right, int bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        /// <summary>
        /// Write-only; it sets all four edges to one value.
        /// </summary>
        public int All
        {
            set {
                left = right = top = bottom = value;
            }
        }

        public int Left
        {
            get
            {
                return left;
            }
            set
            {
                left = value;
            }
        }

        public int Right
        {
            get
            {
                return right;
            }
            set
            {
                right = value;
            }
        }

        public int Top
        {
            get
            {
                return top;
            }
            set
            {
                top = value;
            }
        }

        public int Bottom
        {
            get
            {
                return bottom;
            }
            set
            {
                bottom = value;
            }
        }

        /// <summary>
        /// Example: Padding(0, 0, 0, 5) gives a Horizontal of 0 and a Vertical of 5.
        /// </summary>
        public int Horizontal
        {
            get
            {
                return Left + Right;
            }
        }

        public int Vertical
        {
            get
            {
                return Top + Bottom;
            }
        }
    }
}
