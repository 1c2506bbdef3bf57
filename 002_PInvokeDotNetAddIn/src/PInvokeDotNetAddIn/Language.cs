/*
 * Languages a signature can be filtered by; All makes FilterByLanguage keep every signature.
 */
namespace PInvokeDotNetAddIn
{
    public enum Language { All, CSharp, VB, Other };
}
