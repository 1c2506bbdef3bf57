/*
 * Represents one installed or running copy of the development environment and opens a source file
 * at a chosen line in it. When no DteApplication is attached, Launch starts devenv.exe from the
 * install directory. Otherwise it drives the attached copy through OpenFile and the Edit.GoTo
 * command, and retries once on COM or structured exceptions. Entries sort by major version, then
 * minor version, then unattached before attached, then by window caption.
 */
using System;
using System.Text;
using System.IO;
using System.Windows.Forms;
using System.Diagnostics;
using System.Globalization;
using ZalriLio.ExceptionHunter.UI.VSLaunch;

namespace ZalriLio.ExceptionHunter.UI
{
  internal class VisualStudioInstall : VisualStudioEntry, IComparable<VisualStudioEntry>, IComparable
  {
    private readonly int majorVersion;
    private readonly int minorVersion;
    private readonly string displayName;
    private readonly string installDir;
    private readonly string runningObjectName;
    /// <summary>
    /// Null means no running copy is attached. In that case Launch starts a new process, and the
    /// entry sorts before attached entries of the same version.
    /// </summary>
    private readonly DteApplication vsInstance;

    internal VisualStudioInstall(int majorVersion, int minorVersion, string displayName, string installDir, string runningObjectName,
      DteApplication vsInstance)
    {
      this.majorVersion = majorVersion;
      this.minorVersion = minorVersion;
      this.displayName = displayName;
      this.installDir = installDir;
      this.runningObjectName = runningObjectName;
      this.vsInstance = vsInstance;
    }

    public int MajorVersionNumber
    {
      get { return majorVersion; }
    }
    public int MinorVersionNumber
    {
      get { return minorVersion; }
    }
    public string DisplayName
    {
      get { return displayName; }
    }
    public string InstallDirectory
    {
      get { return installDir; }
    }
    public string RunningObjectName
    {
      get { return runningObjectName; }
    }

    public DteApplication VSInstance
    {
      get
      {
        return vsInstance;
      }
    }

    /// <summary>
    /// Reading the main window can throw when the running copy is busy or has exited. Those errors,
    /// and a null window, fall back to the running object name, which may itself be null.
    /// </summary>
    public string WindowCaption
    {
      get
      {
        if (vsInstance == null)
          return runningObjectName;
        
        Window window = null;
        try
        {
          window = vsInstance.MainWindow;
        }
        catch (System.Runtime.InteropServices.COMException) { }
        catch (System.Runtime.InteropServices.SEHException) { }
        
        if (window != null)
        {
          try
          {
            return window.Caption;
          }
          catch (System.Runtime.InteropServices.COMException) { }
          catch (System.Runtime.InteropServices.SEHException) { }
        }
          
        return runningObjectName;
      }
    }
    
    /// <summary>
    /// Always throws a LaunchException that wraps the given exception. The bool return type only
    /// lets the catch blocks write return with it.
    /// </summary>
    private static bool HandleSecurityException(Exception exception)
    {
      throw new LaunchException(String.Format("Unable to launch Visual Studio because a security exception occurred: {0}",
        exception.Message), exception);
    }
    
