using System;
using System.Collections.Generic;
using ZalriLio.Exceptions.Engine;

namespace ZalriLio.ExceptionHunter.Logic
{
	/// <summary>
	/// Maps the engine's assemblies, namespaces, classes and methods (search results, for instance) to
	/// the session's model objects, always to the same instance the explorer shows. Null maps to null.
	/// </summary>
	public class DotNetObjectResolver : IObjectResolver
	{
		private readonly AnalysisSession session;
		/// <summary>
		/// Adapters made for methods the types don't list (abstract ones), kept so that each is made once.
		/// </summary>
		private readonly Dictionary<IClassMethod, IMethod> otherMethods = new Dictionary<IClassMethod, IMethod>();

		internal DotNetObjectResolver(AnalysisSession session)
		{
			this.session = session;
		}

		public IPortableExecutable this[IAssembly assembly]
		{
			get
			{
				if (assembly == null)
				{
					return null;
				}
				return session.GetPortableExecutable(assembly.FullName, assembly.FileName);
			}
		}

		public INamespace this[ZalriLio.Exceptions.Engine.INamespace ns]
		{
			get
			{
				if (ns == null)
				{
					return null;
				}
				IPortableExecutable pe = this[ns.Assembly];
				return (pe == null) ? null : pe[ns.NamespaceName];
			}
		}

		public IType this[IClass cls]
		{
			get { return session.GetResolver().GetIType(cls); }
		}

		public IMethod this[IClassMethod method]
		{
			get
			{
				if (method == null)
				{
					return null;
				}
				IType type = this[method.Class];
				if (type == null)
				{
					return null;
				}
				foreach (IMethod candidate in type.Methods)
				{
					MethodAdapter adapter = candidate as MethodAdapter;
					if (adapter != null && adapter.ClassMethod.Equals(method))
					{
						return candidate;
					}
				}
				lock (otherMethods)
				{
					IMethod result;
					if (!otherMethods.TryGetValue(method, out result))
					{
						result = new MethodAdapter(session, type, method);
						otherMethods.Add(method, result);
					}
					return result;
				}
			}
		}
	}
}
