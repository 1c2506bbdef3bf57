/*
 * Exercises an engine session end to end: loading assemblies from files and by name, resolving
 * their references, walking class hierarchies, mapping IL offsets back to source lines, saving and
 * reusing an analysis cache on disk, and running queued asynchronous tasks. Sessions come from
 * EngineFactory and are disposed by using blocks. Several tests build small assemblies with
 * Mono.Cecil in a fresh temporary directory so that a reference points at an assembly nothing can
 * resolve, and most of these directories are deleted in finally blocks once the session is gone.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Mono.Cecil;
using Mono.Cecil.Cil;
using Xunit;
using ZalriLio.Exceptions.Engine;
using ZalriLio.Samples.Loading;

namespace ZalriLio.Exceptions.Engine.Tests
{
    public class LoadingTests
    {
        /// <summary>
        /// Path of the samples assembly as this test process loaded it; the engine loads the same
        /// file, so reflection names such as typeof(Turnstile).FullName can be compared with what
        /// the engine reports.
        /// </summary>
        private static readonly string SamplesPath = typeof(Turnstile).Assembly.Location;

        /// <summary>
        /// Turns engine results into comparable strings: a class becomes its full name, a method
        /// becomes its class's full name, "::" and the method name, and anything else falls back to
        /// ToString.
        /// </summary>
        private static List<string> Names<T>(IEnumerable<T> items)
        {
            List<string> names = new List<string>();
            foreach (T item in items)
            {
                IClass cls = item as IClass;
                IClassMethod method = item as IClassMethod;
                // The class check comes first, so an item that were both a class and a method
                // would be named as a class.
                names.Add(cls != null ? cls.FullName : method != null ? method.Class.FullName + "::" + method.Name : item.ToString());
            }
            return names;
        }

        [Fact]
        public void LoadsAFileWithItsReferencesAndFindsItByFullName()
        {
            using (IEngineSession session = EngineFactory.CreateSession())
            {
                // Loading from a file also loads its references, which is why the assembly of
                // System.Object counts as loaded and nothing is missing.
                IAssembly assembly = session.LoadAssemblyFromFile(SamplesPath);

                Assert.Equal(typeof(Turnstile).Assembly.FullName, assembly.FullName);
                Assert.True(session.IsAssemblyLoaded(typeof(object).Assembly.FullName));
                Assert.Empty(session.MissingAssemblies);
                // Asking by a name already loaded returns the very same IAssembly instance, and so
                // does the indexer.
                Assert.Same(assembly, session.LoadAssembly(assembly.FullName));
                Assert.Same(assembly, session[assembly.FullName]);
                // An unknown name gives null from LoadAssembly, while the indexer throws
                // AssemblyNotLoadedException instead; the indexer is also given a short name with
                // no version.
                Assert.Null(session.LoadAssembly("Absent.Library, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null"));
                Assert.Throws<AssemblyNotLoadedException>(delegate { IAssembly absent = session["Absent.Library"]; });

                IClass turnstile = session.GetClassWithFullName(typeof(Turnstile).FullName);
                Assert.Equal("System.Object", turnstile.Superclass.FullName);
                Assert.Contains(typeof(ITurnstile).FullName, Names(turnstile.Interfaces));
                // A class found through the session and through its assembly's indexer must be the
                // same object.
                Assert.Same(turnstile, assembly[typeof(Turnstile).FullName]);
            }
        }

        [Fact]
        public void FindsSubclassesAndImplementationsAmongLoadedTypes()
        {
            using (IEngineSession session = EngineFactory.CreateSession())
            {
                session.LoadAssemblyFromFile(SamplesPath);
                IClass turnstile = session.GetClassWithFullName(typeof(Turnstile).FullName);
                IClass contract = session.GetClassWithFullName(typeof(ITurnstile).FullName);

                // Among the loaded types only CoinTurnstile derives from Turnstile, so the list
                // has exactly one entry.
                Assert.Equal(new string[] { typeof(CoinTurnstile).FullName }, Names(session.SubclassesOfClass(turnstile)).ToArray());
                // Implementations of the interface method include both Turnstile.Turn and the
                // override in CoinTurnstile; asked of Turnstile.Turn itself, only the override is
                // listed and not the method itself.
                List<string> implementations = Names(session.ImplementationsOfMethod(contract["Turn"]));
                Assert.Contains(typeof(Turnstile).FullName + "::Turn", implementations);
                Assert.Contains(typeof(CoinTurnstile).FullName + "::Turn", implementations);
                Assert.Equal(new string[] { typeof(CoinTurnstile).FullName + "::Turn" }, Names(session.ImplementationsOfMethod(turnstile["Turn"])).ToArray());
            }
        }

        [Fact]
        public void ListsAReferenceNoLoaderFinds()
        {
            // A name built from a new Guid gives each run its own directory, so Orphan.dll never
            // meets a file from an earlier run.
            string directory = Path.Combine(Path.GetTempPath(), "enga-missing-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(directory);
            string path = Path.Combine(directory, "Orphan.dll");
            using (AssemblyDefinition orphan = AssemblyDefinition.CreateAssembly(new AssemblyNameDefinition("Orphan", new Version(1, 0)), "Orphan", ModuleKind.Dll))
            {
                orphan.MainModule.AssemblyReferences.Add(new AssemblyNameReference("Absent.Library", new Version(1, 0, 0, 0)));
                orphan.Write(path);
            }
            try
            {
                using (IEngineSession session = EngineFactory.CreateSession())
                {
                    // The file load fails with MissingDependenciesException, yet the unresolved
                    // reference is still recorded in MissingAssemblies under its full display
                    // name.
                    Assert.Throws<MissingDependenciesException>(delegate { session.LoadAssemblyFromFile(path); });
                    Assert.Contains("Absent.Library, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", session.MissingAssemblies);

                    // Once missing dependencies are allowed, the same session hands back Orphan
                    // when asked by its full name, despite the unresolved reference.
                    session.AnalysisOptions.AllowMissingDependencies = true;
                    Assert.NotNull(session.LoadAssembly("Orphan, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null"));
                }
            }
            finally
            {
                Directory.Delete(directory, true);
            }
        }

        [Fact]
        public void AMethodUsingAMissingAssemblyStillReportsItsOwnThrow()
        {
            string directory = Path.Combine(Path.GetTempPath(), "enga-missing-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(directory);
            string path = Path.Combine(directory, "Caller.dll");
            // Caller.dll has one method, Run, whose second parameter type and whose called method
            // both live in Absent.Library; the IL below follows the C# in the comment.
            using (AssemblyDefinition caller = AssemblyDefinition.CreateAssembly(new AssemblyNameDefinition("Caller", new Version(1, 0)), "Caller", ModuleKind.Dll))
            {
                // static void Run(string s, Absent.Money m) { if (s == null) throw new ArgumentNullException("s"); Absent.Helper.Work(); }
                ModuleDefinition module = caller.MainModule;
                AssemblyNameReference absent = new AssemblyNameReference("Absent.Library", new Version(1, 0, 0, 0));
                module.AssemblyReferences.Add(absent);
                TypeDefinition runner = new TypeDefinition("Caller", "Runner", TypeAttributes.Public | TypeAttributes.Class, module.TypeSystem.Object);
                MethodDefinition run = new MethodDefinition("Run", MethodAttributes.Public | MethodAttributes.Static, module.TypeSystem.Void);
                run.Parameters.Add(new ParameterDefinition("s", ParameterAttributes.None, module.TypeSystem.String));
                run.Parameters.Add(new ParameterDefinition("m", ParameterAttributes.None, new TypeReference("Absent", "Money", module, absent)));
                ILProcessor il = run.Body.GetILProcessor();
                // The call instruction is created before it is appended so that Brtrue can target
                // it: a non-null s jumps over the throw straight to the call.
                Instruction call = il.Create(OpCodes.Call, new MethodReference("Work", module.TypeSystem.Void, new TypeReference("Absent", "Helper", module, absent)));
                il.Emit(OpCodes.Ldarg_0);
                il.Emit(OpCodes.Brtrue, call);
                il.Emit(OpCodes.Ldstr, "s");
                il.Emit(OpCodes.Newobj, module.ImportReference(typeof(ArgumentNullException).GetConstructor(new Type[] { typeof(string) })));
                il.Emit(OpCodes.Throw);
                il.Append(call);
                il.Emit(OpCodes.Ret);
                runner.Methods.Add(run);
                module.Types.Add(runner);
                caller.Write(path);
            }
            try
            {
                using (IEngineSession session = EngineFactory.CreateSession())
                {
                    // This must be set before loading; without it the load throws, as the previous
                    // test shows.
                    session.AnalysisOptions.AllowMissingDependencies = true;
                    session.LoadAssemblyFromFile(path);
                    // The analysis cannot look inside Absent.Helper.Work, yet the method's own
                    // ArgumentNullException is still reported, and it is the only exception in the
                    // list.
                    Assert.Equal(new string[] { "System.ArgumentNullException" }, ThrownBy(session, "Caller.Runner", "Run").ToArray());
                }
            }
            finally
            {
                Directory.Delete(directory, true);
            }
        }

        [Fact]
        public void AFileThatIsNoAssemblyIsReportedAsNotLoaded()
        {
            // A temporary file holding plain text is no valid assembly; the async session must
            // reject it with AssemblyNotLoadedException and name the path in the message.
            string path = Path.GetTempFileName();
            File.WriteAllText(path, "not an assembly");
            try
            {
                using (IAsyncEngineSession session = EngineFactory.CreateAsyncSession())
                {
                    AssemblyNotLoadedException failure = Assert.Throws<AssemblyNotLoadedException>(delegate { session.LoadAssemblyFromFile(path); });
                    Assert.Contains(path, failure.Message);
                }
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void LoadsTheFrameworkOfThisMachine()
        {
            using (IEngineSession session = EngineFactory.CreateSession())
            {
                // Loads the framework installed on the running machine; after that mscorlib is
                // found by simple name, System by its full strong name, and its classes are looked
                // up like any other.
                session.LoadFramework(NetFrameworkVersion.V2_0);

                Assert.True(session.IsAssemblyLoaded("mscorlib"));
                Assert.True(session.IsAssemblyLoaded("System, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089"));
                Assert.Equal("System.Uri", session.GetClassWithFullName("System.Uri").FullName);
            }
        }

        [Fact]
        public void LocatesAThrowInTheSource()
        {
            // Stays -1 when no throw is found; the loop keeps the offset of the last throw in the
            // first declared method of Turnstile.
            int throwOffset = -1;
            using (ModuleDefinition module = ModuleDefinition.ReadModule(SamplesPath))
            {
                // The offset is later looked up in Turn, so this relies on Turn being the first
                // method Turnstile declares.
                foreach (Instruction instruction in module.GetType(typeof(Turnstile).FullName).Methods[0].Body.Instructions)
                {
                    if (instruction.OpCode == OpCodes.Throw)
                    {
                        throwOffset = instruction.Offset;
                    }
                }
            }

            using (IEngineSession session = EngineFactory.CreateSession())
            {
                session.LoadAssemblyFromFile(SamplesPath);
                IClass turnstile = session.GetClassWithFullName(typeof(Turnstile).FullName);
                IDebugInformation debugInformation = session.GetDebugInformationForClass(turnstile);

                // The location gives the file, a 1-based line and a 1-based column: the column is
                // the index of "throw" in that line plus one, so a line indented by 8 spaces gives
                // column 9.
                IDebugLocation location = debugInformation.LocationForOffset(turnstile["Turn"], throwOffset);
                Assert.Equal("Loading.cs", Path.GetFileName(location.Filename));
                string[] lines = File.ReadAllLines(location.Filename);
                Assert.Contains("throw new InvalidOperationException(\"jammed\");", lines[location.LineNumber - 1]);
                Assert.Equal(lines[location.LineNumber - 1].IndexOf("throw") + 1, location.CharacterNumber);
                // An offset of -1 lies in no instruction of the method, so the lookup throws
                // ILOffsetNotFoundException.
                Assert.Throws<ILOffsetNotFoundException>(delegate { debugInformation.LocationForOffset(turnstile["Turn"], -1); });
            }
        }

        [Fact]
        public void LocatesAMethodThroughAnEmbeddedPdb()
        {
            string directory = Path.Combine(Path.GetTempPath(), "enga-embedded-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(directory);
            string path = Path.Combine(directory, "ZalriLio.Samples.dll");
            // Rewrites the samples with the symbols read from their PDB, now embedded as a
            // portable PDB in the dll; the new directory holds just the dll, with no PDB file
            // beside it.
            ReaderParameters reading = new ReaderParameters();
            reading.ReadSymbols = true;
            using (ModuleDefinition module = ModuleDefinition.ReadModule(SamplesPath, reading))
            {
                WriterParameters writing = new WriterParameters();
                writing.WriteSymbols = true;
                writing.SymbolWriterProvider = new EmbeddedPortablePdbWriterProvider();
                module.Write(path, writing);
            }
            try
            {
                using (IEngineSession session = EngineFactory.CreateSession())
                {
                    session.LoadAssemblyFromFile(path);
                    IClass turnstile = session.GetClassWithFullName(typeof(Turnstile).FullName);
                    IDebugInformation debugInformation = session.GetDebugInformationForClass(turnstile);

                    Assert.NotNull(debugInformation);
                    // LocationForMethod needs no IL offset, only the method, and still points into
                    // Loading.cs.
                    Assert.Equal("Loading.cs", Path.GetFileName(debugInformation.LocationForMethod(turnstile["Turn"]).Filename));
                }
            }
            finally
            {
                Directory.Delete(directory, true);
            }
        }

        // Where CacheLocator keeps the cache: $RGCACHE, else $RGTEMP/Caches, else the local application data.
        private static string CacheRoot()
        {
            // The variables are checked in order and the first one set wins: with RGCACHE unset
            // and RGTEMP set to /tmp, the root is /tmp/Caches followed by the program's folder
            // name.
            string cache = Environment.GetEnvironmentVariable("RGCACHE");
            if (cache != null)
            {
                return Path.Combine(cache, "Exception Hunter");
            }
            string temp = Environment.GetEnvironmentVariable("RGTEMP");
            if (temp != null)
            {
                return Path.Combine(Path.Combine(temp, "Caches"), "Exception Hunter");
            }
            return Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "ZalriLio"), "Exception Hunter");
        }

        /// <summary>
        /// Runs the exception analysis on one method, found by class and method name, and lists the
        /// full names of its exception classes in the order the engine returns them.
        /// </summary>
        private static List<string> ThrownBy(IEngineSession session, string className, string methodName)
        {
            List<string> thrown = new List<string>();
            foreach (IExceptionPath path in session.CalculateExceptionsThrownByMethod(session.GetClassWithFullName(className)[methodName]).Exceptions)
            {
                thrown.Add(path.ExceptionClass.FullName);
            }
            return thrown;
        }

        [Fact]
        public void SavesLoadsAndPrunesTheAnalysisCache()
        {
            string directory = Path.Combine(CacheRoot(), "Precomputed");
            // Works on a copy whose write time is fixed, so the saved cache entry and the later
            // rewritten file can carry the same time.
            string copy = Path.Combine(Path.Combine(Path.GetTempPath(), "enga-cache-" + Guid.NewGuid().ToString("N")), "ZalriLio.Samples.dll");
            Directory.CreateDirectory(Path.GetDirectoryName(copy));
            File.Copy(SamplesPath, copy);
            DateTime written = new DateTime(2020, 1, 1); // a time Mono sets exactly (it keeps file times to the microsecond)
            File.SetLastWriteTime(copy, written);
            string flows = typeof(ZalriLio.Samples.Analysis.Flows).FullName;
            using (IEngineSession session = EngineFactory.CreateSession())
            {
                session.LoadAssemblyFromFile(copy);
                Assert.Contains(typeof(ZalriLio.Samples.Analysis.Fault).FullName, ThrownBy(session, flows, "Throws"));
                session.SaveCache();
            }
            string[] saved = Directory.GetFiles(directory, "ZalriLio.Samples-0.0.0.0*.precomputed");
            Assert.Single(saved);
            string precomputed = saved[0];

            // Throws no longer throws, but keeps the saved write time: only the cache still says it does.
            using (ModuleDefinition module = ModuleDefinition.ReadModule(new MemoryStream(File.ReadAllBytes(copy))))
            {
                // Methods[0] is taken to be Throws; its body is replaced by a single ret, so a
                // fresh analysis would find no throw at all.
                MethodBody throws = module.GetType(flows).Methods[0].Body;
                throws.Instructions.Clear();
                throws.GetILProcessor().Emit(OpCodes.Ret);
                // The module was read from an in-memory copy of the bytes, so writing over the
                // same path is not blocked by the file still being open.
                module.Write(copy);
            }
            // Putting back the old write time is what lets the saved entry still match the
            // rewritten file.
            File.SetLastWriteTime(copy, written);

            using (IEngineSession session = EngineFactory.CreateSession())
            {
                session.LoadAssemblyFromFile(copy);
                session.LoadCache();
                // Fault is still reported although the body is now only ret, which proves the
                // answer came from the loaded cache and not from a new analysis.
                Assert.Contains(typeof(ZalriLio.Samples.Analysis.Fault).FullName, ThrownBy(session, flows, "Throws"));

                // Backdating the last access by 30 days puts the file past the 7-day limit, so
                // pruning deletes it.
                File.SetLastAccessTime(precomputed, DateTime.Now.AddDays(-30));
                session.PruneCache(TimeSpan.FromDays(7));
            }
            Assert.False(File.Exists(precomputed));
            Directory.Delete(Path.GetDirectoryName(copy), true);
        }

        [Fact]
        public void RunsQueuedTasksInTurnAndCancelsTheWaitingOnes()
        {
            using (IAsyncEngineSession session = EngineFactory.CreateAsyncSession())
            {
                ManualResetEvent started = new ManualResetEvent(false);
                // Handlers are attached before either task is queued, so neither start can be
                // missed.
                IAsyncTask<IAssembly> running = session.LoadAssemblyFromFileTask(SamplesPath);
                running.TaskStarted += delegate { started.Set(); };
                IAsyncTask<IAssembly> waiting = session.LoadAssemblyTask(typeof(Uri).Assembly.FullName);
                bool waitingStarted = false;
                waiting.TaskStarted += delegate { waitingStarted = true; };

                session.LockSession();
                try
                {
                    session.QueueTask(running);
                    // The first task is known to be running before the second is queued, so the
                    // second is still waiting when CancelTasks is called.
                    Assert.True(started.WaitOne(10000));
                    session.QueueTask(waiting);
                    Assert.True(session.CancelTasks());
                }
                finally
                {
                    // Releasing the lock in finally lets the session go on even when an assertion
                    // above fails.
                    session.UnlockSession();
                }
                // Once all tasks are done, the first has its assembly, and the cancelled one never
                // started, is not complete and has no result.
                session.WaitForTasks();

                Assert.Equal(typeof(Turnstile).Assembly.FullName, running.Result.FullName);
                Assert.False(waiting.TaskComplete);
                Assert.Null(waiting.Result);
                Assert.False(waitingStarted);
            }
        }
    }
}
