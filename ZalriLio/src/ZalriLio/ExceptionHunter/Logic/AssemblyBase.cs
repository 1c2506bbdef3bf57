using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using ZalriLio.ExceptionHunter.Text;

namespace ZalriLio.ExceptionHunter.Logic
{
	/// <summary>
	/// The common part of every <see cref="IPortableExecutable"/>: the session it belongs to, the status
	/// event, and the members that follow from the identity and location the subclass reads.
	/// </summary>
	internal abstract class AssemblyBase : IPortableExecutable
	{
		private readonly IExceptionHunterSession session;
		private bool isUserAdded;

		protected AssemblyBase(IExceptionHunterSession session)
		{
			if (session == null)
			{
				throw new ArgumentNullException("session", AbstractPortableExecutableMessages.Err_NullSession);
			}
			this.session = session;
		}

		/// <summary>
		/// The session this assembly belongs to.
		/// </summary>
		internal IExceptionHunterSession Session
		{
			get { return session; }
		}

		public event EventHandler<EventArgs> StatusChanged;

		protected void OnStatusChanged()
		{
			EventHandler<EventArgs> handler = StatusChanged;
			if (handler != null)
			{
				handler(this, EventArgs.Empty);
			}
		}

		public abstract bool Load();
		public abstract PEStatus Status { get; }
		public abstract Exception Exception { get; }
		public abstract bool IsValidDotNetAssembly { get; }
		public abstract string FullName { get; }
		public abstract string Name { get; }
		public abstract Version Version { get; }
		public abstract CultureInfo Culture { get; }
		public abstract byte[] PublicKeyToken { get; }
		public abstract bool IsInGac { get; }
		public abstract string Location { get; }
		public abstract IList<IPortableExecutable> GetReferences();
		public abstract int NamespaceCount { get; }
		public abstract IList<INamespace> Namespaces { get; }
		public abstract INamespace this[string name] { get; }
		public abstract INamespace this[int index] { get; }

		public bool IsLoaded
		{
			get { return Status == PEStatus.OKLoaded; }
		}

		public bool IsVersionKnown
		{
			get { return Version != null; }
		}

		/// <summary>
		/// The culture is part of the identity, so it is known whenever the identity is.
		/// </summary>
		public bool IsCultureKnown
		{
			get { return IsValidDotNetAssembly; }
		}

		public bool IsPublicKeyTokenKnown
		{
			get { return PublicKeyToken != null; }
		}

		/// <summary>
		/// The token as lower-case hexadecimal digits, "" for an unsigned assembly, null when unknown.
		/// </summary>
		public string PublicKeyTokenString
		{
			get { return StringConverter.GetString(PublicKeyToken, false); }
		}

		public bool IsLocationKnown
		{
			get { return Location != null; }
		}

		public string LocationDirectory
		{
			get
			{
				string location = Location;
				return (location == null) ? null : Path.GetDirectoryName(location);
			}
		}

		/// <summary>
		/// Walks the references breadth first; each assembly is listed once, and this one not at all.
		/// </summary>
		public IList<IPortableExecutable> GetReferencesRecursive()
		{
			List<IPortableExecutable> result = new List<IPortableExecutable>();
			Queue<IPortableExecutable> pending = new Queue<IPortableExecutable>();
			pending.Enqueue(this);
			while (pending.Count > 0)
			{
				IList<IPortableExecutable> references = pending.Dequeue().GetReferences();
				if (references == null)
				{
					continue;
				}
				foreach (IPortableExecutable reference in references)
				{
					if (!reference.Equals(this) && !result.Contains(reference))
					{
						result.Add(reference);
						pending.Enqueue(reference);
					}
				}
			}
			return result;
		}

		public bool IsUserAdded
		{
			get { return isUserAdded; }
			set { isUserAdded = value; }
		}
	}
}
