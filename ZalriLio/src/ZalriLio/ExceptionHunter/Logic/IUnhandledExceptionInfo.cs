using System.Collections.Generic;

namespace ZalriLio.ExceptionHunter.Logic
{
	/// <summary>
	/// Interface to define something that can be used as a display object
	/// for unhandled exceptions of a method.
	/// </summary>
	public interface IUnhandledExceptionInfo
	{
		string Name
		{
			get;
		}

		string NamespaceName
		{
			get;
		}

		string QualifiedName
		{
			get;
		}

		/// <summary>
		/// Returns the type of the exception that this object carries info about.
		/// </summary>
		IType ExceptionType
		{
			get;
		}

		int TraceCount
		{
			get;
		}

		/// <summary>
		/// Returns the list of traces that lead up to this exception
		/// </summary>
		IList<ITraceNode> Traces
		{
			get;
		}

		/// <summary>
		/// Returns false if the exception could not be thrown due to no traces.
		/// Note that this isn't aggregated over child exceptions infos.
		/// </summary>
		bool IsThrown
		{
			get;
		}
		
		bool IsExactClass
		{
			get;
		}

		/// <summary>
		/// Indicates whether or not this item has a parent node.
		/// </summary>
		bool HasParent
		{
			get;
		}

		/// <summary>
		/// Returns this object's parent (super-class) node.
		/// </summary>
		IUnhandledExceptionInfo Parent
		{
			get;
		}

		int ChildCount
		{
			get;
		}
		IList<IUnhandledExceptionInfo> SubclassInfos
		{
			get;
		}
	}
}
