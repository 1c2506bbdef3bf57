using System.Runtime.InteropServices;

namespace ZalriLio.Exceptions.Engine.Internal
{
	[ComImport,ComVisible(true)]
	[Guid( "809c652e-7396-11d2-9771-00a0c9b4d50c" )]
	[InterfaceType( ComInterfaceType.InterfaceIsIUnknown)]
	public interface IMetaDataDispenser
	{
		/// <summary>
		/// Placeholder method to fill up the vtable with IMetaDispenserEx, which we don't access directly.
		/// </summary>
		void NotUsed( );

		/// <summary>
		/// OpenScope finds the .NET metadatafor a given file.
		/// </summary>
		/// <param name="szScope">The file to load</param>
		/// <param name="dwOpenFlags">Something from LoaderFlags</param>
		/// <param name="riid">Interface to search for (IID_IMetaData is OK)</param>
		/// <param name="punk">An object that implements said interface</param>
		void OpenScope (
			[ In ]
			[ MarshalAs( UnmanagedType.LPWStr ) ]
			string szScope,
			[ In ]
			int dwOpenFlags,
			[ In ]
			ref System.Guid riid,
			[ MarshalAs( UnmanagedType.IUnknown ) ]
			out object punk );
	}
}
