using System;
using System.Collections.Generic;

namespace ZalriLio.ExceptionHunter.Logic
{
	[FlagsAttribute]
	public enum MethodFlags
	{
		None=0,
		Constructor=1,
		Property=2,
		Indexer=4,
		Get=8,
		Set=16,
		EventAdd=32,
		EventRemove=64,
		OperatorOverload=128
	}

	public interface IMethod
	{
		/// <summary>
		/// Gets the method's name.
		/// </summary>
		string Name
		{
			get;
		}

		/// <summary>
		/// Gets the <see cref="IType" /> that declares this method, either as a 'regular' method,
		/// or as part of a property's get, set, add or remove implementation.
		/// </summary>
		IType Parent
		{
			get;
		}

		/// <summary>
		/// Gets the <see cref="IType" /> that declares this method. 
		/// </summary>
		IType DeclaringType
		{
			get;
		}

		/// <summary>
		/// Gets the <see cref="IType" /> of this method's return value.
		/// </summary>
		IType ReturnType
		{
			get;
		}

		/// <summary>
		/// Gets the number of parameters this method takes.
		/// </summary>
		int ParameterCount
		{
			get;
		}

		/// <summary>
		/// Gets a read only collection of the type of each parameter this method requires.
		/// </summary>
		IEnumerable<IType> ParameterTypes
		{
			get;
		}

		/// <summary>
		/// Gets a value indicating whether this method will not return a value.
		/// </summary>
		bool IsVoid
		{
			get;
		}

		/// <summary>
		/// Gets the method flags for this method.
		/// </summary>
		/// <seealso cref="ZalriLio.ExceptionHunter.Logic.MethodFlags" />
		MethodFlags MethodFlags
		{
			get;
		}

		/// <summary>
		/// Gets a value indicating whether this method is an override.
		/// </summary>
		bool IsOverride
		{
			get;
		}

		/// <summary>
		/// Gets a value indicating whether this method is abstract.
		/// </summary>
		bool IsAbstract
		{
			get;
		}

		/// <summary>
		/// Gets a value indicating whether this method is a constructor.
		/// </summary>
		bool IsConstructor
		{
			get;
		}

		/// <summary>
		/// Gets a value indicating whether this method is an property implementation.
		/// </summary>
		bool IsProperty
		{
			get;
		}

		/// <summary>
		/// Gets a value indicating whether this method is an indexer implementation.
		/// </summary>
		bool IsIndexer
		{
			get;
		}

		/// <summary>
		/// Gets a value indicating whether this method is a getter.
		/// </summary>
		bool IsGetter
		{
			get;
		}

		/// <summary>
		/// Gets a value indicating whether this method is a setter.
		/// </summary>
		bool IsSetter
		{
			get;
		}

		/// <summary>
		/// Gets a value indicating whether this method is an event.add implementation.
		/// </summary>
		bool IsEventAdd
		{
			get;
		}

		/// <summary>
		/// Gets a value indicating whether this method is an event.remove implementation.
		/// </summary>
		bool IsEventRemove
		{
			get;
		}

		/// <summary>
		/// Gets a value indicating whether this method is an operator overload.
		/// </summary>
		bool IsOperatorOverload
		{
			get;
		}

		/// <summary>
		/// Gets the <see cref="ZalriLio.ExceptionHunter.Logic.AccessFlags" /> for this method.
		/// </summary>
		/// <seealso cref="ZalriLio.ExceptionHunter.Logic.AccessFlags" />
		AccessFlags AccessFlags
		{
			get;
		}

		/// <summary>
		/// Gets a value indicating whether this method has public access.
		/// </summary>
		bool IsPublic
		{
			get;
		}

		/// <summary>
		/// Gets a value indicating whether this method has protected access.
		/// </summary>
		bool IsProtected
		{
			get;
		}

		/// <summary>
		/// Gets a value indicating whether this method has internal access.
		/// </summary>
		bool IsInternal
		{
			get;
		}

		/// <summary>
		/// Gets a value indicating whether this method has internal protected access.
		/// </summary>
		bool IsInternalProtected
		{
			get;
		}

		/// <summary>
		/// Gets a value indicating whether this method has private access.
		/// </summary>
		bool IsPrivate
		{
			get;
		}

		/// <summary>
		/// Gets a value indicating whether this method is static.
		/// </summary>
		bool IsStatic
		{
			get;
		}
		
	}
}
