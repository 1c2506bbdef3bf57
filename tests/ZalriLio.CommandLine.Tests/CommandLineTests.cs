/*
 * Drives Program.Run in-process on the sample assembly and captures its output and log in two
 * StringWriters, so each test checks the exit code and the text of both streams. Each instance
 * gets its own temp folder for result, stylesheet, log and copied assembly files, and the folder
 * is deleted in Dispose. The cases cover console, XML, XSLT and log results, method-name parsing,
 * the force and search-path options, and the exit codes for missing or unusable targets and usage
 * errors.
 */
using System;
using System.IO;
using System.Xml;
using Xunit;

namespace ZalriLio.CommandLine.Tests
{
    /// <summary>
    /// Runs the program's start on the sample assembly, as `mono ZalriLio.CommandLine.exe ...` would.
    /// </summary>
    public class CommandLineTests : IDisposable
    {
        /// <summary>
        /// Full name of the sample class that most /method values are built from.
        /// </summary>
        private const string Orders = "ZalriLio.Samples.CommandLine.Orders";
        private readonly string samples = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ZalriLio.Samples.dll");
        /// <summary>
        /// The GUID in "N" form is 32 hex digits without hyphens, so each instance's folder is
        /// unique.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "cli-tests-" + Guid.NewGuid().ToString("N"));
        private string output;
        private string log;

        public CommandLineTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        /// <summary>
        /// Overwrites output and log on every call, so a test that runs twice reads only the second
        /// run's text.
        /// </summary>
        private int Run(params string[] args)
        {
            StringWriter outputWriter = new StringWriter();
            StringWriter logWriter = new StringWriter();
            int exitCode = Program.Run(args, outputWriter, logWriter);
            output = outputWriter.ToString();
            log = logWriter.ToString();
            return exitCode;
        }

        private string InFolder(string name)
        {
            return Path.Combine(folder, name);
        }

        /// <summary>
        /// With /stackDepth:3 the report must list the calls Submit to Check and a source position
        /// such as CommandLine.cs(12,9).
        /// </summary>
        [Fact]
        public void ConsoleReportShowsTheCallPathAndSourceLine()
        {
            // A bare absolute path starts with '/' as an option does: it is read as the assembly.
            Assert.Equal(0, Run(samples, "/method:" + Orders + ".Submit", "/stackDepth:3"));
            Assert.Contains("Exceptions thrown by", output);
            Assert.Contains("  System.ArgumentNullException", output);
            Assert.Contains("Orders::Submit", output);
            Assert.Contains("Orders::Check", output);
            Assert.Matches(@"CommandLine\.cs\(\d+,\d+\)", output);
        }

        /// <summary>
        /// Without /stackDepth only the exception class is printed, not the callees on its path.
        /// </summary>
        [Fact]
        public void WithoutStackDepthNoCallPathIsPrinted()
        {
            Assert.Equal(0, Run("/assembly:" + samples, "/method:" + Orders + ".Submit"));
            Assert.Contains("System.ArgumentNullException", output);
            Assert.DoesNotContain("Orders::Check", output);
        }

        [Fact]
        public void XmlFileHoldsTheMethodAndItsExceptions()
        {
            string xml = InFolder("results.xml");
            Assert.Equal(0, Run("/assembly:" + samples, "/method:" + Orders + ".Submit", "/stackDepth:2", "/xmlOutput:" + xml));
            XmlDocument document = new XmlDocument();
            document.Load(xml);
            XmlNamespaceManager names = new XmlNamespaceManager(document.NameTable);
            // XPath has no default namespace, so the prefix r is bound to the results' own
            // namespace before elements can be selected.
            names.AddNamespace("r", document.DocumentElement.NamespaceURI);
            Assert.Equal("Submit", document.SelectSingleNode("/r:ExceptionHunter/r:Result/r:Method/@name", names).Value);
            Assert.Equal("System.ArgumentNullException", document.SelectSingleNode("//r:Exceptions/r:Exception/@class", names).Value);
            XmlNode location = document.SelectSingleNode("//r:Location", names);
            // The location's filename attribute names the source file of the sample code.
            Assert.EndsWith("CommandLine.cs", location.Attributes["filename"].Value);
            // The console report is still written.
            Assert.Contains("System.ArgumentNullException", output);
        }

