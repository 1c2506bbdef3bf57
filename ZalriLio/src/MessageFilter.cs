/*
 * Intercepts WM_MOUSEWHEEL (0x20a) before it is dispatched. It reads the screen point from lParam,
 * finds the window under that point with WindowFromPoint, and resends the message there with
 * SendMessage.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

internal sealed class MessageFilter : IMessageFilter
{
	[DllImport("user32.dll", EntryPoint="WindowFromPoint")]
	static extern IntPtr WindowFromPoint([In] NativePoint point);

	[DllImport("user32.dll", EntryPoint="SendMessage")]
	public static extern int SendMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);

	static uint GetMouseX(IntPtr lParam)
	{
		return unchecked((uint) ((int) lParam.ToInt64() & 0xffff));
	}

	static uint GetMouseY(IntPtr lParam)
	{
		return unchecked((uint) ((int) lParam.ToInt64() & -65536)) >> 0x10;
	}

	// user32 exists on Windows only; elsewhere (Mono on Linux) the wheel message is left to the
	// focused control as usual instead of failing in WindowFromPoint.
	static readonly bool s_HasUser32 = Environment.OSVersion.Platform == PlatformID.Win32NT;

	public bool PreFilterMessage(ref Message m)
	{
		if (m.Msg != 0x20a || !s_HasUser32)
		{
			return false;
		}
		int num = (int) GetMouseX(m.LParam);
		int num2 = (int) GetMouseY(m.LParam);
		// The low and high words are signed 16-bit screen coordinates, so values above 32767 are
		// sign-extended; for example, 65531 becomes -5.
		if (num > 32767)
		{
			num |= -65536;
		}
		if (num2 > 32767)
		{
			num2 |= -65536;
		}
		IntPtr hWnd = WindowFromPoint(new NativePoint { X = num, Y = num2 });
		if (hWnd != IntPtr.Zero)
		{
			SendMessage(hWnd, (uint) m.Msg, m.WParam, m.LParam);
		}
		// Returning true swallows the original message, even when no window was found.
		return true;
	}

	private struct NativePoint
	{
		public int X;

		public int Y;
	}
}
