/*
 * Caches, per class type, the methods callable on it, gathered by walking the class and then each
 * superclass in turn. MethodIndex does the walk once. It wraps each method in a MethodAdapter
 * whose parent is the type being indexed, and drops methods that are abstract, not visible from
 * that type, or hidden by an override found lower down. The kept methods are stored both in walk
 * order and grouped by simple name. MethodCache builds an index on first request and keeps it in a
 * CacheDictionary with MaxCapacity 100, with every access made under one lock.
 */
using System;
using C5;
using ZalriLio.ExceptionHunter.Logic;
using ZalriLio.ExceptionHunter.Logic.CecilSPI;
using ZalriLio.Exceptions.Engine;
using INamespace = ZalriLio.ExceptionHunter.Logic.INamespace;

internal class MethodCache {

    #region Inner classes, enums

    private class MethodIndex {
        private readonly IList<IMethod> methodSet;
        private readonly IDictionary<string, IList<IMethod>> methodMap;

        internal MethodIndex(AnalysisSession session, ClassType type) {
            this.methodSet = new ArrayList<IMethod>();
            this.methodMap = new HashDictionary<string, IList<IMethod>>();
            // The walk starts at the type's own class, with one empty set of override signatures
            // shared by the whole walk.
            Initialise(session, type, type.Class, new HashSet<string>());
        }

        private void Initialise(AnalysisSession session, IType type, IClass clazz, ICollection<string> localOverrides) {

            // Ends the recursion after the topmost class, whose Superclass is null.
            if (clazz == null) {
                return;
            }

            // The indexed type's assembly, used below to hide internal members of other
            // assemblies; it is null when the namespace or its assembly is unknown, which turns
            // that check off.
            IPortableExecutable pe = null;
            INamespace ns = type.Namespace;
            if (ns != null) {
                pe = ns.Assembly;
            }

            foreach (IClassMethod cm in clazz.Methods) {
                if (cm.IsAbstract) {
                    continue;
                }
                var method = new MethodAdapter(session, type, cm);
                IType declaringType = method.DeclaringType;
                if (declaringType != null) {
                    // Private members and constructors only count on the type that declares them;
                    // if the declaring type cannot be resolved, all three visibility checks are
                    // skipped.
                    if (method.IsPrivate && declaringType != type ||
                        (method.IsConstructor && declaringType != type)) {
                        continue;
                    }
                    // An internal member inherited from a class in another assembly is hidden, but
                    // only when both assemblies are known.
                    if (method.IsInternal && declaringType != type && pe != null) {
                        INamespace n = declaringType.Namespace;
                        if (n != null) {
                            IPortableExecutable dPe = n.Assembly;
                            if (dPe != null && dPe != pe) {
                                continue;
                            }
                        }
                    }
                }

                // Lets see if we've overrided this in this assembly, if we have
                // and we're not static, lets not consider adding the base instance.
                string signature = MethodSignatureFactory.Get().GetSignatureReturnTypeLast(method);
                // The walk runs from derived to base, so an override is met before what it
                // overrides. Example: B overrides A.M. At B, M is an override not yet recorded, so
                // its signature is added and B.M kept. At A, the non-override M matches, so the
                // signature is removed and A.M dropped. Static methods skip this.
                if (!method.IsStatic) {
                    if (method.IsOverride) {
                        // A second override of the same signature further up the chain is also
                        // dropped, so only the lowest one is kept.
                        if (localOverrides.Contains(signature)) {
                            continue;
                        }
                        ((IExtensible<string>)localOverrides).Add(signature);
                    } else if (localOverrides.Contains(signature)) {
                        // Once we reach the base implementation of an overridden method,
                        // the signature is forgotten and the base method is not added.
                        localOverrides.Remove(signature);
                        continue;
                    }
                }
                // Each kept method goes into the ordered list and also under its simple name, so
                // overloads share one list.
                methodSet.Add(method);
                string name = cm.Name;
                IList<IMethod> col;
                methodMap.Find(name, out col);
                if (null == col) {
                    col = new ArrayList<IMethod>();
                    methodMap.Add(name, col);
                }
                col.Add(method);
            }

            // The recursive call keeps the indexed type as parent, so every adapter reports that
            // type even for inherited methods.
            Initialise(session, type, clazz.Superclass, localOverrides);
        }

        internal IList<IMethod> GetMethodSet() {
            return this.methodSet;
        }

        internal IDictionary<string, IList<IMethod>> GetMethodMap() {
            return this.methodMap;
        }

    }

    #endregion

    #region Members

    private readonly AnalysisSession session;
    private readonly CacheDictionary<ClassType, MethodIndex> cache;
    private readonly object syncRoot;

    #endregion

    #region Constructor

    internal MethodCache(AnalysisSession session) {
        this.syncRoot = new object();
        if (null == session) {
            throw new ArgumentNullException("session",
                DotNetMethodCacheMessages.Err_NullSession);
        }
        this.session = session;
        this.cache = new CacheDictionary<ClassType, MethodIndex>();
        this.cache.MaxCapacity = 100;
    }

    #endregion

    #region Lookups

    private MethodIndex GetIndex(ClassType type) {
        // One lock guards both lookup and build, so two threads asking for the same type get a
        // single index; GetMethods and FindMethods re-enter this lock, which Monitor allows.
        lock (this.syncRoot) {
            MethodIndex value;
            cache.TryGetValue(type, out value);
            if (null == value) {
                value = new MethodIndex(this.session, type);
                cache.Add(type, value);
            }
            return value;
        }
    }

    internal IList<IMethod> GetMethods(ClassType type) {
        lock (this.syncRoot) {
            // Returns the index's own list, not a copy, so changing it changes what later callers
            // see.
            return GetIndex(type).GetMethodSet();
        }
    }

    internal IList<IMethod> FindMethods(ClassType type, string symbol) {
        lock (this.syncRoot) {
            IList<IMethod> methods;
            GetIndex(type).GetMethodMap().Find(symbol, out methods);
            // An unknown name yields a new empty list rather than null.
            return (null == methods) ? new ArrayList<IMethod>(0) : methods;
        }
    }

    #endregion
}
