using System;
using System.Runtime.InteropServices;

class WindowFlasher
	{

	[StructLayout(LayoutKind.Sequential)] public struct FlashWindowInfo
		{

		/// <summary>

		/// The size of the structure in bytes.

		/// </summary>

		public uint          Size;

		
		/// <summary>

		/// A Handle to the Window to be Flashed. The window can be either opened or minimized.

		/// </summary>

		public IntPtr        Hwnd;

		/// <summary>

		/// The Flash Status.
		/// </summary>

		public uint          Flags;

		/// <summary>

		/// The number of times to Flash the window.

		/// </summary>

		public uint          Count;

		/// <summary>

		/// The rate at which the Window is to be flashed, in milliseconds. If Zero, the function uses the default cursor blink rate.

		/// </summary>

		public uint          Timeout;

		}



	[DllImport("user32.dll")]

	public static extern Int32 FlashWindowEx(ref FlashWindowInfo pwfi);



	public static void FlashWindow(IntPtr hWnd, int uCount)

		{

		FlashWindowInfo fw = new FlashWindowInfo();

		fw.Size = Convert.ToUInt32(Marshal.SizeOf(fw));

		fw.Hwnd = hWnd;

		// Flash both the window caption and the taskbar button.
		fw.Flags = 3;

		fw.Count = (uint)(uCount > 0?uCount:3);

		fw.Timeout = 0;

		FlashWindowEx(ref fw);

		}



	public static void FlashWindow(int hWnd, int uCount)

		{

		FlashWindow(new IntPtr(hWnd), uCount);

		}



	public static void FlashWindow(int hWnd)

		{

		FlashWindow(hWnd, 3);

		}

	}
