using System;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Win32;

/// <summary>
/// Keeps each window's size and position (by the form's Name) in the user's registry, so that a
/// window opens where it was last closed.
/// </summary>
internal static class UIManager
{
    const string WindowsKey = "Software\\ZalriLio\\Exception Hunter\\Windows";

    /// <summary>
    /// Puts the form where it was saved, if that place is still on a screen.
    /// </summary>
    public static void RestoreSizeLocation(Form form)
    {
        try
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(WindowsKey + "\\" + form.Name))
            {
                if (key == null)
                    return;

                Rectangle bounds = new Rectangle(
                    Convert.ToInt32(key.GetValue("X", form.Left)),
                    Convert.ToInt32(key.GetValue("Y", form.Top)),
                    Convert.ToInt32(key.GetValue("Width", form.Width)),
                    Convert.ToInt32(key.GetValue("Height", form.Height)));
                if (bounds.Width < form.MinimumSize.Width || bounds.Height < form.MinimumSize.Height)
                    return;

                if (Screen.FromRectangle(bounds).WorkingArea.IntersectsWith(bounds))
                {
                    form.StartPosition = FormStartPosition.Manual;
                    form.Bounds = bounds;
                }
                if (Convert.ToInt32(key.GetValue("Maximized", 0)) != 0)
                    form.WindowState = FormWindowState.Maximized;
            }
        }
        catch (FormatException)
        {
        }
        catch (System.Security.SecurityException)
        {
        }
        catch (UnauthorizedAccessException)
        {
        }
        catch (System.IO.IOException)
        {
        }
    }

    /// <summary>
    /// Saves the form's size and position; with saveState, whether it is maximised too.
    /// </summary>
    public static void SaveSizeLocation(Form form, bool saveState)
    {
        try
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(WindowsKey + "\\" + form.Name))
            {
                Rectangle bounds = form.WindowState == FormWindowState.Normal ? form.Bounds : form.RestoreBounds;
                key.SetValue("X", bounds.X, RegistryValueKind.DWord);
                key.SetValue("Y", bounds.Y, RegistryValueKind.DWord);
                key.SetValue("Width", bounds.Width, RegistryValueKind.DWord);
                key.SetValue("Height", bounds.Height, RegistryValueKind.DWord);
                if (saveState)
                    key.SetValue("Maximized", form.WindowState == FormWindowState.Maximized ? 1 : 0, RegistryValueKind.DWord);
            }
        }
        catch (System.Security.SecurityException)
        {
        }
        catch (UnauthorizedAccessException)
        {
        }
        catch (System.IO.IOException)
        {
        }
    }
}
