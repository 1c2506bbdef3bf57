using System;
using System.Runtime.InteropServices;

namespace ZalriLio.Exceptions.Engine.Internal
{
	/// <summary>
	/// Reads the contents of an assembly's PE/Metadata header.
	/// This interface is complete for what the code engine needs.
	/// It is not complete taken in its entirety.
	/// </summary>
	[ComVisible( true )]
	[Guid( "7DAC8207-D3AE-4c75-9B67-92801A497D44" )]
	[InterfaceType( ComInterfaceType.InterfaceIsIUnknown )]
	public interface IMetadataImport
	{
		/// <summary>
		/// Placeholder method to fill up the vtable with IMetaDataImport2, which we don't access directly.
		/// </summary>
		void NotUsed( );
	}
}
