using System.Runtime.CompilerServices;

// The command-line program reports CommandLineUsageException, which is internal to this assembly.
[assembly: InternalsVisibleTo("ZalriLio.CommandLine")]
