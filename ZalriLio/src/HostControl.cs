/*
 * A control that is never shown: it only owns a window handle on the thread that created it, so that
 * work posted from other threads with BeginInvoke runs on that thread.
 */
using System.Windows.Forms;

internal sealed class HostControl : Control
{
	public HostControl()
	{
		this.Visible = false;
	}

	/// <summary>
	/// Creates the window handle now, on the calling thread.
	/// </summary>
	internal void a()
	{
		if (!this.IsHandleCreated)
		{
			this.CreateHandle();
		}
	}
}
