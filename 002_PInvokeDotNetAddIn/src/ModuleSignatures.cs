/*
 * Holds one module name with its list of signatures. FilterByLanguage builds a new holder with the
 * same name, keeping each signature whose language string SearchController.ParseLanguage maps to the
 * requested Language, or every signature for Language.All; the source holder is left unchanged.
 * Signatures returns a fresh array on every read.
 */
using System.Collections;

using PInvokeDotNetAddIn;
using PInvokeDotNetAddIn.PInvoke;

internal sealed class ModuleSignatures
{
    private string m_moduleName;
    private ArrayList m_signatures;

    public ModuleSignatures(string moduleName)
    {
        m_moduleName = moduleName;
        m_signatures = new ArrayList();
    }

    public void AddSignature(SignatureInfo signature)
    {
        m_signatures.Add(signature);
    }

    /// <summary>
    /// Example: with one C# and one VB signature, filtering by CSharp keeps only the C# one. When
    /// nothing matches, the result is still a holder, with a SignatureCount of 0.
    /// </summary>
    public ModuleSignatures FilterByLanguage(Language language)
    {
        ModuleSignatures holder = new ModuleSignatures(ModuleName);
        foreach(SignatureInfo signature in Signatures)
        {
            if(language == Language.All || 
                SearchController.ParseLanguage(signature.Language) == language)
            {
                holder.AddSignature(signature);
            }
        }
        return holder;
    }

    public int SignatureCount
    {
        get
        {
            return m_signatures.Count;
        }
    }

    public string ModuleName
    {
        get
        {
            return m_moduleName;
        }
    }

    public SignatureInfo[] Signatures
    {
        get
        {
            return (SignatureInfo[])m_signatures.ToArray(typeof(SignatureInfo));
        }
    }
}
