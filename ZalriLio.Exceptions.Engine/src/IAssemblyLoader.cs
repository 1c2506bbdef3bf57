/*
 * Contract for loading an assembly's types and for looking up its full name, file name, PDB file,
 * location and flags. Loading types and reading full names each take either a file path or raw
 * assembly bytes. SetTypeResolver takes an ITypeResolver.
 */
using System.Collections.Generic;

using ZalriLio.Exceptions.Engine;

internal interface IAssemblyLoader {
	IEnumerable<ILoadedType> LoadTypesFrom (string filename);
	IEnumerable<ILoadedType> LoadTypesFrom (byte[] assembly);
	
	void SetTypeResolver (ITypeResolver resolver);
	
	string FullNameForAssembly (string filename);
	string FullNameForAssembly (byte[] assembly);
	
	IEnumerable<ILoadedType> LoadAssemblyWithFullName (string assemblyName);
	
	string PdbFileForAssemblyWithFullName (string assemblyName);
	string FilenameForAssemblyWithFullName (string assemblyName);
	string LocateAssembly (string assemblyName);
	
	AssemblyFlags FlagsForAssemblyWithFullName (string assemblyName);
}
