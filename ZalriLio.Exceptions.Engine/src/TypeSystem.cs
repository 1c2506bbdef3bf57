/*
 * The type relations the analysis asks about the loaded types (ITypeSystem): derivation through
 * base types and interfaces, the common base of two types, the subclasses of a type and the
 * implementations of a method. Subclass lists are worked out from the loaded assemblies' types on
 * first request and kept until an assembly is loaded.
 */
using System;
using System.Collections.Generic;
using ZalriLio.Exceptions.Engine;

internal sealed class TypeSystem : ITypeSystem
{
	private readonly IAssemblyContext context;

	private readonly object syncRoot = new object();

	private Dictionary<IType, List<IType>> allSubclasses = new Dictionary<IType, List<IType>>();

	private Dictionary<IMethodReference, List<IMethodReference>> implementationsOf = new Dictionary<IMethodReference, List<IMethodReference>>();

	private EventHandler typesChanged;

	public TypeSystem(IAssemblyContext context)
	{
		this.context = context;
	}

	public event EventHandler TypesChanged
	{
		add
		{
			lock (this.syncRoot)
			{
				this.typesChanged = (EventHandler)Delegate.Combine(this.typesChanged, value);
			}
		}
		remove
		{
			lock (this.syncRoot)
			{
				this.typesChanged = (EventHandler)Delegate.Remove(this.typesChanged, value);
			}
		}
	}

	internal void Invalidate()
	{
		lock (this.syncRoot)
		{
			this.allSubclasses = new Dictionary<IType, List<IType>>();
			this.implementationsOf = new Dictionary<IMethodReference, List<IMethodReference>>();
		}
	}

	internal void OnTypesChanged()
	{
		EventHandler handler = this.typesChanged;
		if (handler != null)
		{
			handler(this, EventArgs.Empty);
		}
	}

	private static bool SameType(IType a, IType b)
	{
		if (a == null || b == null)
		{
			return false;
		}
		if (a.Equals(b))
		{
			return true;
		}
		// An open generic class stands for each of its instances, e.g. List`1 for List`1<System.Int32>.
		IGenericInstance2<IType> instance = b as IGenericInstance2<IType>;
		return instance != null && a.Equals(instance.Generic as IType);
	}

