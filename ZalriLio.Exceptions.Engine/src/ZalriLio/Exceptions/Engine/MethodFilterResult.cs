namespace ZalriLio.Exceptions.Engine
{
	public enum MethodFilterResult
	{
		/// <summary>
		/// This method filter has no opinion. Default processing should proceed.
		/// </summary>
		Unknown,

		/// <summary>
		/// This method filter has no opinion. Default processing should proceed.
		/// </summary>
		Default,

		/// <summary>
		/// Do not process this method.
		/// </summary>
		DoNotProcess,

		/// <summary>
		/// This method should be processed.
		/// </summary>
		Process
	}
}
