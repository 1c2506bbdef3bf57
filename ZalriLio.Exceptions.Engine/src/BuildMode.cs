/// <summary>How a <see cref="SuffixTreeBuilder"/> adds its matches to the trie.</summary>
internal enum BuildMode
{
	/// <summary>Each match is walked once, character by character, with the suffixes begun so far
	/// followed together (at most <see cref="SuffixTreeBuilder.MaxDepth"/> of them).</summary>
	Default
}
