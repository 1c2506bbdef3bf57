/*
 * Saves analysis results per assembly to a binary cache file and loads them back into a method
 * provider. SavePrecomputed keeps only signatures and results whose types all come from the
 * method's own assembly or the core assembly, turns them into serializable keys and entries, and
 * writes one file per assembly. LoadPrecomputed reads each file back after checking the stored
 * assembly name and last write time, resolves keys to live types and methods, and feeds values and
 * exceptions into the provider. Exceptions raised through calls into other methods are linked only
 * after every file has loaded. The two intern tables are instance state shared by all Intern
 * calls.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using ZalriLio.Exceptions;
using ZalriLio.Exceptions.Engine;
using ZalriLio.Exceptions.Strings;

internal sealed partial class SignatureCache
{
	/// <summary>
	/// Intern tables: each maps a key to the first equal instance seen, so equal keys built through
	/// this cache share one object.
	/// </summary>
	private readonly Dictionary<TypeKey, TypeKey> typeKeys;
	private readonly Dictionary<IControlFlowState, IControlFlowState> valueSets;

	public SignatureCache()
	{
		typeKeys = new Dictionary<TypeKey, TypeKey>();
		valueSets = new Dictionary<IControlFlowState, IControlFlowState>();
	}

	/// <summary>
	/// Returns the stored instance equal to key, storing key itself the first time; a second equal
	/// TypeKey gets the first one back.
	/// </summary>
	private TypeKey Intern(TypeKey key)
	{
		TypeKey interned;
		if (!typeKeys.TryGetValue(key, out interned))
		{
			interned = typeKeys[key] = key;
		}
		return interned;
	}

	private IControlFlowState Intern(IControlFlowState valueSet)
	{
		IControlFlowState interned;
		if (!valueSets.TryGetValue(valueSet, out interned))
		{
			interned = valueSets[valueSet] = valueSet;
		}
		return interned;
	}

	/// <summary>
	/// Only classes from the analyzed assembly or the resolver's core assembly qualify, and for a
	/// generic instance each type argument must qualify too, so a generic list over a class from a
	/// third assembly is rejected. Rejecting non-IClass types also keeps the IClass casts in
	/// MethodKey valid.
	/// </summary>
	private static bool IsStorable(IType type, ITypeResolver resolver, string assemblyName)
	{
		IClass cls = type as IClass;
		if (cls == null)
		{
			return false;
		}

		if (cls.AssemblyName != assemblyName && cls.AssemblyName != resolver.CoreAssembly)
		{
			return false;
		}

		IGenericInstance2<IType> genericInstance = type as IGenericInstance2<IType>;
		if (genericInstance != null)
		{
			foreach (IType typeParameter in genericInstance.TypeParameters)
			{
				if (!IsStorable(typeParameter, resolver, assemblyName))
				{
					return false;
				}
			}
		}
		return true;
	}

	/// <summary>
	/// A null value set counts as storable. With finite types each possible type is checked;
	/// otherwise the base type and every interface are.
	/// </summary>
	private static bool IsStorable(IValueSet values, ITypeResolver resolver, string assemblyName)
	{
		if (values == null)
		{
			return true;
		}

		if (values.FiniteTypes)
		{
			foreach (IType possibleType in values.GetPossibleTypes(null))
			{
				if (!IsStorable(possibleType, resolver, assemblyName))
				{
					return false;
				}
			}
		}
		else
		{
			if (!IsStorable(values.BaseType, resolver, assemblyName))
			{
				return false;
			}

			foreach (IType implementedInterface in values.Interfaces)
			{
				if (!IsStorable(implementedInterface, resolver, assemblyName))
				{
					return false;
				}
			}
		}
		return true;
	}

	/// <summary>
	/// A signature qualifies only when its method is not recorded in ExceptionCache, its owner
	/// values, declaring type, return type when present, parameter types and argument values all
	/// qualify, and the method is not a GenericMethodInstance.
	/// </summary>
	private static bool IsStorable(IMethodSignature signature, ITypeResolver resolver, string assemblyName)
	{
		if (ExceptionCache.GetInstance().IsRecorded(signature.GetMethod()))
		{
			return false;
		}

		if (!IsStorable(signature.GetOwnerValue(), resolver, assemblyName))
		{
			return false;
		}

		if (!IsStorable(signature.GetMethod().MemberOf, resolver, assemblyName))
		{
			return false;
		}

		if (signature.GetMethod().ReturnType != null && !IsStorable(signature.GetMethod().ReturnType, resolver, assemblyName))
		{
			return false;
		}

		foreach (IVariable parameter in signature.GetMethod().Parameters)
		{
			if (!IsStorable(parameter.BaseType, resolver, assemblyName))
			{
				return false;
			}
		}

		foreach (IValueSet argument in signature.GetArgumentValues())
		{
			if (!IsStorable(argument, resolver, assemblyName))
			{
				return false;
			}
		}

		if (signature.GetMethod() is GenericMethodInstance)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Mirrors ExceptionNode: sources with no method or the same method are checked recursively as
	/// nested exceptions, and sources from other methods are checked as signatures because only
	/// their MethodKey is saved.
	/// </summary>
	private static bool IsStorable(ExceptionValue exception, ITypeResolver resolver, string assemblyName)
	{
		if (!IsStorable(exception.ThrownValues, resolver, assemblyName))
		{
			return false;
		}

		if (exception.Sources != null)
		{
			foreach (ExceptionValue source in exception.Sources)
			{
				if (source.GetMethod() == null || source.GetMethod().Equals(exception.GetMethod()))
				{
					if (!IsStorable(source, resolver, assemblyName))
					{
						return false;
					}
				}
				else if (!IsStorable(source.GetMethod(), resolver, assemblyName))
				{
					return false;
				}
			}
		}
		return true;
	}

	/// <summary>
	/// Null information is rejected, while null return values, by-reference values or exceptions
	/// are simply skipped.
	/// </summary>
	private static bool IsStorable(IReturnInformation information, ITypeResolver resolver, string assemblyName)
	{
		if (information == null)
		{
			return false;
		}

		if (information.ReturnValues != null && !IsStorable(information.ReturnValues, resolver, assemblyName))
		{
			return false;
		}

		if (information.ValuesReturnByReference != null)
		{
			foreach (IValueSet value in information.ValuesReturnByReference)
			{
				if (!IsStorable(value, resolver, assemblyName))
				{
					return false;
				}
			}
		}

		if (information.Exceptions != null)
		{
			foreach (ExceptionValue exception in information.Exceptions)
			{
				if (!IsStorable(exception, resolver, assemblyName))
				{
					return false;
				}
			}
		}
		return true;
	}

	private static IType ResolveType(TypeKey key, ITypeResolver resolver)
	{
		if (key == null)
		{
			throw new ArgumentNullException("type", string.Format(ExceptionMessages.TypeKeyNull()));
		}

		// Looks the type up by full name and assembly name; a null result becomes a
		// TypeNotFoundException naming both.
		IType type = resolver.TypeWithName(key.fullName, key.assemblyName);
		if (type == null)
		{
			throw new TypeNotFoundException(string.Format(ExceptionMessages.TypeNotFound(), key.fullName, key.assemblyName));
		}
		return type;
	}

	private static IMethodSignature ResolveSignature(MethodKey key, IAssemblyContext context)
	{
		IMethodReference method = null;
		// Every stored type is resolved before the search, so an unresolvable declaring, return or
		// parameter type throws here.
		IType declaringType = ResolveType(key.declaringType, context);
		IType returnType = key.returnType != null ? ResolveType(key.returnType, context) : null;

		List<IType> parameterTypes = new List<IType>();
		foreach (TypeKey parameterType in key.parameterTypes)
		{
			parameterTypes.Add(ResolveType(parameterType, context));
		}

		// A candidate matches on name, return type (null matches only null) and each parameter's
		// base type in order; if several match, the last one is kept.
		foreach (IMethodReference candidate in declaringType.Methods)
		{
			if (candidate.Name != key.name)
			{
				continue;
			}

			if (returnType != null && !returnType.Equals(candidate.ReturnType))
			{
				continue;
			}

			if (returnType == null && candidate.ReturnType != null)
			{
				continue;
			}

			List<IVariable> parameters = new List<IVariable>(candidate.Parameters);
			if (parameters.Count != parameterTypes.Count)
			{
				continue;
			}

			bool matches = true;
			for (int index = 0; index < parameters.Count; index++)
			{
				if (!parameters[index].BaseType.Equals(parameterTypes[index]))
				{
					matches = false;
					break;
				}
			}

			if (matches)
			{
				method = candidate;
			}
		}

		if (method == null)
		{
			throw new MethodNotFoundException(ExceptionMessages.MethodNotFound());
		}

		// Owner and argument values are rebuilt only after the method is found; a null argument
		// list gives an empty one.
		IValueSet ownerValues = ResolveValueSet(key.ownerValues, context);
		List<IValueSet> argumentValues = new List<IValueSet>();
		if (key.argumentValues != null)
		{
			foreach (IControlFlowState argument in key.argumentValues)
			{
				argumentValues.Add(ResolveValueSet(argument, context));
			}
		}
		return IMethodSignature.Create(method, ownerValues, argumentValues, context.GetTypeProvider());
	}

	/// <summary>
	/// Rebuilds one saved exception tree for the method. Nested nodes become ExceptionValues of the
	/// same method; each child key becomes a call ExceptionValue without sources, added to
	/// pendingCalls so LoadPrecomputed can fill its sources once every cache file has loaded.
	/// </summary>
	private static ExceptionValue RebuildException(IMethodSignature method, ExceptionNode node, IAssemblyContext context, List<ExceptionValue> pendingCalls)
	{
		// Only a non-negative sequence number gets a throw point, so the -2147483647 that
		// ExceptionNode keeps when ThrownBy is null comes back as a null throw point.
		ICodePoint throwPoint = node.sequenceNumber >= 0 ? new ThrowingStep(node.sequenceNumber) : null;
		IValueSet value = ResolveValueSet(node.valueSet, context);
		ExceptionValue exception = new ExceptionValue(value, method, throwPoint);

		List<ExceptionValue> sources = new List<ExceptionValue>();
		if (node.childNodes != null)
		{
			foreach (ExceptionNode child in node.childNodes)
			{
				sources.Add(RebuildException(method, child, context, pendingCalls));
			}
		}

		if (node.childKeys != null)
		{
			foreach (MethodKey childKey in node.childKeys)
			{
				IMethodSignature callee = ResolveSignature(childKey, context);
				ExceptionValue call = new ExceptionValue(callee, value, (IEnumerable<ExceptionValue>)null);
				sources.Add(call);
				pendingCalls.Add(call);
			}
		}

		// Sources are set only when there is at least one.
		if (sources.Count > 0)
		{
			exception.SetSourceExceptions(sources);
		}
		return exception;
	}

	public void SavePrecomputed(IMethodProvider2 provider, IAssemblyContext context)
	{
		// Entries are grouped by the assembly that declares the method's class, one dictionary and
		// one file per assembly.
		Dictionary<string, Dictionary<MethodKey, ReturnInformationEntry>> entriesByAssembly = new Dictionary<string, Dictionary<MethodKey, ReturnInformationEntry>>();

		foreach (IMethodSignature signature in provider.GetAnalyzedSignatures())
		{
			IMethodReference method = signature.GetMethod();
			IClassMethod classMethod = method as IClassMethod;
			// Methods not declared in a class are skipped.
			if (classMethod == null)
			{
				continue;
			}

			string assemblyName = classMethod.Class.AssemblyName;
			if (!IsStorable(signature, context, assemblyName))
			{
				continue;
			}

			IReturnInformation information = provider.GetReturnInformationForMethod(signature);
			if (!IsStorable(information, context, assemblyName))
			{
				continue;
			}

			Dictionary<MethodKey, ReturnInformationEntry> entries;
			if (!entriesByAssembly.TryGetValue(assemblyName, out entries))
			{
				entries = entriesByAssembly[assemblyName] = new Dictionary<MethodKey, ReturnInformationEntry>();
			}

			// A later signature with an equal MethodKey replaces the earlier entry.
			MethodKey key = new MethodKey(signature, this);
			ReturnInformationEntry entry = new ReturnInformationEntry(information, this);
			entries[key] = entry;
		}

		foreach (string assemblyName in entriesByAssembly.Keys)
		{
			// No cache path means this assembly is not written.
			string cachePath = CacheLocator.GetCachePath(assemblyName, "precomputed", "Precomputed");
			if (string.IsNullOrEmpty(cachePath))
			{
				continue;
			}

			// The catches below cover this assembly's write only, so a failure still leaves the
			// remaining assemblies to be written.
			try
			{
				using (Stream stream = new FileStream(cachePath, FileMode.Create, FileAccess.Write))
				{
					bool written = false;
					try
					{
						BinaryFormatter formatter = new BinaryFormatter();
						string assemblyPath = context.GetAssemblyPath(assemblyName);
						// Without an assembly path the time is stored as null, and LoadPrecomputed
						// skips any file whose stored time is not a DateTime.
						object lastWriteTime = null;
						if (assemblyPath != null)
						{
							FileInfo assemblyFile = new FileInfo(assemblyPath);
							lastWriteTime = assemblyFile.LastWriteTime;
						}

						// The file holds three serialized objects in this order: assembly name,
						// last write time, entries; LoadPrecomputed reads them back in the same
						// order.
						formatter.Serialize(stream, assemblyName);
						formatter.Serialize(stream, lastWriteTime);
						formatter.Serialize(stream, entriesByAssembly[assemblyName]);
						written = true;
					}
					finally
					{
						stream.Close();
						// If serialization did not finish, the partial file is deleted; errors
						// from the delete are ignored.
						if (!written)
						{
							try
							{
								File.Delete(cachePath);
							}
							catch
							{
							}
						}
					}
				}
			}
			catch (SerializationException)
			{
			}
			catch (IOException)
			{
			}
			catch (UnauthorizedAccessException)
			{
			}
			catch (AccessViolationException)
			{
			}
		}
	}

	public void LoadPrecomputed(IEnumerable<string> assemblyNames, IMethodProvider2 provider, IAssemblyContext context)
	{
		// Call exceptions created while rebuilding, whose sources are filled in after all files
		// are read.
		List<ExceptionValue> pendingCalls = new List<ExceptionValue>();

		foreach (string assemblyName in assemblyNames)
		{
			string cachePath = CacheLocator.GetCachePath(assemblyName, "precomputed", "Precomputed");
			if (string.IsNullOrEmpty(cachePath) || !File.Exists(cachePath))
			{
				continue;
			}

			try
			{
				// A cache is used only when the assembly file can be located, since its last write
				// time must match the stored one.
				string assemblyPath = context.GetAssemblyPath(assemblyName);
				if (string.IsNullOrEmpty(assemblyPath))
				{
					continue;
				}

				FileInfo assemblyFile = new FileInfo(assemblyPath);
				DateTime lastWriteTime = assemblyFile.LastWriteTime;

				using (Stream stream = new FileStream(cachePath, FileMode.Open, FileAccess.Read))
				{
					BinaryFormatter formatter = new BinaryFormatter();
					// The binder limits which types the formatter will construct; a refused type
					// raises SerializationException, which skips this assembly.
					formatter.Binder = new PrecomputedBinder();
					string storedName = formatter.Deserialize(stream) as string;
					DateTime? storedTime = formatter.Deserialize(stream) as DateTime?;
					if (storedName == null || !storedTime.HasValue)
					{
						continue;
					}

					// A different name or a changed assembly timestamp makes the file stale, and
					// it is ignored.
					if (storedName != assemblyName || !storedTime.Value.Equals(lastWriteTime))
					{
						continue;
					}

					Dictionary<MethodKey, ReturnInformationEntry> entries = formatter.Deserialize(stream) as Dictionary<MethodKey, ReturnInformationEntry>;
					if (entries == null)
					{
						continue;
					}

					foreach (KeyValuePair<MethodKey, ReturnInformationEntry> pair in entries)
					{
						// A MethodNotFoundException drops just this entry; values already set for
						// earlier entries stay in the provider.
						try
						{
							IMethodSignature signature = ResolveSignature(pair.Key, context);

							if (pair.Value.returnValues != null)
							{
								provider.SetReturnValues(ResolveValueSet(pair.Value.returnValues, context), signature.GetMethod(), signature.GetOwnerValue(), signature.GetArgumentValues());
							}

							// By-reference values are set only when the list is non-empty, and
							// exceptions only when at least one was rebuilt.
							if (pair.Value.valuesByReference != null && pair.Value.valuesByReference.Count > 0)
							{
								List<IValueSet> valuesByReference = new List<IValueSet>();
								foreach (IControlFlowState valueSet in pair.Value.valuesByReference)
								{
									valuesByReference.Add(ResolveValueSet(valueSet, context));
								}
								provider.SetValuesReturnedByReference(valuesByReference, signature.GetMethod(), signature.GetOwnerValue(), signature.GetArgumentValues());
							}

							if (pair.Value.exceptionNodes != null)
							{
								List<ExceptionValue> exceptions = new List<ExceptionValue>();
								foreach (ExceptionNode node in pair.Value.exceptionNodes)
								{
									exceptions.Add(RebuildException(signature, node, context, pendingCalls));
								}

								if (exceptions.Count > 0)
								{
									provider.SetExceptions(exceptions, signature.GetMethod(), signature.GetOwnerValue(), signature.GetArgumentValues());
								}
							}
						}
						catch (MethodNotFoundException)
						{
						}
					}
				}
			}
			catch (IOException)
			{
			}
			catch (UnauthorizedAccessException)
			{
			}
			catch (SerializationException)
			{
			}
		}

		// Runs after every assembly has loaded, so a callee's exceptions are found even when its
		// entry came from another file; a callee with no exceptions leaves its call without
		// sources.
		foreach (ExceptionValue call in pendingCalls)
		{
			IReturnInformation information = provider.GetReturnInformationForMethod(call.GetMethod());
			if (information.Exceptions == null)
			{
				continue;
			}

			List<ExceptionValue> exceptions = new List<ExceptionValue>(information.Exceptions);
			if (exceptions.Count == 1 && exceptions[0].GetMethod().Equals(call.GetMethod()) && exceptions[0].Sources != null)
			{
				exceptions = new List<ExceptionValue>(information.Exceptions);
			}

			if (exceptions.Count != 0)
			{
				call.SetSourceExceptions(exceptions);
			}
		}
	}

	/// <summary>
	/// Binder for reading cache files: resolves each name, taking this class's own assembly when
	/// the simple name matches and Assembly.Load otherwise, and throws SerializationException for
	/// names it cannot resolve or does not allow.
	/// </summary>
	private sealed class PrecomputedBinder : SerializationBinder
	{
		private static readonly string[] AllowedGenericTypes = new string[]
		{
			"System.Collections.Generic.Dictionary`2",
			"System.Collections.Generic.List`1",
			"System.Collections.Generic.KeyValuePair`2",
			"System.Collections.Generic.GenericEqualityComparer`1",
			"System.Collections.Generic.ObjectEqualityComparer`1",
			"System.Nullable`1"
		};

		public override Type BindToType(string assemblyName, string typeName)
		{
			Assembly ownAssembly = typeof(SignatureCache).Assembly;
			Type type = Type.GetType(
				typeName + ", " + assemblyName,
				name => name.Name == ownAssembly.GetName().Name ? ownAssembly : Assembly.Load(name),
				null,
				false);
			if (type == null || !IsAllowed(type))
			{
				throw new SerializationException(typeName);
			}
			return type;
		}

		/// <summary>
		/// Arrays are judged by element type; generics need a definition from the core library
		/// listed in AllowedGenericTypes and allowed arguments; anything else must be nested in
		/// SignatureCache, primitive, string or DateTime. Example: Dictionary&lt;MethodKey,
		/// ReturnInformationEntry&gt; passes because Dictionary`2 is listed and both arguments are
		/// nested here, and DateTime? passes through Nullable`1.
		/// </summary>
		private static bool IsAllowed(Type type)
		{
			if (type.IsArray)
			{
				return IsAllowed(type.GetElementType());
			}

			if (type.IsGenericType)
			{
				Type definition = type.GetGenericTypeDefinition();
				if (definition.Assembly != typeof(object).Assembly || Array.IndexOf(AllowedGenericTypes, definition.FullName) < 0)
				{
					return false;
				}

				foreach (Type argument in type.GetGenericArguments())
				{
					if (!IsAllowed(argument))
					{
						return false;
					}
				}
				return true;
			}

			return type.DeclaringType == typeof(SignatureCache) || type.IsPrimitive || type == typeof(string) || type == typeof(DateTime);
		}
	}

	/// <summary>
	/// Serializable identity of a class: full name and assembly name, both required and interned as
	/// strings.
	/// </summary>
	[Serializable]
	private class TypeKey : IEquatable<TypeKey>
	{
		public readonly string fullName;
		public readonly string assemblyName;

		public TypeKey(string fullName, string assembly)
		{
			if (fullName == null)
			{
				throw new ArgumentNullException("fullName");
			}

			if (assembly == null)
			{
				throw new ArgumentNullException("assembly");
			}

			this.fullName = string.Intern(fullName);
			this.assemblyName = string.Intern(assembly);
		}

		public TypeKey(IClass cls)
			: this(cls.FullName, cls.AssemblyName)
		{
		}

		public bool Equals(TypeKey interestingType)
		{
			if (interestingType == null)
			{
				return false;
			}
			return object.Equals(fullName, interestingType.fullName) && object.Equals(assemblyName, interestingType.assemblyName);
		}

		public override bool Equals(object obj)
		{
			if (object.ReferenceEquals(this, obj))
			{
				return true;
			}
			return Equals(obj as TypeKey);
		}

		/// <summary>
		/// The hash is fullName's hash plus 29 times assemblyName's, matching Equals, which
		/// compares both strings.
		/// </summary>
		public override int GetHashCode()
		{
			return (fullName != null ? fullName.GetHashCode() : 0) + 29 * (assemblyName != null ? assemblyName.GetHashCode() : 0);
		}
	}

	[Serializable]
	private partial class IControlFlowState : IEquatable<IControlFlowState>
	{
		public readonly bool finiteTypes;
		public readonly List<TypeKey> possibleTypes;
		public readonly List<TypeKey> interfaces;
		public readonly IControlFlowState baseSet;

		/// <summary>
		/// Equal only when all four fields are equal; GetHashCode combines the same four with a
		/// multiplier of 29.
		/// </summary>
		public bool Equals(IControlFlowState interestingValueSet)
		{
			if (interestingValueSet == null)
			{
				return false;
			}

			if (!object.Equals(finiteTypes, interestingValueSet.finiteTypes))
			{
				return false;
			}

			if (!object.Equals(possibleTypes, interestingValueSet.possibleTypes))
			{
				return false;
			}

			if (!object.Equals(interfaces, interestingValueSet.interfaces))
			{
				return false;
			}

			if (!object.Equals(baseSet, interestingValueSet.baseSet))
			{
				return false;
			}
			return true;
		}

		public override bool Equals(object obj)
		{
			if (object.ReferenceEquals(this, obj))
			{
				return true;
			}
			return Equals(obj as IControlFlowState);
		}

		public override int GetHashCode()
		{
			int hash = finiteTypes.GetHashCode();
			hash = 29 * hash + (possibleTypes != null ? possibleTypes.GetHashCode() : 0);
			hash = 29 * hash + (interfaces != null ? interfaces.GetHashCode() : 0);
			hash = 29 * hash + (baseSet != null ? baseSet.GetHashCode() : 0);
			return hash;
		}
	}

	/// <summary>
	/// Serializable key for one analyzed signature: the method's declaring type, name, return and
	/// parameter types, plus the interned owner and argument value sets.
	/// </summary>
	[Serializable]
	private class MethodKey : IEquatable<MethodKey>
	{
		public readonly TypeKey declaringType;
		public readonly string name;
		public readonly TypeKey returnType;
		public readonly List<TypeKey> parameterTypes;
		public readonly IControlFlowState ownerValues;
		public readonly List<IControlFlowState> argumentValues;

		/// <summary>
		/// The casts to IClass hold because the IsStorable checks passed for this signature; a void
		/// method leaves returnType null, which ResolveSignature matches only against candidates
		/// with no return type.
		/// </summary>
		public MethodKey(IMethodSignature sig, SignatureCache cache)
		{
			ownerValues = cache.Intern(new IControlFlowState(sig.GetOwnerValue(), cache));
			argumentValues = new List<IControlFlowState>();
			declaringType = cache.Intern(new TypeKey((IClass)sig.GetMethod().MemberOf));
			name = string.Intern(sig.GetMethod().Name);
			if (sig.GetMethod().ReturnType != null)
			{
				returnType = cache.Intern(new TypeKey((IClass)sig.GetMethod().ReturnType));
			}

			parameterTypes = new List<TypeKey>();
			foreach (IVariable parameter in sig.GetMethod().Parameters)
			{
				parameterTypes.Add(cache.Intern(new TypeKey((IClass)parameter.BaseType)));
			}

			foreach (IValueSet argument in sig.GetArgumentValues())
			{
				argumentValues.Add(cache.Intern(new IControlFlowState(argument, cache)));
			}
		}

		/// <summary>
		/// Equality and the hash both use owner values, declaring type, name and argument values.
		/// </summary>
		public bool Equals(MethodKey interestingMethodSignature)
		{
			if (interestingMethodSignature == null)
			{
				return false;
			}

			if (!object.Equals(ownerValues, interestingMethodSignature.ownerValues))
			{
				return false;
			}

			if (!object.Equals(declaringType, interestingMethodSignature.declaringType))
			{
				return false;
			}

			if (!object.Equals(name, interestingMethodSignature.name))
			{
				return false;
			}

			if (!object.Equals(argumentValues, interestingMethodSignature.argumentValues))
			{
				return false;
			}
			return true;
		}

		public override bool Equals(object obj)
		{
			if (object.ReferenceEquals(this, obj))
			{
				return true;
			}
			return Equals(obj as MethodKey);
		}

		public override int GetHashCode()
		{
			int hash = ownerValues != null ? ownerValues.GetHashCode() : 0;
			hash = 29 * hash + (declaringType != null ? declaringType.GetHashCode() : 0);
			hash = 29 * hash + (name != null ? name.GetHashCode() : 0);
			hash = 29 * hash + (argumentValues != null ? argumentValues.GetHashCode() : 0);
			return hash;
		}
	}

	/// <summary>
	/// Serializable form of one ExceptionValue, split the same way as IsStorable(ExceptionValue):
	/// same-method or method-less sources become nested nodes, and sources from other methods
	/// become MethodKeys.
	/// </summary>
	[Serializable]
	private class ExceptionNode
	{
		public readonly IControlFlowState valueSet;
		public readonly List<ExceptionNode> childNodes;
		public readonly List<MethodKey> childKeys;
		public readonly int sequenceNumber;

		public ExceptionNode(ExceptionValue ex, SignatureCache cache)
		{
			valueSet = new IControlFlowState(ex.ThrownValues, cache);
			// This value is kept when ThrownBy is null; RebuildException turns any negative number
			// into a null throw point.
			sequenceNumber = -2147483647;
			if (ex.ThrownBy != null)
			{
				sequenceNumber = ex.ThrownBy.SequenceNumber;
			}

			// The child lists exist only when the exception has sources, so null lists mean none
			// were recorded.
			if (ex.Sources != null)
			{
				childNodes = new List<ExceptionNode>();
				childKeys = new List<MethodKey>();
				foreach (ExceptionValue source in ex.Sources)
				{
					if (source.GetMethod() == null || source.GetMethod().Equals(ex.GetMethod()))
					{
						childNodes.Add(new ExceptionNode(source, cache));
					}
					else
					{
						childKeys.Add(new MethodKey(source.GetMethod(), cache));
					}
				}
			}
		}
	}

	/// <summary>
	/// Serializable results for one signature; each part stays null when the provider had none, and
	/// LoadPrecomputed sets only the non-null parts.
	/// </summary>
	[Serializable]
	private class ReturnInformationEntry
	{
		public readonly List<ExceptionNode> exceptionNodes;
		public readonly IControlFlowState returnValues;
		public readonly List<IControlFlowState> valuesByReference;

		public ReturnInformationEntry(IReturnInformation info, SignatureCache cache)
		{
			if (info.Exceptions != null)
			{
				exceptionNodes = new List<ExceptionNode>();
				foreach (ExceptionValue exception in info.Exceptions)
				{
					exceptionNodes.Add(new ExceptionNode(exception, cache));
				}
			}

			if (info.ReturnValues != null)
			{
				returnValues = cache.Intern(new IControlFlowState(info.ReturnValues, cache));
			}

			if (info.ValuesReturnByReference != null)
			{
				valuesByReference = new List<IControlFlowState>();
				foreach (IValueSet value in info.ValuesReturnByReference)
				{
					valuesByReference.Add(cache.Intern(new IControlFlowState(value, cache)));
				}
			}
		}
	}

	/// <summary>
	/// Rebuilt exceptions get this step only to carry the sequence number of their throwing point
	/// together with the Throw kind; modelling either flow throws InvalidOperationException.
	/// </summary>
	private class ThrowingStep : ICodePoint
	{
		private readonly int sequenceNumber;

		public ThrowingStep(int sequenceNumber)
		{
			this.sequenceNumber = sequenceNumber;
		}

		public int SequenceNumber
		{
			get { return sequenceNumber; }
		}

		public StepKind Action
		{
			get { return StepKind.Throw; }
		}

		public void ModelControlFlow(IControlState controlState, IDataFlowState stateAfterDataFlow)
		{
			throw new InvalidOperationException(ExceptionMessages.StepNotExecutable());
		}

		public void ModelDataFlow(IDataFlowState dataState)
		{
			throw new InvalidOperationException(ExceptionMessages.StepNotExecutable());
		}
	}
}