	private static bool Implements(IType type, IType interfaceType, int depth)
	{
		if (depth > 64)
		{
			return false;
		}
		IEnumerable<IType> interfaces = type.Interfaces;
		if (interfaces == null)
		{
			return false;
		}
		foreach (IType implemented in interfaces)
		{
			if (implemented == null)
			{
				continue;
			}
			if (SameType(interfaceType, implemented) || Implements(implemented, interfaceType, depth + 1))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// True when subType is baseType, or has it among its base types or their interfaces. The
	/// general reference type is the base of every type.
	/// </summary>
	public bool DerivesFrom(IType baseType, IType subType)
	{
		if (baseType == null || subType == null)
		{
			return false;
		}
		if (baseType is ObjectTypeFallback)
		{
			return true;
		}
		// A class is reached through base types only; an interface (or a marker type) also
		// through the interfaces along the way.
		IClass baseClass = baseType as IClass;
		bool throughInterfaces = baseClass == null || baseClass.IsInterface;
		int depth = 0;
		for (IType current = subType; current != null && depth < 256; current = current.BaseType, depth++)
		{
			if (SameType(baseType, current) || (throughInterfaces && Implements(current, baseType, 0)))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// The nearest type both derive from: one of them when the other derives from it, else the
	/// first base type of type1 that type2 derives from, else the general reference type.
	/// </summary>
	public IType CommonSuperTypeForTypes(IType type1, IType type2)
	{
		if (type1 == null)
		{
			return type2;
		}
		if (type2 == null)
		{
			return type1;
		}
		if (this.DerivesFrom(type1, type2))
		{
			return type1;
		}
		if (this.DerivesFrom(type2, type1))
		{
			return type2;
		}
		for (IType current = type1.BaseType; current != null; current = current.BaseType)
		{
			if (this.DerivesFrom(current, type2))
			{
				return current;
			}
		}
		return Defaults.GetObjectType();
	}

	/// <summary>
	/// Every loaded type that derives from the type, directly or not, the type itself left out.
	/// </summary>
	public ICollection<IType> GetAllSubclassesOfType(IType type)
	{
		if (type == null)
		{
			return new IType[0];
		}
		lock (this.syncRoot)
		{
			List<IType> found;
			if (this.allSubclasses.TryGetValue(type, out found))
			{
				return found.AsReadOnly();
			}
		}
		List<IType> subclasses = new List<IType>();
		foreach (ILoadedType candidate in this.context.AllTypes())
		{
			if (!candidate.Equals(type) && this.DerivesFrom(type, candidate))
			{
				subclasses.Add(candidate);
			}
		}
		lock (this.syncRoot)
		{
			this.allSubclasses[type] = subclasses;
		}
		return subclasses.AsReadOnly();
	}

	/// <summary>
	/// The loaded types derived straight from the type: its base type is the type, or it lists
	/// the type among its own interfaces.
	/// </summary>
	public IEnumerable<IType> SubclassesOf(IType type)
	{
		List<IType> direct = new List<IType>();
		foreach (IType candidate in this.GetAllSubclassesOfType(type))
		{
			bool isDirect = SameType(type, candidate.BaseType);
			if (!isDirect && candidate.Interfaces != null)
			{
				foreach (IType implemented in candidate.Interfaces)
				{
					if (SameType(type, implemented))
					{
						isDirect = true;
						break;
					}
				}
			}
			if (isDirect)
			{
				direct.Add(candidate);
			}
		}
		return direct;
	}

	/// <summary>
	/// Whether candidate overrides method, directly or through the methods it overrides (C.Foo
	/// overrides B.Foo, which overrides A.Foo).
	/// </summary>
	private static bool Overrides(IMethodReference candidate, IMethodReference method, int depth)
	{
		IEnumerable<IMethodReference> overridden = candidate.Overrides;
		if (overridden == null || depth > 64)
		{
			return false;
		}
		foreach (IMethodReference overriddenMethod in overridden)
		{
			if (overriddenMethod != null && (overriddenMethod.Equals(method) || Overrides(overriddenMethod, method, depth + 1)))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// The methods of the loaded subclasses that override or implement the method: a method that
	/// names it among its overrides, or (for an interface method) the method a class maps it to
	/// implicitly.
	/// </summary>
	public IEnumerable<IMethodReference> ImplementationsOf(IMethodReference method)
	{
		List<IMethodReference> implementations = new List<IMethodReference>();
		if (method == null || method.MemberOf == null)
		{
			return implementations;
		}
		lock (this.syncRoot)
		{
			List<IMethodReference> found;
			if (this.implementationsOf.TryGetValue(method, out found))
			{
				return found.AsReadOnly();
			}
		}
		IClass declaringClass = method.MemberOf as IClass;
		bool isInterfaceMethod = declaringClass == null || declaringClass.IsInterface;
		foreach (IType subclass in this.GetAllSubclassesOfType(method.MemberOf))
		{
			IEnumerable<IMethodReference> methods = subclass.Methods;
			if (methods != null)
			{
				foreach (IMethodReference candidate in methods)
				{
					if (MayOverride(candidate, method) && Overrides(candidate, method, 0) && !implementations.Contains(candidate))
					{
						implementations.Add(candidate);
					}
				}
			}
			// Only an interface's methods are implemented implicitly.
			IEnumerable<IMethodOverrideMapping> mappings = isInterfaceMethod ? subclass.ImplicitOverrides : null;
			if (mappings != null)
			{
				foreach (IMethodOverrideMapping mapping in mappings)
				{
					if (mapping.InterfaceMethod.Equals(method) && !implementations.Contains(mapping.ConcreteMethod))
					{
						implementations.Add(mapping.ConcreteMethod);
					}
				}
			}
		}
		lock (this.syncRoot)
		{
			this.implementationsOf[method] = implementations;
		}
		return implementations.AsReadOnly();
	}

	/// <summary>
	/// Whether a method read from metadata can override the method at all: it must be virtual and
	/// have the same name, or name it in an explicit override (e.g. an explicit interface method).
	/// </summary>
	private static bool MayOverride(IMethodReference candidate, IMethodReference method)
	{
		ImportedMethodModel imported = candidate as ImportedMethodModel;
		if (imported == null)
		{
			return true;
		}
		return (imported.Flags & MethodFlags.VIRTUAL) != 0 && (imported.MethodName == method.MethodName || imported.HasExplicitOverrides);
	}
}
