/*
 * Adds code access to the Cecil-read method model. Sequence turns the metadata body into a
 * MethodBodyReader over the parameters, cached locals and return type. A bodiless method that is
 * not abstract gets a signature-only MethodSignature2, and an abstract one gets null.
 */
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
            var body = cecilMethod.Body;
            try
            {
                if (body != null)
                {
                    // Locals are resolved once and reused, while a new reader is built on every
                    // read.
                    if (variables == null)
                    {
                        variables = new List<IVariable>();
                        foreach (VariableDefinition variable in body.Variables)
                            variables.Add(new LocalVariable(CecilClass.ResolveType(variable.VariableType, resolver)));
                    }

                    var sequenceEnumerator = new MethodBodyReader(this, body, Parameters, variables, ReturnType, resolver);

                    return sequenceEnumerator;
                }
                if (cecilMethod.IsInternalCall || cecilMethod.IsPInvokeImpl)
                    return new MethodSignature2(Parameters, ReturnType, resolver);
                if (!cecilMethod.IsAbstract)
                    return new MethodSignature2(Parameters, ReturnType, resolver);
                return null;
            }
            finally
            {
                // Runs on every path, including a throw, so Cecil's body is released after each
                // read. The reader already holds its own reference to body.
                cecilMethod.Body = null;
            }
        }
    }

    public bool HasImplementation
    {
        get
        {
            // Bodiless extern and internal-call methods still count as implemented. Only abstract
            // methods do not.
            if (cecilMethod.IsAbstract)
                return false;
            return true;
        }
    }
}
