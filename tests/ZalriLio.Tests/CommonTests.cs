using System;
using Xunit;
using ZalriLio.CommandLine.Common;

namespace ZalriLio.Tests
{
    public class CommonTests
    {
        [Fact]
        public void ExecutionErrorsAreCommandLineErrorsWithTheirCause()
        {
            Exception cause = new InvalidOperationException("inner");
            CommandLineException error = new FatalExecutionException("failed", cause);
            Assert.IsAssignableFrom<ExecutionException>(error);
            Assert.Equal("failed", error.Message);
            Assert.Same(cause, error.InnerException);
        }
    }
}
