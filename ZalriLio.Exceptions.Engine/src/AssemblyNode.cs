/*
 * Presents an assembly as a match node: its full name and the parts of its simple name become
 * weighted substring matches. Its children are its namespaces, each yielded once, and its classes
 * that have no DerivesFrom value.
 */
using System.Collections.Generic;

using ZalriLio.Exceptions.Engine;

using System.IO;
using System;

using Mono.Cecil;

internal sealed class AssemblyNode : IMatchNode {

	private readonly IEngineSession session;

	private readonly IAssembly assembly;

	public AssemblyNode(IEngineSession session, IAssembly assembly)
	{
		this.session = session;
		this.assembly = assembly;
	}

	public object Signature { get { return assembly.FullName; } }

	public object Version
	{
		get
		{
			// With no file name, the full name serves as the version; otherwise the file's last
			// write time does.
			if (string.IsNullOrEmpty(assembly.FileName))
				return assembly.FullName;
			var file = new FileInfo(assembly.FileName);
			return file.LastWriteTime;
		}
	}

	public IEnumerable<SubstringMatch> Matches
	{
		get
		{
			yield return new SubstringMatch("_A:" + assembly.FullName, 150);

			var name = AssemblyNameReference.Parse(assembly.FullName);
			// "Foo.Bar" yields "Foo" and "Bar", each with weight -100.
			var splits = name.Name.Split('.');
			foreach (var split in splits) {
			    yield return new SubstringMatch(split, -100);                                
			}
		}
	}

	public IEnumerable<IMatchNode> Children
	{
		get
		{
			var namespaces  = new Dictionary<string, bool>();

			foreach (var @class in assembly.Classes) {
			    // Classes with a DerivesFrom value are skipped here.
			    var k = @class as IDerivedFrom<IType>;
			    if (k != null && k.DerivesFrom != null) {
			        continue;
			    }

			    // add namespace if necessary
			    int dotpos = -1;
			    // Keeps the last dot: for "A.B.C" dotpos ends at 3, giving namespace "A.B". No
			    // dot, or only a leading one, gives no namespace.
			    for (int i = 0; i < @class.FullName.Length; i++) {
			        if (@class.FullName[i] == '.') {
			            dotpos = i;
			        }
			    }

			    string nsname = null;
			    if (dotpos > 0) {
			        nsname = @class.FullName.Substring(0, dotpos);
			    }

			    // Each namespace is yielded only once, just before the first class in it.
			    if (nsname != null && !namespaces.ContainsKey(nsname)) {
			        namespaces[nsname] = true;
			        yield return new NamespaceNode(nsname);
			    }

			    yield return new ClassNode(@class);
			}
		}
	}

}