        /// <summary>
        /// The stylesheet writes each exception's class in brackets; its r prefix is bound to a
        /// fixed namespace URI, and a document in another namespace would give empty text.
        /// </summary>
        [Fact]
        public void XsltTransformsTheResultsIntoTheNamedFile()
        {
            string stylesheet = InFolder("list.xsl");
            File.WriteAllText(stylesheet,
                "<xsl:stylesheet version='1.0' xmlns:xsl='http://www.w3.org/1999/XSL/Transform' " +
                "xmlns:r='http://schemas.example/CommandLine/ExceptionHunter/ExceptionHunterResults.xsd'>" +
                "<xsl:output method='text'/><xsl:template match='/'>" +
                "<xsl:for-each select='//r:Exception'>[<xsl:value-of select='@class'/>]</xsl:for-each>" +
                "</xsl:template></xsl:stylesheet>");
            string result = InFolder("list.txt");
            Assert.Equal(0, Run("/assembly:" + samples, "/method:" + Orders + ".Check", "/xslt:" + stylesheet, "/xsltOutput:" + result));
            // Check throws only ArgumentNullException, so exactly one bracketed class is written.
            Assert.Equal("[System.ArgumentNullException]", File.ReadAllText(result).Trim());

            // Without an output file the transformed text takes the console's place.
            Assert.Equal(0, Run("/assembly:" + samples, "/method:" + Orders + ".Check", "/xslt:" + stylesheet));
            Assert.Equal("[System.ArgumentNullException]", output.Trim());
        }

        /// <summary>
        /// The log file must echo the options, report the analysis and its results, and start lines
        /// with a time such as 09:05:07.123.
        /// </summary>
        [Fact]
        public void LogFileRecordsTheRunAndTheResults()
        {
            string logFile = InFolder("run.log");
            Assert.Equal(0, Run("/assembly:" + samples, "/method:" + Orders + ".Check", "/logFile:" + logFile));
            string text = File.ReadAllText(logFile);
            Assert.Contains("DetectNullReferenceExceptions: True", text);
            Assert.Contains("Analysed ", text);
            Assert.Contains("throws System.ArgumentNullException", text);
            // (?m) makes ^ match at every line start, so any timestamped line passes.
            Assert.Matches(@"(?m)^\d\d:\d\d:\d\d\.\d{3} ", text);
        }

        /// <summary>
        /// The first run shows that NullReferenceException is reported by default; "off" must
        /// remove it.
        /// </summary>
        [Fact]
        public void NullReferenceDetectionCanBeTurnedOff()
        {
            Assert.Equal(0, Run("/assembly:" + samples, "/method:" + Orders + ".Length"));
            Assert.Contains("System.NullReferenceException", output);
            Assert.Equal(0, Run("/assembly:" + samples, "/method:" + Orders + ".Length", "/detectNullReferenceExceptions:off"));
            Assert.DoesNotContain("System.NullReferenceException", output);
        }

        /// <summary>
        /// Each name form must resolve: "::" as separator, a further type segment, and parameter
        /// lists that choose between the Cancel overloads by C# keyword or CLR type name.
        /// </summary>
        [Theory]
        [InlineData(Orders + "::Check", "ArgumentNullException")]
        [InlineData(Orders + ".Orders", "ArgumentNullException")]
        [InlineData(Orders + ".Line.Parse", "FormatException")]
        [InlineData(Orders + ".Cancel(string)", "NotSupportedException")]
        [InlineData(Orders + ".Cancel(Int32)", "InvalidOperationException")]
        public void MethodNameFormsResolve(string method, string exception)
        {
            // The "-name=value" form must work as well as "/name:value".
            Assert.Equal(0, Run("/assembly:" + samples, "-method=" + method));
            Assert.Contains("System." + exception, output);
        }

