/*
 * Narrows CommandLineException to usage errors, passing the message and optional cause unchanged
 * to its base constructors.
 */
using System;
using ZalriLio.CommandLine.Common;

internal class CommandLineUsageException : CommandLineException
{
    internal CommandLineUsageException(string message) : base(message)
    {
    }

    internal CommandLineUsageException(string message, Exception cause) : base(message, cause)
    {
    }
}
