namespace ZalriLio.CommandLine.Common
{
    /// <summary>
    /// Specifies the type of rule
    /// </summary>
    public enum RuleType
    {
        /// <summary>
        /// The rule determines whether a given input string should be included in a collection of input strings.
        /// </summary>
        Include,
        /// <summary>
        /// The rule determines whether a given input string should be excluded from a collection of input strings.
        /// </summary>
        Exclude
    }
}
