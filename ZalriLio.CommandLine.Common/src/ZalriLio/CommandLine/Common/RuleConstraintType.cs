namespace ZalriLio.CommandLine.Common
{
    /// <summary>
    /// Specifies the type of constraint a rule uses to test an input string.
    /// </summary>
    public enum RuleConstraintType
    {
        /// <summary>
        /// Determines whether the given string is exactly equal to the rule specifier, considering case.
        /// </summary>
        Equals,
        /// <summary>
        /// Determines whether the given string does not exactly equal the rule specifier, considering case.
        /// </summary>
        NotEquals,
        /// <summary>
        /// Determines whether the given string is alphabetically less than the rule specifier when sorted.
        /// </summary>
        LessThan,
        /// <summary>
        /// Determines whether the given string is alphabetically greater than the rule specifier when sorted.
        /// </summary>
        GreaterThan,
        /// <summary>
        /// Determines whether the given string is alphabetically equal to or less than the rule specifier when sorted.
        /// </summary>
        LessThanOrEqual,
        /// <summary>
        /// Determines whether the given string is alphabetically equal to or greater than the rule specifier when sorted.
        /// </summary>
        GreaterThanOrEqual,
        /// <summary>
        /// Determines whether the given string matches the specific regular expression.
        /// </summary>
        Matches,
        /// <summary>
        /// Determines whether the given string does not match the specified regular expression.
        /// </summary>
        DoesNotMatch
    }
}
