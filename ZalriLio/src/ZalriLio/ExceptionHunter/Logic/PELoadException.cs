using System;
using System.Runtime.Serialization;

namespace ZalriLio.ExceptionHunter.Logic
{
	/// <summary>
	/// The type exception that is thrown when the CLR fails to load a portable executable (assembly) into its
	/// internal image.
	/// </summary>
	[Serializable]
	public class PELoadException
		: ExceptionHunterLogicException
	{
		private readonly string fullPathname;

		internal PELoadException(string fullPathname)
		{
			this.fullPathname = fullPathname;
		}

		internal PELoadException(string message, string fullPathname)
			: base(message)
		{
			this.fullPathname = fullPathname;
		}

		internal PELoadException(string message, Exception innerException, string fullPathname)
			: base(message, innerException)
		{
			this.fullPathname = fullPathname;
		}

		internal PELoadException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
			fullPathname = info.GetString("_FullPathname");
		}

		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
			info.AddValue("_FullPathname", fullPathname);
		}

		public string FullPathname
		{
			get { return fullPathname; }
		}
	}
}
