/*
 * A method's possible exceptions, return values and by-reference output values.
 */
using System.Collections.Generic;

internal interface IReturnInformation {
    IEnumerable<ExceptionValue> Exceptions { get; }
    
    IValueSet ReturnValues { get; }
    
    IList<IValueSet> ValuesReturnByReference { get; }
}
