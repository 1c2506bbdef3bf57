using System;

namespace ZalriLio.Exceptions.Engine
{
	/// <summary>
	/// Contains the options used by the analysis engine.
	/// </summary>
	public interface IOptions : ICloneable
	{
		event EventHandler OptionsChanged;

		/// <summary>
		/// This is an upper limit on the number of tries this plugin will
		/// make to analyse a type deriving from an interface before deciding
		/// that it is "chatty" and should not be analysed.
		/// </summary>
		int MaxOverrides{ get; set; }

		/// <summary>
		/// Whether or not to search for specific instances. Changing this affects the
		/// search index, so it may be slower to change at runtime.
		/// </summary>
		bool CheckSpecificInstances{ get; set; }

		/// <summary>
		/// Whether or not to search for specific parameters. Changing this affects the
		/// search index, so it may be slower to change at runtime.
		/// </summary>
		bool CheckSpecificParameters{ get; set; }

		/// <summary>
		/// Enables or disables the code branch eliminator. If this is on,
		/// cases where no exceptions are thrown on a branch of code because
		/// something can be determined will not be reported. An example is
		/// a case where an interfrace is only implemented in one class. This
		/// could be dysabled because that is the runtime behaviour.
		/// </summary>
		bool EliminateCodeBranches{ get; set; }

		/// <summary>
		/// Enables or disables the detection of NullReferenceExceptions.
		/// </summary>
		bool DetectNullReferenceExceptions { get; set; }

		/// <summary>
		/// Enables or disables the detection of InvalidCastExceptions.
		/// </summary>
		bool DetectInvalidCastExceptions { get; set; }

		/// <summary>
		/// If this is true, we can permit the engine to analyse code where
		/// dependent assemblies are not present. This is normally bad, except
		/// when the source code itself also has dependencies that are not
		/// present (eg Word in IL Assembler code).
		/// </summary>
		bool AllowMissingDependencies { get; set; }

		/// <summary>
		/// If this is set, method errors are sent to the message target the same as
		/// any other error, rather than as an exception cancelling the whole analysis.
		/// </summary>
		bool MethodErrorsAreNonFatal { get; set; }

		/// <summary>
		/// If this is set, interfaces are treated as exceptions
		/// </summary>
		bool UseFastMode { get; set; }

		bool IgnoreChattyClasses { get; set; }

		bool DoNotFollowGenericInterfaces{ get; set; }

		NetFrameworkVersion FrameworkVersion { get; set; }

		// Used for implementing "Save As" on the tools dialog.
		IOptions Clone();
		void SetValuesFrom( IOptions options );
	}
}
