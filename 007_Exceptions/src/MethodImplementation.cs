using System.Collections.Generic;
using Mono.Cecil;
using Mono.Cecil.Cil;

internal sealed class MethodImplementation : ImportedMethodModel, IMethodImplementation
{
    private List<IVariable> variables;

    public MethodImplementation(MethodDefinition definition, ITypeResolver resolver, CecilClass type)
        : base(definition, resolver, type)
    {
    }

    public ICodeSequence Sequence
    {
        get
        {
            var body = memberDefinition.Body;
            try
            {
                if (body != null)
                {
                    if (variables == null)
                    {
                        variables = new List<IVariable>();
                        foreach (VariableDefinition variable in body.Variables)
                            variables.Add(new LocalVariable(CecilClass.ResolveType(variable.VariableType, reader)));
                    }

                    var sequenceEnumerator = new MethodBodyReader(this, body, Parameters, variables, ReturnType, reader);

                    return sequenceEnumerator;
                }
                if (memberDefinition.IsInternalCall || memberDefinition.IsPInvokeImpl)
                    return new MethodSignature2(Parameters, ReturnType, reader);
                if (!memberDefinition.IsAbstract)
                    return new MethodSignature2(Parameters, ReturnType, reader);
                return null;
            }
            finally
            {
                memberDefinition.Body = null;
            }
        }
    }

    public bool HasImplementation
    {
        get
        {
            if (memberDefinition.IsAbstract)
                return false;
            return true;
        }
    }
}
