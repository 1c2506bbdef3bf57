/*
 * A panel that owns one inner panel and returns that panel's children from Controls, so controls
 * added through a PaddedPanel reference land inside it. On each resize and each Padding
 * assignment, the inner panel is sized to the outer size less the padding and offset by the left
 * and top padding.
 */
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;

namespace PInvokeDotNetAddIn {
	public class PaddedPanel : Panel {
		Panel topLevelChild;

		Padding padding = new Padding(0);
		private System.ComponentModel.Container components;

		public PaddedPanel() {
			InitializeComponent();

			topLevelChild = new Panel();
			base.Controls.Add(topLevelChild);

			base.Resize += new System.EventHandler(sizeChanged);
            Padding = new Padding(0);
		}

		protected override void Dispose( bool disposing ) {
			if( disposing ) {
				if (components != null) {
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
		}

		public Padding Padding {
			get { return padding; }
			set {
				padding = value;
				sizeChanged(this, new System.EventArgs());
			}
		}

		public new ControlCollection Controls {
			get { return topLevelChild.Controls;}
		}

		private void sizeChanged(object sender, System.EventArgs e) {
			// Example: a 412×344 panel with padding 5 on every side gets a 402×334 inner panel at
			// (5, 5).
			topLevelChild.Size = new Size(Size.Width-Padding.Horizontal, Size.Height-Padding.Vertical);
			topLevelChild.Location = new Point(Padding.Left, Padding.Top);
		}
	}
}
