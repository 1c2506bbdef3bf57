/*
 * What a run of the GUI tests sets up before its first test and puts back after its last (xunit makes
 * this framework first and disposes it last). Mono reads MONO_REGISTRY_PATH, where it keeps
 * LocalMachine, at the first registry access: the run's LocalMachine values go to a folder of its own.
 * CurrentUser stays under ~/.mono/registry, so the recent-assembly list the tests clear is put back.
 * The search index of the samples is built once before the tests run: a test's session that ends leaves
 * its indexer to finish the assembly it is on, and a search test waited minutes while those ran.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using Microsoft.Win32;
using ZalriLio.ExceptionHunter.Logic;
using Xunit.Abstractions;
using Xunit.Sdk;

[assembly: Xunit.TestFramework("ZalriLio.Gui.Tests.TestRun", "ZalriLio.Gui.Tests")]

namespace ZalriLio.Gui.Tests
{
    public sealed class TestRun : XunitTestFramework
    {
        public TestRun(IMessageSink messageSink)
            : base(messageSink)
        {
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Path.GetTempPath(), "gui-tests-registry-" + Guid.NewGuid().ToString("N")));
            DisposalTracker.Add(new RecentAssemblies());
        }

        protected override ITestFrameworkExecutor CreateExecutor(AssemblyName assemblyName)
        {
            using (IExceptionHunterSession session = ExceptionHunterSessionFactory.CreateSession())
            {
                session.AddSessionAssembliesAndReferences(new string[] { Gui.SamplesPath });
                DateTime end = DateTime.Now.AddMinutes(5);
                while (!session.EngineSession.GetSessionSearcher().MatchesForPhrase("QuokkaLedger").GetEnumerator().MoveNext() && DateTime.Now < end)
                {
                    Thread.Sleep(200);
                }
            }
            return base.CreateExecutor(assemblyName);
        }

        /// <summary>Keeps the current user's recent-assembly list and writes it back when disposed.</summary>
        private sealed class RecentAssemblies : IDisposable
        {
            private const string Key = "Software\\ZalriLio\\Exception Hunter\\User Assemblies";
            private readonly Dictionary<string, object> m_Values = new Dictionary<string, object>();

            public RecentAssemblies()
            {
                using (RegistryKey recent = Registry.CurrentUser.CreateSubKey(Key))
                {
                    foreach (string name in recent.GetValueNames())
                    {
                        m_Values[name] = recent.GetValue(name);
                    }
                }
            }

            public void Dispose()
            {
                using (RegistryKey recent = Registry.CurrentUser.CreateSubKey(Key))
                {
                    foreach (string name in recent.GetValueNames())
                    {
                        recent.DeleteValue(name);
                    }
                    foreach (KeyValuePair<string, object> value in m_Values)
                    {
                        recent.SetValue(value.Key, value.Value);
                    }
                }
            }
        }
    }
}
