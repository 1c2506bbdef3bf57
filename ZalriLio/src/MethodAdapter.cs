/*
 * Wraps a method read from an assembly, an IClassMethod, as the explorer's IMethod. The
 * constructor works everything out up front through the session's TypeResolver: parameter types,
 * return type, name-based kind flags, access flags, abstractness and finally the declaring type.
 * The properties only read those stored results. MethodCache creates one adapter per method it
 * finds while walking a type and its superclasses, and passes the walked type as parent. Kind and
 * access tests delegate to MethodFlagsHelper and AccessFlagsHelper over the two flag fields.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using log4net;
using ZalriLio.ExceptionHunter.Logic;
using ZalriLio.ExceptionHunter.Logic.CecilSPI;
using ZalriLio.Exceptions.Engine;
using ZalriLio.Util;

//   Description
//    
//    Represents a Common Language Infrastructure method in a portable executable (e.g. an assembly)
//    The method is
//    - a property get method or
//    - a property set method or
//    - a constructor or
//    - a destructor or
//    - an event add method or
//    - an event remove method or
//    - an operator overload
//

internal class MethodAdapter : IMethod {

    #region Private Constants

    private static readonly ILog log = LogService.GetLogger(typeof(MethodAdapter));

    #endregion

    #region Private Members

    private readonly AnalysisSession _session;
    /// <summary>
    /// The type the method is shown on; the constructor does not check it, so it may be null.
    /// </summary>
    private readonly IType _parent;
    private readonly IType _declaringType; // may be different than _parent (if we're being passed a type's superclass' method)
    /// <summary>
    /// Filled once in the constructor with one entry per parameter in declaration order; a
    /// parameter the resolver cannot map becomes a ClassBackedType rather than a gap, so the count
    /// always matches the method.
    /// </summary>
    private IList<IType> _parameterTypes; // list of types: placeholder entries if they aren't known!
    /// <summary>
    /// Null means the wrapped method has no return class, which is exactly what IsVoid tests.
    /// </summary>
    private IType _returnType;
    private readonly IClassMethod _method;
    /// <summary>
    /// -1 until ParameterCount first counts the parameters.
    /// </summary>
    private int _parameterCount;
    /// <summary>
    /// Kind bits taken from the method's name and shape; no bits for an ordinary method.
    /// </summary>
    private MethodFlags methodFlags;
    /// <summary>
    /// Both flag fields are built with |=, so a bit set by one step survives later ones, e.g.
    /// Static set for .cctor is kept when DeriveAccess runs.
    /// </summary>
    private AccessFlags accessFlags;
    private bool fIsAbstract = false;

    #endregion

    #region Constructors

    /// <summary>
    /// Creates an IMethod wrapper around a class method.
    /// </summary>
    /// <param name="session">The session.</param>
    /// <param name="parent">The parent.</param>
    /// <param name="method">The method.</param>
    internal MethodAdapter(AnalysisSession session, IType parent, IClassMethod method) {
        this._parameterCount = -1;
        //
        // Basic validation
        //
        if (null == session) {
            throw new ArgumentNullException("session",
                DotNetMethodMessages.NullSessionMessage);
        }
        if (null == method) {
            throw new ArgumentNullException("method",
                DotNetMethodMessages.Err_NullMethod);
        }
        //
        // Argument assignment 
        //
        this._session = session;
        this._parent = parent;
        this._method = method;
        //
        // Handling of method and access flags
        //
        this.DeriveParameterTypes();
        // Parameter and return types must be derived first, because DeriveMethodType reads IsVoid
        // and ParameterTypes.
        this.DeriveReturnType();

        // Derive the method state flags
        DeriveMethodType();

        // Derive the access level
        DeriveAccess();

        // Derive the declaration state
        DeriveDeclarationState();

        // Derive the type the method is declared on.
        var resolver = this._session.GetResolver();
        // The class that actually declares the wrapped method, which differs from parent when the
        // method was found on a superclass.
        this._declaringType = resolver.GetIType(this._method.Class);
    }
    #endregion

    #region Derivation of method state

    /// <summary>
    /// Derives the method type.
    /// </summary>
    private void DeriveMethodType() {
        // A method without a name gets no kind flags.
        string name = this.Name;
        if (null == name) {
            return;
        }
        // A void method can be a constructor, setter or event accessor, and a non-void one only a
        // getter or operator, so e.g. a non-void set_X stays unflagged.
        if (this.IsVoid) {
            switch (name) {
                // .ctor and .cctor both count as constructors; .cctor is also marked static in the
                // access flags.
                case ".ctor":
                    methodFlags |= MethodFlags.Constructor;
                    break;
                case ".cctor":
                    methodFlags |= MethodFlags.Constructor;
                    accessFlags |= AccessFlags.Static;
                    break;
                default:
                    // Any of set_, remove_ or add_
                    if (name.StartsWith("set_")) {
                        // A setter takes the value as its last parameter, so more than one
                        // parameter means index arguments: set_Item(int, string) has 2 and is
                        // Indexer|Set, while set_Name(string) has 1 and is Property|Set.
                        methodFlags |= this.ParameterTypes.Count() > 1 ? MethodFlags.Indexer : MethodFlags.Property;
                        methodFlags |= MethodFlags.Set;
                        break;
                    }
                    if (name.StartsWith("add_")) {
                        methodFlags |= MethodFlags.EventAdd;
                        break;
                    }
                    if (name.StartsWith("remove_")) {
                        methodFlags |= MethodFlags.EventRemove;
                        break;
                    }
                    break;
            }
        } else {
            // Any of get_ or operator_
            if (name.StartsWith("get_")) {
                // A getter has no value parameter, so any parameter makes it an indexer:
                // get_Item(int) is Indexer|Get, while get_Name() is Property|Get.
                methodFlags |= this.ParameterTypes.Any() ? MethodFlags.Indexer : MethodFlags.Property;
                methodFlags |= MethodFlags.Get;
            } else if (name.StartsWith("op_")) {
                methodFlags |= MethodFlags.OperatorOverload;
            }
        }
    }

    /// <summary>
    /// Derives the access level.
    /// </summary>
    private void DeriveAccess() {
        // The explicit cast needs the wrapped method to implement IModifiers as well, or it
        // throws; the result is ORed into any Static bit already set for .cctor.
        this.accessFlags |= AccessFlagsHelper.GetAccessFlags((IModifiers)this._method);
        // Either source can set the Static bit, so IsStatic is true if either the name or the
        // wrapped method says so.
        if (this._method.IsStatic) {
            this.accessFlags |= AccessFlags.Static;
        }
    }

    /// <summary>
    /// Derives any abstractness due to overrides.
    /// </summary>
    private void DeriveDeclarationState() {
        // An explicitly abstract method is abstract no matter which type it is shown on.
        if (this._method != null && this._method.IsAbstract) {
            // If a method is explicitly declared as abstract, this overrides any other considerations.
            fIsAbstract = true;
        } else {
            IType declaringType = this.DeclaringType;
            // Otherwise the method counts as abstract only when parent and declaring type are both
            // non-null, both interfaces, and share one qualified name; any null gives false.
            fIsAbstract = null != this._parent
                && null != declaringType
                && this._parent.IsInterface && declaringType.IsInterface
                && this._parent.QualifiedName == declaringType.QualifiedName;
        }
    }

    /// <summary>
    /// Derives the parameter types of the method.
    /// </summary>
    private void DeriveParameterTypes() {
        // The check means the log strings are only built when debug logging is on.
        if (log.IsDebugEnabled) {
            string name = this.Name;
            string declaringType = (null == this.DeclaringType) ? "(unknown declaring type)" : this.DeclaringType.QualifiedName;
            log.Debug(String.Format("get_ParameterTypes for '{0}' on '{1}'", name, declaringType));
        }

        IList<IType> parameterTypes = new List<IType>();

        TypeResolver resolver = this._session.GetResolver();
        // Each parameter class is resolved through the session's resolver, and the results keep
        // parameter order.
        foreach (IClass parameter in this._method.Parameters) {
            IType iType = resolver.GetIType(parameter);
            if (null != iType) {
                if (log.IsDebugEnabled) {
                    log.Debug(String.Format("Found parameter type '{0}'", iType.QualifiedName));
                }
                parameterTypes.Add(iType);
            } else {
                // An unresolved parameter is wrapped directly, so BuildParameterTypeList and
                // ParameterCount still see one entry per parameter.
                parameterTypes.Add(new ClassBackedType(parameter));
                if (log.IsDebugEnabled) {
                    log.Debug(String.Format("Can't find or create type for parameter of type '{0}'", parameter.FullName));
                }
            }
        }
        _parameterTypes = parameterTypes;
    }

    /// <summary>
    /// Derives the return type of the method.
    /// </summary>
    private void DeriveReturnType() {
        IClass returnClass = this._method.Returns;
        // No return class is stored as null, which makes IsVoid true.
        if (null == returnClass) {
            this._returnType = null;
            return;
        }
        IType returnType = this._session.GetResolver().GetIType(returnClass);
        // A return class the resolver cannot map still yields a ClassBackedType, so such a method
        // is not void.
        this._returnType = returnType ?? new ClassBackedType(returnClass);
    }

    #endregion

    #region IMethod

    /// <summary>
    /// The wrapped class method.
    /// </summary>
    internal IClassMethod ClassMethod {
        [DebuggerStepThrough]
        get {
            return _method;
        }
    }

    /// <see cref="IMethod.Name" />
    public string Name {
        [DebuggerStepThrough]
        get {
            return _method.Name;
        }
    }

    /// <see cref="IMethod.Parent" />
    public IType Parent {
        [DebuggerStepThrough]
        get {
            return _parent;
        }
    }

    /// <see cref="IMethod.DeclaringType" />
    public IType DeclaringType {
        [DebuggerStepThrough]
        get {
            return this._declaringType;
        }
    }

    /// <see cref="IMethod.ReturnType" />
    public IType ReturnType {
        [DebuggerStepThrough]
        get {
            return this._returnType;
        }
    }

    /// <see cref="IMethod.ParameterCount" />
    public int ParameterCount {
        [DebuggerStepThrough]
        get {
            // Counted once from the stored list and then cached; the list is fixed in the
            // constructor, so the cached value stays correct.
            if (_parameterCount < 0) {
                _parameterCount = 0;
                foreach (IType type in this.ParameterTypes) {
                    _parameterCount++;
                }
            }
            return _parameterCount;

        }
    }

    /// <see cref="IMethod.ParameterTypes" />
    public IEnumerable<IType> ParameterTypes {
        [DebuggerStepThrough]
        get {
            return _parameterTypes;
        }
    }

    /// <see cref="IMethod.IsVoid" />
    public bool IsVoid {
        [DebuggerStepThrough]
        get {
            // Void means no return class at all; an unresolved return type does not count as void.
            return (null == this.ReturnType);
        }
    }

    /// <see cref="IMethod.MethodFlags" />
    public MethodFlags MethodFlags {
        [DebuggerStepThrough]
        get {
            return this.methodFlags;
        }
    }

    /// <see cref="IMethod.IsOverride" />
    public bool IsOverride {
        [DebuggerStepThrough]
        get {
            return this._method.IsOverride;
        }
    }

    /// <see cref="IMethod.IsAbstract" />
    public bool IsAbstract {
        [DebuggerStepThrough]
        get {
            return this.fIsAbstract;
        }
    }

    /// <see cref="IMethod.IsConstructor" />;
    public bool IsConstructor {
        [DebuggerStepThrough]
        get {
            return MethodFlagsHelper.IsConstructor(this.methodFlags);
        }
    }

    /// <see cref="IMethod.IsProperty" />;
    public bool IsProperty {
        [DebuggerStepThrough]
        get {
            return MethodFlagsHelper.IsProperty(this.methodFlags);
        }
    }

    /// <see cref="IMethod.IsIndexer" />;
    public bool IsIndexer {
        [DebuggerStepThrough]
        get {
            return MethodFlagsHelper.IsIndexer(this.methodFlags);
        }
    }

    /// <see cref="IMethod.IsGetter" />;
    public bool IsGetter {
        [DebuggerStepThrough]
        get {
            return MethodFlagsHelper.IsGet(this.methodFlags);
        }
    }

    /// <see cref="IMethod.IsSetter" />;
    public bool IsSetter {
        [DebuggerStepThrough]
        get {
            return MethodFlagsHelper.IsSet(this.methodFlags);
        }
    }

    /// <see cref="IMethod.IsEventAdd" />
    public bool IsEventAdd {
        [DebuggerStepThrough]
        get {
            return MethodFlagsHelper.IsEventAdd(this.methodFlags);
        }
    }

    /// <see cref="IMethod.IsEventRemove" />
    public bool IsEventRemove {
        [DebuggerStepThrough]
        get {
            return MethodFlagsHelper.IsEventRemove(this.methodFlags);
        }
    }

    /// <see cref="IMethod.IsOperatorOverload" />
    public bool IsOperatorOverload {
        [DebuggerStepThrough]
        get {
            return MethodFlagsHelper.IsOperatorOverload(this.methodFlags);
        }
    }

    /// <see cref="IMethod.AccessFlags" />
    public AccessFlags AccessFlags {
        [DebuggerStepThrough]
        get {
            return this.accessFlags;
        }
    }

    /// <see cref="IMethod.IsPublic" />
    public bool IsPublic {
        [DebuggerStepThrough]
        get {
            return AccessFlagsHelper.IsPublic(this.accessFlags);
        }
    }

    /// <see cref="IMethod.IsProtected" />
    public bool IsProtected {
        [DebuggerStepThrough]
        get {
            return AccessFlagsHelper.IsProtected(this.accessFlags);
        }
    }

    /// <see cref="IMethod.IsInternal" />
    public bool IsInternal {
        [DebuggerStepThrough]
        get {
            return AccessFlagsHelper.IsInternal(this.accessFlags);
        }
    }

    /// <see cref="IMethod.IsInternalProtected" />
    public bool IsInternalProtected {
        [DebuggerStepThrough]
        get {
            return AccessFlagsHelper.IsInternalProtected(this.accessFlags);
        }
    }

    /// <see cref="IMethod.IsPrivate" />
    public bool IsPrivate {
        [DebuggerStepThrough]
        get {
            return AccessFlagsHelper.IsPrivate(this.accessFlags);
        }
    }

    /// <see cref="IMethod.IsStatic" />
    public bool IsStatic {
        [DebuggerStepThrough]
        get {
            // Reads the combined access flags, so it is true for .cctor even if the wrapped method
            // does not report itself static.
            return AccessFlagsHelper.IsStatic(this.accessFlags);
        }
    }

    #endregion

    #region Overrides

    /// <summary>
    /// Joins the parameters' qualified names with ", "; with no parameters the result is an empty
    /// string.
    /// </summary>
    private string BuildParameterTypeList() {
        var signature = new StringBuilder();
        var count = 0;
        foreach (IType type in ParameterTypes) {
            if (count > 0) {
                signature.Append(", ");
            }
            signature.Append(type.QualifiedName);
            count++;
        }

        return signature.ToString();
    }

    private void BracedConditionalParameterTypeList(StringBuilder output) {
        var list = this.BuildParameterTypeList();
        // The list is padded with spaces only when it is non-empty, so no parameters give "()" or
        // "Item[]" with nothing inside.
        if (list.Length > 0) {
            output.Append(' ');
            output.Append(list);
            output.Append(' ');
        }
    }

    public override string ToString() {
        StringBuilder output = new StringBuilder();
        // Indexers always print as Item[...] whatever their accessor name, and properties print
        // just the accessor name, e.g. get_Name. Any other method prints its name and parameters,
        // e.g. Foo with parameters A and B gives "Foo( A, B )".
        if (IsIndexer) {
            output.Append("Item[");
            BracedConditionalParameterTypeList(output);
            output.Append("]");
        } else {
            if (IsProperty) {
                output.Append(this.Name);
            } else {
                output.Append(this.Name);
                output.Append('(');
                BracedConditionalParameterTypeList(output);
                output.Append(')');
            }
        }
        return output.ToString();
    }

    #endregion
}