        /// <summary>
        /// Each malformed name exits with 1 and logs a reason: no class before the method, an empty
        /// segment from "..", an unclosed parameter list, and text after its ")".
        /// </summary>
        [Theory]
        [InlineData("Check", "names no class")]
        [InlineData("ZalriLio..Orders.Check", "is malformed")]
        [InlineData(Orders + ".Cancel(int", "no closing parenthesis")]
        [InlineData(Orders + ".Cancel(int)x", "text after the end")]
        public void BadMethodNamesFailWithTheirReason(string method, string reason)
        {
            Assert.Equal(1, Run("/assembly:" + samples, "/method:" + method));
            Assert.Contains(reason, log);
        }

        /// <summary>
        /// Cancel without a parameter list matches both overloads; the log must name both parameter
        /// types.
        /// </summary>
        [Fact]
        public void AmbiguousNameListsTheCandidates()
        {
            Assert.Equal(1, Run("/assembly:" + samples, "/method:" + Orders + ".Cancel"));
            Assert.Contains("is ambiguous", log);
            Assert.Contains("Int32", log);
            Assert.Contains("String", log);
        }

        /// <summary>
        /// With /force the bad first name is logged and the run goes on to the second, ending with
        /// 0.
        /// </summary>
        [Fact]
        public void ForceGoesOnPastABadName()
        {
            Assert.Equal(0, Run("/assembly:" + samples, "/method:Check", "/method:" + Orders + ".Check", "/force"));
            Assert.Contains("names no class", log);
            Assert.Contains("System.ArgumentNullException", output);
        }

        /// <summary>
        /// A simple assembly name is looked up in /searchPaths; /verbose logs the path it was found
        /// at.
        /// </summary>
        [Fact]
        public void AssemblyGivenByNameIsFoundInTheSearchPaths()
        {
            string copy = InFolder("ZalriLio.Samples.dll");
            File.Copy(samples, copy);
            Assert.Equal(0, Run("/assembly:ZalriLio.Samples", "/searchPaths:" + folder, "/method:" + Orders + ".Check", "/verbose"));
            Assert.Contains("at " + copy, log);
            Assert.Contains("System.ArgumentNullException", output);
        }

        /// <summary>
        /// Exit codes are distinct by cause: 63 for a missing assembly, 61 for a missing method, 59
        /// for an abstract or interface method.
        /// </summary>
        [Fact]
        public void MissingAssemblyExitsWith63()
        {
            Assert.Equal(63, Run("/assembly:" + InFolder("Missing.dll"), "/method:" + Orders + ".Check"));
            Assert.Contains("Can't find the assembly", log);
        }

        [Fact]
        public void MissingMethodExitsWith61()
        {
            Assert.Equal(61, Run("/assembly:" + samples, "/method:" + Orders + ".Nothing"));
            Assert.Contains("Can't find the method", log);
        }

        [Fact]
        public void AbstractOrInterfaceMethodExitsWith59()
        {
            Assert.Equal(59, Run("/assembly:" + samples, "/method:ZalriLio.Samples.CommandLine.Shape.Area"));
            Assert.Equal(59, Run("/assembly:" + samples, "/method:ZalriLio.Samples.CommandLine.IRunner.Run"));
        }

        /// <summary>
        /// A missing /method or an option without its value gives UsageErrorExitCode and the usage
        /// text in the log.
        /// </summary>
        [Fact]
        public void UsageErrorsPrintTheUsage()
        {
            Assert.Equal(Program.UsageErrorExitCode, Run("/assembly:" + samples));
            Assert.Contains("Usage:", log);
            Assert.Equal(Program.UsageErrorExitCode, Run("/assembly:" + samples, "/method:" + Orders + ".Check", "-stackDepth"));
            Assert.Contains("needs a value", log);
            // "/?" is not an error: it exits 0 and writes the help, with its exit codes, to
            // output.
            Assert.Equal(0, Run("/?"));
            Assert.Contains("Exit codes:", output);
        }
    }
}
