/*
 * Enumerable, cloneable sequence of code points carrying type bindings and the type of its method.
 */
using System.Collections;
using System.Collections.Generic;

internal interface ICodeSequence : IEnumerable<ICodePoint>, IEnumerable, ICopyable<ICodeSequence> {
    IDictionary<IType, IType> TypeBindings { get; set; }
    
    IType TypeForMethod { get; set; }
    
    void ResetCodeBlocks ();
}
