using System.Collections.Generic;

namespace ZalriLio.ExceptionHunter.Logic
{
	public interface ITraceNode
	{
		bool IsExactClass
		{
			get;
		}

		bool HasChildren
		{
			get;
		}

		/// <summary>
		/// Returns true if this trace node is the line of code from which the initial call was made.
		/// </summary>
		bool IsOriginatingLine
		{
			get;
		}

		int ChildCount
		{
			get;
		}
		IList<ITraceNode> Children
		{
			get;
		}
		
		IMethod Method
		{
			get;
		}

		string SourceFilename
		{
			get;
		}
		bool IsSourceFileValid
		{
			get;
		}

		int LineNumber
		{
			get;
		}
		int ColumnNumber
		{
			get;
		}

		bool HasDebugInfo
		{
			get;
		}

		/// <summary>
		/// Returns the stack frame corresponding to this trace node in string form.
		/// </summary>
		string StackFrameString
		{
			get;
		}

		/// <summary>
		/// Returns the location corresponding to this trace node in string form.
		/// </summary>
		string DebugInfoString
		{
			get;
		}

		string AssemblyString
		{
			get;
		}
	}
}
