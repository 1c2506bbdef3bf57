/*
 * Categories a service exception can carry; Unknown is the fallback when a type name does not
 * parse.
 */
namespace FlexWiki.Web.Services
{
    public enum PInvokeServiceExceptionType
    {
        Unknown,
        NoFunctionSpecified,
        FunctionNotFound,
        FunctionFoundButNoSignatures,
        ModuleNotFound
    }
}
