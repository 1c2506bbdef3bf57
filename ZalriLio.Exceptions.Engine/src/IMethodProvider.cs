/*
 * Method lookup contract used during analysis: declaring type, overrides, concrete
 * implementations, return information and called methods. Several lookups come in two forms, one
 * taking a bare signature and one refined by instance and argument value sets; implementation
 * lookup by invocation also takes a maximum override count. FilterMethod classifies a method with
 * a MethodFilterResult.
 */
using System.Collections.Generic;

using ZalriLio.Exceptions.Engine;

internal interface IMethodProvider {
    IType GetTypeForMethod (IMethodReference method);
    IMethodReference GetOverrideForMethod (IMethodReference baseMethod, IType type);
    ICollection<IMethodReference> GetConcreteImplementationsForMethod (IMethodReference method);
    ICollection<IMethodReference> GetConcreteImplementationsForInvokation (IMethodReference method, IValueSet targets, int maxOverrides);
    IReturnInformation GetReturnInformationForMethod (IMethodSignature sig);
    IReturnInformation GetReturnInformationForMethod (IMethodReference method, IValueSet instance, IEnumerable<IValueSet> parameters);
    IList<IMethodSignature> GetMethodsCalledByMethod (IMethodReference method, IValueSet instance, IEnumerable<IValueSet> parameters);
    IList<IMethodSignature> GetMethodsCalledByMethod (IMethodSignature signature);
    
    MethodFilterResult FilterMethod (IMethodReference method);
}