    /// <summary>
    /// With retry false, a COM or structured exception from the attached copy triggers one
    /// recursive call with retry true. In that call such errors return false instead of throwing,
    /// and the first call then throws a LaunchException. Because the retry starts again from
    /// OpenFile, opening the file and Edit.GoTo may run twice. Returns false when OpenFile gives no
    /// window.
    /// </summary>
    private bool LaunchInternal(string sourceFile, int lineNumber, bool retry)
    {
      if (vsInstance == null)
      {
        StringBuilder arguments = new StringBuilder();
        arguments.Append("\"");
        arguments.Append(sourceFile);
        arguments.Append('"');
        if (lineNumber >= 0)
        {
          arguments.Append(" /command \"Edit.Goto ");
          arguments.Append(lineNumber);
          arguments.Append('"');
        }
        
        try
        {
          Process.Start(Path.Combine(installDir, "devenv.exe"), arguments.ToString());
          return true;
        }
        catch(System.IO.IOException io)
        {
          throw new LaunchException(String.Format(
            "Unable to launch Visual Studio because an I/O error occurred whilst launching the process: {0}", io.Message),
            io
          );
        }
        catch(System.ComponentModel.Win32Exception w32)
        {
          throw new LaunchException(String.Format(
            "Unable to launch Visual Studio because an operating system error occurred: {0}", w32.Message),
            w32
          );
        }
        catch(System.Security.SecurityException se)
        {
          return HandleSecurityException(se);
        }
        catch(System.Security.Cryptography.CryptographicException cryp)
        {
          return HandleSecurityException(cryp);
        }
        catch(UnauthorizedAccessException uau)
        {
          throw new LaunchException(String.Format(
            "Unable to launch Visual Studio because access was denied: {0}", uau.Message),
            uau
          );
        }
      } else {
        
        try
        {
          Window window = vsInstance.OpenFile("{7651A701-06E5-11D1-8EBD-00A0C90F26EA}", sourceFile);
          if (window != null)
          {
            window.Visible = true;
            window.Activate();
            // Unlike the new-process path, the line number is sent here even when it is negative.
            vsInstance.ExecuteCommand("Edit.GoTo", lineNumber.ToString(CultureInfo.InvariantCulture));
            try
            {
              Window mainWindow = vsInstance.MainWindow;
              if (mainWindow != null) 
                WindowFlasher.FlashWindow(mainWindow.HWnd);
            }
            catch (System.Runtime.InteropServices.COMException)
            {
              // On the first attempt the failure is rethrown so the outer catch retries the whole
              // sequence. On the retry a failed flash is ignored, since the file is already open.
              if (!retry)
                throw;
            }
            return true;
          }
          else
            return false;
        
        }
        catch(System.Runtime.InteropServices.COMException c)
        {
          if (retry)
            return false;
          else if (LaunchInternal(sourceFile, lineNumber, true))
            return true;
          else
            throw new LaunchException(String.Format(
              "Unable to launch Visual Studio due to a COM error (error code: {0:x}):\r\n\r\n{1}", c.ErrorCode, c.Message), c
            );
        }
        catch(System.Runtime.InteropServices.SEHException whee)
        {
          if (retry)
            return false;
          else if (LaunchInternal(sourceFile, lineNumber, true))
            return true;
          else
            throw new LaunchException(String.Format(
              "Unable to launch Visual Studio due to a generic structured exception:\r\n\r\n{0}", whee.Message), whee
            );
        }
      }
    }

    public void Launch(string sourceFile, int lineNumber)
    {
      // The success flag is discarded, so when OpenFile yields no window the call returns without
      // any error.
      LaunchInternal(sourceFile, lineNumber, false);
    }
    
    /// <summary>
    /// Only reached when both versions are equal. A null other, which also results when the entry
    /// is not a VisualStudioInstall, sorts this one after it. Unattached entries compare equal to
    /// each other and sort first. Attached ones compare by caption: null captions come first, then
    /// captions are compared culture-aware and case-sensitive in the current UI culture.
    /// </summary>
    private int CompareToInternal(VisualStudioInstall other)
    {
      if (other == null)
        return 1;
      
      if (vsInstance == null && other.VSInstance == null)
        return 0;
      else if (vsInstance == null)
        return -1;
      else if (other.vsInstance == null)
        return 1;
      
      string thisWindowCaption = WindowCaption;
      string otherWindowCaption = other.WindowCaption;
      
      if (thisWindowCaption == null && otherWindowCaption == null)
        return 0;
      else if (thisWindowCaption == null)
        return -1;
      else if (otherWindowCaption == null)
        return 1;
      
      return StringComparer.Create(CultureInfo.CurrentUICulture, false).Compare(thisWindowCaption, otherWindowCaption);
    }
    
    public int CompareTo(VisualStudioEntry other)
    {
      int compare = majorVersion.CompareTo(other.MajorVersionNumber);
      if (compare != 0)
        return compare;
      
      compare = minorVersion.CompareTo(other.MinorVersionNumber);
      if (compare != 0)
        return compare;
      
      return CompareToInternal(other as VisualStudioInstall);
    }
    
    public int CompareTo(object obj)
    {
      return CompareTo((VisualStudioEntry)obj);
    }
    
    /// <summary>
    /// Equality follows the ordering, so two unattached entries with the same version count as
    /// equal.
    /// </summary>
    public override bool Equals(object obj)
    {
      VisualStudioEntry other = obj as VisualStudioEntry;
      return other != null && (CompareTo(other) == 0);
    }

    public override int GetHashCode()
    {
      return majorVersion.GetHashCode() ^ (minorVersion.GetHashCode() << 16);
    }
  }
}
