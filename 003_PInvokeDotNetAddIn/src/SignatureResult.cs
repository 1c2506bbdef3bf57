/*
 * Pairs the per-module signatures from one lookup with the requested language.
 */
using PInvokeDotNetAddIn;

internal struct SignatureResult
{
	public ModuleSignatures[] Modules;
	public Language Language;

	public SignatureResult(ModuleSignatures[] modules, Language language)
	{
		Modules = modules;
		Language = language;
	}
}
