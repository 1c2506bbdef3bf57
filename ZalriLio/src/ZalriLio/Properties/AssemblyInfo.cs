using System.Runtime.CompilerServices;

// The GUI tests drive the program's own (internal) windows and controls.
[assembly: InternalsVisibleTo("ZalriLio.Gui.Tests")]
