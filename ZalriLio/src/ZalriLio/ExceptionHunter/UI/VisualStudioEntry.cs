/*
 * Describes a copy of the development environment that can be ordered and asked to open a source
 * file at a line.
 */
using System;

namespace ZalriLio.ExceptionHunter.UI
{
  internal interface VisualStudioEntry : IComparable<VisualStudioEntry>
  {
    int MajorVersionNumber { get; }
    int MinorVersionNumber { get; }
    string DisplayName { get; }
    string InstallDirectory { get; }
    string RunningObjectName { get; }
    DteApplication VSInstance { get; }
    
    void Launch(string sourceFile, int lineNumber);
  }
}
