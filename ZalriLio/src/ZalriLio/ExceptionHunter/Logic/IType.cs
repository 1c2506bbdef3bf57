using System;
using System.Collections.Generic;

namespace ZalriLio.ExceptionHunter.Logic
{
	[FlagsAttribute]
	public enum TypeFlags
	{
		None=0,
		Class=1,
		Interface=2,
		Abstract=4,
		Struct=8,
		Enum=16,
		ValueType=32
	}

	public interface IType
	{
		INamespace Namespace
		{
			get;
		}

		/// <summary>
		/// Gets the type's namespace name, eg 'System'.
		/// </summary>
		string NamespaceName
		{
			get;
		}

		/// <summary>
		/// Gets the name of the type, eg 'String'.
		/// </summary>
		string Name
		{
			get;
		}

		/// <summary>
		/// Return a fully qualified name for this type, including namespace e.g. 'System.String'.
		/// </summary>
		string QualifiedName
		{
			get;
		}

		TypeFlags Flags
		{
			get;
		}

		AccessFlags AccessFlags
		{
			get;
		}

		bool IsClass
		{
			get;
		}
		bool IsInterface
		{
			get;
		}
		bool IsAbstract
		{
			get;
		}
		bool IsEnum
		{
			get;
		}

		bool IsStruct
		{
			get;
		}

		bool IsValueType
		{
			get;
		}

		int MethodCount
		{
			get;
		}
		IList<IMethod> Methods
		{
			get;
		}
		IList<IMethod> this[string methodName]
		{
			get;
		}
	}
}
