namespace ZalriLio.CommandLine.Common
{
    /// <summary>
    /// Specifies whether some input string matches a rule
    /// </summary>
    public enum RuleMatchResult
    {
        /// <summary>
        /// The given input string matches the rule.
        /// </summary>
        Matches,
        /// <summary>
        /// The given input string does not match the rule.
        /// </summary>
        DoesNotMatch,
        /// <summary>
        /// The rule does not apply to the given input string.
        /// </summary>
        DoesNotApply
    }
}
