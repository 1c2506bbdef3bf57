/*
 * Tests the exception-hunter session on the samples assembly that holds Account. It covers adding
 * assemblies and their references, browsing with display strings, analysing a method into an
 * exception hierarchy with source traces, mapping engine objects back to model objects, and the
 * exceptions raised for a failed or cancelled analysis. SamplesSession is an xunit class fixture,
 * so one session with the samples added serves every test that only reads it. Tests that add,
 * clear or build their own assemblies use a fresh session instead. Handlers attached to the shared
 * session are removed within the test that attached them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Mono.Cecil;
using Mono.Cecil.Cil;
using Xunit;
using ZalriLio.ExceptionHunter.Logic;
using ZalriLio.Exceptions.Code.Interfaces;
using ZalriLio.Exceptions.Engine;
using ZalriLio.Samples.Logic;
using INamespace = ZalriLio.ExceptionHunter.Logic.INamespace;

namespace ZalriLio.Logic.Tests
{
    /// <summary>
    /// One session with the samples added, as the GUI makes it, shared by the tests that only read it.
    /// </summary>
    public sealed class SamplesSession : IDisposable
    {
        /// <summary>
        /// Created at field initialisation, before the constructor adds the samples.
        /// </summary>
        public readonly IExceptionHunterSession Session = ExceptionHunterSessionFactory.CreateSession();

        public SamplesSession()
        {
            // SamplesPath is a static field of SessionTests, taken from the loaded samples
            // assembly's location.
            Session.AddSessionAssembliesAndReferences(new string[] { SessionTests.SamplesPath });
        }

        public void Dispose()
        {
            // xunit calls this once, after the last test of the class.
            Session.Dispose();
        }
    }

    public class SessionTests : IClassFixture<SamplesSession>
    {
        /// <summary>
        /// The file of the samples assembly the test project loaded, found through one of its
        /// types.
        /// </summary>
        internal static readonly string SamplesPath = typeof(Account).Assembly.Location;

        private readonly IExceptionHunterSession session;

        /// <summary>
        /// xunit passes the one shared fixture to every instance of the class, so session is the
        /// same object in each test.
        /// </summary>
        public SessionTests(SamplesSession samples)
        {
            session = samples.Session;
        }

        /// <summary>
        /// Maps each item to its name by kind: an assembly, a Logic namespace (not the engine's
        /// INamespace, per the alias above), or otherwise a method. Anything else fails the cast.
        /// </summary>
        private static List<string> Names(System.Collections.IEnumerable items)
        {
            List<string> names = new List<string>();
            foreach (object item in items)
            {
                IPortableExecutable pe = item as IPortableExecutable;
                names.Add(pe != null ? pe.Name : item is INamespace ? ((INamespace)item).Name : ((IMethod)item).Name);
            }
            return names;
        }

        /// <summary>
        /// Finds the samples assembly by name, then indexes namespace and type. Returns null if the
        /// session does not hold it.
        /// </summary>
        private IType GetAccount()
        {
            foreach (IPortableExecutable pe in session.Assemblies)
            {
                if (pe.Name == "ZalriLio.Samples")
                {
                    return pe["ZalriLio.Samples.Logic"]["Account"];
                }
            }
            return null;
        }

        /// <summary>
        /// Turns a method's flags and staticness into text such as "static constructor" or
        /// "property get".
        /// </summary>
        private static string Display(IMethod method)
        {
            return MethodFlagsHelper.GetDisplayString(method.MethodFlags, method.IsStatic);
        }

        /// <summary>
        /// Looks only at direct subclasses, matched by short name, and checks that the one found
        /// links back to info as Parent. A miss fails the test with both names.
        /// </summary>
        private static IUnhandledExceptionInfo Subclass(IUnhandledExceptionInfo info, string name)
        {
            foreach (IUnhandledExceptionInfo subclassInfo in info.SubclassInfos)
            {
                if (subclassInfo.Name == name)
                {
                    Assert.Same(info, subclassInfo.Parent);
                    return subclassInfo;
                }
            }
            throw new Xunit.Sdk.XunitException(name + " is not a subclass of " + info.QualifiedName);
        }

        private static string SourceLine(ITraceNode node)
        {
            Assert.True(node.HasDebugInfo);
            Assert.True(node.IsSourceFileValid);
            return File.ReadAllLines(node.SourceFilename)[node.LineNumber - 1];
        }

        [Fact]
        public void AddsTheUserAssembliesWithTheirReferencesOnce()
        {
            // Missing.dll is not expected to exist beside the samples; the test expects it to come
            // back as an unresolved entry.
            string missing = Path.Combine(Path.GetDirectoryName(SamplesPath), "Missing.dll");
            using (IExceptionHunterSession fresh = ExceptionHunterSessionFactory.CreateSession())
            {
                List<IPortableExecutable> added = new List<IPortableExecutable>();
                int started = 0;
                int finished = 0;
                // The counters check that one call raises each event once, not once per assembly.
                fresh.AddSessionAssembliesStarted += delegate { started++; };
                fresh.AddSessionAssembliesFinished += delegate { finished++; };
                fresh.Assemblies.AssembliesAdded += delegate(object sender, IndexedPortableExecutableEventArgs e) { added.AddRange(e.Assemblies); };

                // The samples path is given twice, yet the count expects each distinct assembly
                // once. For a samples assembly with 3 references: 2 + 3 = 5, counting the samples,
                // Missing.dll and the references.
                int count = fresh.AddSessionAssembliesAndReferences(new string[] { SamplesPath, missing, SamplesPath });

                Assert.Equal(2 + typeof(Account).Assembly.GetReferencedAssemblies().Length, count);
                // AssembliesAdded reports the same assemblies, in the same order, as the
                // collection holds.
                Assert.Equal(Names(fresh.Assemblies), Names(added));
                Assert.Equal(1, started);
                Assert.Equal(1, finished);
                IPortableExecutable samples = added[0];
                Assert.Equal(SamplesPath, samples.Location);
                Assert.True(samples.IsUserAdded);
                // Adding a user assembly also adds its folder to the search paths.
                Assert.True(fresh.AssemblySearchPaths.Contains(samples.LocationDirectory));
                // added[1] is Missing.dll, listed after the samples; it is unresolved and has no
                // namespaces.
                Assert.Equal(PEStatus.Unresolved, added[1].Status);
                Assert.Empty(added[1].Namespaces);
                Assert.Contains("mscorlib", Names(added));
                // Entries from added[2] on come from references and are not marked user-added.
                Assert.False(added[2].IsUserAdded);

                // Adding an assembly already in the session returns 0.
                Assert.Equal(0, fresh.AddSessionAssembliesAndReferences(new string[] { SamplesPath }));
            }
        }

        [Fact]
        public void ATypeWithAParameterOfAMissingAssemblyListsItsMethods()
        {
            // class Till.Register { int Total(Absent.Money money, int count) { return count; } }
            string path = Path.Combine(Path.Combine(Path.GetTempPath(), "logic-missing-" + Guid.NewGuid().ToString("N")), "Till.dll");
            // A unique folder per run, removed with its contents in the finally block.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (AssemblyDefinition till = AssemblyDefinition.CreateAssembly(new AssemblyNameDefinition("Till", new Version(1, 0)), "Till", ModuleKind.Dll))
            {
                ModuleDefinition module = till.MainModule;
                // Absent.Library is referenced but never written, so Money cannot be resolved.
                AssemblyNameReference absent = new AssemblyNameReference("Absent.Library", new Version(1, 0, 0, 0));
                module.AssemblyReferences.Add(absent);
                TypeDefinition register = new TypeDefinition("Till", "Register", TypeAttributes.Public | TypeAttributes.Class, module.TypeSystem.Object);
                MethodDefinition total = new MethodDefinition("Total", MethodAttributes.Public, module.TypeSystem.Int32);
                total.Parameters.Add(new ParameterDefinition("money", ParameterAttributes.None, new TypeReference("Absent", "Money", module, absent)));
                total.Parameters.Add(new ParameterDefinition("count", ParameterAttributes.None, module.TypeSystem.Int32));
                // In an instance method, argument 0 is this, so ldarg.2 loads count, the second
                // parameter.
                total.Body.GetILProcessor().Emit(OpCodes.Ldarg_2);
                total.Body.GetILProcessor().Emit(OpCodes.Ret);
                register.Methods.Add(total);
                module.Types.Add(register);
                till.Write(path);
            }
            try
            {
                using (IExceptionHunterSession fresh = ExceptionHunterSessionFactory.CreateSession())
                {
                    // As the main window sets it.
                    fresh.EngineSession.AnalysisOptions.AllowMissingDependencies = true;
                    // AllowMissingDependencies is set before the assembly is added, so the type
                    // can still be browsed.
                    fresh.AddSessionAssembliesAndReferences(new string[] { path });
                    IType type = null;
                    foreach (IPortableExecutable pe in fresh.Assemblies)
                    {
                        if (pe.Name == "Till")
                        {
                            type = pe["Till"]["Register"];
                        }
                    }
                    // ToString comes from object, so inherited members are listed along with
                    // Total.
                    Assert.Contains("ToString", Names(type.Methods));
                    // The unresolved parameter type still shows by its short name, Money.
                    Assert.Equal("Total(Money, Int32) : Int32", MethodSignatureFactory.Get().GetShortTruncatedSignatureReturnTypeLast(type["Total"][0]));
                }
            }
            finally
            {
                Directory.Delete(Path.GetDirectoryName(path), true);
            }
        }

        [Fact]
        public void BrowsesNamespacesTypesAndMethodsWithTheirDisplayNames()
        {
            IType account = GetAccount();
            INamespace ns = account.Namespace;
            IPortableExecutable samples = ns.Assembly;
            // Load returns true and leaves the samples in the OKLoaded state.
            Assert.True(samples.Load());
            Assert.Equal(PEStatus.OKLoaded, samples.Status);
            List<string> namespaces = Names(samples.Namespaces);
            Assert.Contains("ZalriLio.Samples.Logic", namespaces);
            // The namespace list must already be in case-insensitive ordinal order, since it is
            // compared with a sorted copy of itself.
            List<string> sorted = new List<string>(namespaces);
            sorted.Sort(StringComparer.OrdinalIgnoreCase);
            Assert.Equal(sorted, namespaces);

            Assert.Equal("ZalriLio.Samples.Logic.Account", account.QualifiedName);
            // Type flags map to C# kind words, as the next three lines show for struct, enum and
            // abstract class.
            Assert.Equal("class", TypeFlagsHelper.GetDisplayString(account.Flags));
            Assert.Equal("struct", TypeFlagsHelper.GetDisplayString(ns["Money"].Flags));
            Assert.Equal("enum", TypeFlagsHelper.GetDisplayString(ns["Currency"].Flags));
            Assert.Equal("abstract class", TypeFlagsHelper.GetDisplayString(ns["Ledger"].Flags));

            // Indexing a type by name yields its overloads, and [0] takes the first.
            IMethod withdraw = account["Withdraw"][0];
            Assert.Same(account, withdraw.Parent);
            Assert.Contains(withdraw, account.Methods);
            Assert.Contains("ToString", Names(account.Methods));
            // The signature lists parameter types by short name, with the return type last.
            Assert.Equal("Withdraw(Int32, ArgumentException) : void", MethodSignatureFactory.Get().GetShortTruncatedSignatureReturnTypeLast(withdraw));
            Assert.Equal("method", Display(withdraw));
            Assert.Equal("static method", Display(account["Open"][0]));
            // Accessors and operators are looked up by their metadata names (.cctor, get_Balance,
            // get_Item, add_Changed, op_Addition) and displayed by their role.
            Assert.Equal("static constructor", Display(account[".cctor"][0]));
            Assert.Equal("property get", Display(account["get_Balance"][0]));
            Assert.Equal("indexer get", Display(account["get_Item"][0]));
            Assert.Equal("event add", Display(account["add_Changed"][0]));
            Assert.Equal("static operator", Display(account["op_Addition"][0]));
        }

        [Fact]
        public void AnalysesAMethodIntoAnExceptionHierarchyWithSourceLines()
        {
            IMethod withdraw = GetAccount()["Withdraw"][0];
            int started = 0;
            int stopped = 0;
            EventHandler<EventArgs> onStarted = delegate { started++; };
            EventHandler<EventArgs> onStopped = delegate { stopped++; };
            // The handlers are detached right after the call because the session is shared with
            // the other tests of the class.
            session.MethodAnalysisStarted += onStarted;
            session.MethodAnalysisStopped += onStopped;
            IUnhandledExceptionInfoCollection exceptions = session.GetUnhandledExceptionsFor(withdraw);
            session.MethodAnalysisStarted -= onStarted;
            session.MethodAnalysisStopped -= onStopped;
            Assert.Equal(1, started);
            Assert.Equal(1, stopped);
            // No analysis object stays current once the analysis has stopped.
            Assert.Null(session.CurrentAnalysisObject);

            // The hierarchy has one root, System.Exception, which is not itself thrown; the thrown
            // classes sit below it.
            IUnhandledExceptionInfo root = Assert.Single(exceptions.Roots);
            Assert.Equal("System.Exception", root.QualifiedName);
            Assert.False(root.IsThrown);
            IUnhandledExceptionInfo system = Subclass(root, "SystemException");
            Assert.False(system.IsThrown);
            IUnhandledExceptionInfo invalid = Subclass(system, "InvalidOperationException");
            Assert.True(invalid.IsThrown);
            // ArgumentException is thrown but not as an exact class, so it may come as a subclass,
            // which the printout below states as "or a subclass".
            Assert.True(invalid.IsExactClass);
            IUnhandledExceptionInfo argument = Subclass(system, "ArgumentException");
            Assert.True(argument.IsThrown);
            Assert.False(argument.IsExactClass);
            // The collection itself contains the thrown InvalidOperationException info, not only
            // its roots.
            Assert.Contains(invalid, exceptions);

            // The single trace starts at the originating line in Withdraw, the call to Debit. Its
            // one child is the throw inside Debit.
            ITraceNode call = Assert.Single(invalid.Traces);
            Assert.True(call.IsOriginatingLine);
            Assert.Same(withdraw, call.Method);
            Assert.Contains("Debit(amount);", SourceLine(call));
            ITraceNode thrower = Assert.Single(call.Children);
            Assert.False(thrower.IsOriginatingLine);
            Assert.Equal("Debit", thrower.Method.Name);
            Assert.Contains("throw new InvalidOperationException", SourceLine(thrower));

            StringWriter printout = new StringWriter();
            // The printout gives each class with its trace count.
            session.PrintExceptionHierarchy(withdraw, exceptions, printout);
            Assert.Contains("System.ArgumentException or a subclass (1 trace(s))", printout.ToString());
        }

        [Fact]
        public void ResolvesEngineObjectsToTheSameModelObjects()
        {
            IType account = GetAccount();
            DotNetObjectResolver resolver = (DotNetObjectResolver)session.ObjectResolver;
            // The engine class and assembly are looked up by the CLR type's names, so the resolver
            // must give back the very objects the browsing model holds.
            IClass cls = session.EngineSession.GetClassWithFullName(typeof(Account).FullName);
            IAssembly assembly = session.EngineSession[typeof(Account).Assembly.FullName];

            Assert.Same(account, resolver[cls]);
            Assert.Same(account["Debit"][0], resolver[cls["Debit"]]);
            Assert.Same(account.Namespace.Assembly, resolver[assembly]);
            // A newly made engine namespace still resolves to the existing model namespace, so
            // matching goes by name and assembly, not by instance.
            Assert.Same(account.Namespace, resolver[new EngineNamespace("ZalriLio.Samples.Logic", assembly)]);
            // A null engine class resolves to null.
            Assert.Null(resolver[(IClass)null]);

            // A type met as a parameter finds its namespace in its own assembly.
            IType argument = new List<IType>(account["Withdraw"][0].ParameterTypes)[1];
            // Withdraw's second parameter is ArgumentException; its namespace is System in
            // mscorlib, not a samples namespace.
            Assert.Equal("System", argument.Namespace.Name);
            Assert.Equal("mscorlib", argument.Namespace.Assembly.Name);
            // Looking the type up through its own namespace gives the same object.
            Assert.Same(argument, argument.Namespace["ArgumentException"]);
        }

        [Fact]
        public void RaisesItsExceptionsForAFailedAndACancelledAnalysis()
        {
            IType account = GetAccount();
            DotNetObjectResolver resolver = (DotNetObjectResolver)session.ObjectResolver;
            IClass cls = session.EngineSession.GetClassWithFullName(typeof(Account).FullName);

            // The engine can't analyse a method it didn't make.
            IMethod foreign = resolver[new ForeignMethod(cls)];
            // ForeignMethod is resolved into a model method, but the engine has no model of it. So
            // the analysis throws MethodAnalysisException with an inner exception.
            MethodAnalysisException failure = Assert.Throws<MethodAnalysisException>(delegate { session.GetUnhandledExceptionsFor(foreign); });
            Assert.NotNull(failure.InnerException);

            // The analysis is held at the session lock until it has been cancelled.
            IMethod withdraw = account["Withdraw"][0];
            ManualResetEvent started = new ManualResetEvent(false);
            ManualResetEvent locked = new ManualResetEvent(false);
            // The handler signals the start, then blocks the analysis thread until the test holds
            // the session lock.
            EventHandler<EventArgs> onStarted = delegate { started.Set(); locked.WaitOne(); };
            Exception caught = null;
            session.MethodAnalysisStarted += onStarted;
            Thread analysis = new Thread(delegate()
            {
                try { session.GetUnhandledExceptionsFor(withdraw); }
                catch (Exception e) { caught = e; }
            });
            analysis.Start();
            // Allows up to 60 s for the analysis thread to raise MethodAnalysisStarted.
            Assert.True(started.WaitOne(60000));
            // Taking the lock before releasing the handler means the analysis cannot finish before
            // it is cancelled.
            session.EngineSession.LockSession();
            try
            {
                locked.Set();
                // Gives the released analysis 300 ms to reach the session lock, where it waits
                // with withdraw as the current analysis object.
                Thread.Sleep(300);
                Assert.Same(withdraw, session.CurrentAnalysisObject);
                // The test expects CancelTasks to return true here. The cancelled analysis then
                // surfaces on its own thread as MethodAnalysisCancelledException once the lock is
                // released.
                Assert.True(session.EngineSession.CancelTasks());
            }
            finally
            {
                // Unlocking in finally lets the analysis thread end even if an assertion fails, so
                // the Join below does not hang.
                session.EngineSession.UnlockSession();
            }
            analysis.Join();
            // Detached after the thread ends, since the session is shared.
            session.MethodAnalysisStarted -= onStarted;
            Assert.IsType<MethodAnalysisCancelledException>(caught);
        }

        [Fact]
        public void ClearingTheAssembliesRaisesTheirRemoval()
        {
            using (IExceptionHunterSession fresh = ExceptionHunterSessionFactory.CreateSession())
            {
                fresh.AddSessionAssembliesAndReferences(new string[] { SamplesPath });
                List<string> before = Names(fresh.Assemblies);
                List<IPortableExecutable> removed = new List<IPortableExecutable>();
                int cleared = 0;
                fresh.Assemblies.AssembliesRemoved += delegate(object sender, IndexedPortableExecutableEventArgs e) { removed.AddRange(e.Assemblies); };
                fresh.Assemblies.AssembliesCleared += delegate { cleared++; };

                // Clear is expected to raise AssembliesRemoved with every assembly, in collection
                // order, and AssembliesCleared once.
                fresh.Assemblies.Clear();

                Assert.Equal(before, Names(removed));
                Assert.Equal(0, fresh.Assemblies.Count);
                Assert.Equal(1, cleared);
            }
        }

        /// <summary>
        /// An engine namespace given only by name and assembly, used for resolver lookups.
        /// </summary>
        private sealed class EngineNamespace : ZalriLio.Exceptions.Engine.INamespace
        {
            private readonly string name;
            private readonly IAssembly assembly;

            public EngineNamespace(string name, IAssembly assembly)
            {
                this.name = name;
                this.assembly = assembly;
            }

            public string NamespaceName { get { return name; } }
            public IAssembly Assembly { get { return assembly; } }
        }

        /// <summary>
        /// A method of a real class that the engine has no model of.
        /// </summary>
        private sealed class ForeignMethod : IClassMethod
        {
            /// <summary>
            /// Gives fixed answers: a public static method named Foreign with no parameters and no
            /// return class, belonging to the given class.
            /// </summary>
            private readonly IClass cls;

            public ForeignMethod(IClass cls)
            {
                this.cls = cls;
            }

            public string Name { get { return "Foreign"; } }
            public AccessModifier Access { get { return AccessModifier.Public; } }
            public IClass Class { get { return cls; } }
            public IClass Returns { get { return null; } }
            /// <summary>
            /// An empty array rather than null, so code that enumerates the parameters gets no
            /// items.
            /// </summary>
            public IEnumerable<IClass> Parameters { get { return new IClass[0]; } }
            public bool IsAbstract { get { return false; } }
            public bool IsStatic { get { return true; } }
            public bool IsGeneric { get { return false; } }
            public bool IsOverride { get { return false; } }
        }
    }
}
