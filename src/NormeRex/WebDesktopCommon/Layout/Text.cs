namespace NormeRex.WebDesktopCommon.Layout
{
    /// <summary>
    /// The messages of the layout validation.
    /// </summary>
    internal static class Text
    {
        internal const string ValidationLayoutSizeIncorrect = "The layout must be {0} positions wide and {1} high.";
        internal const string ValidationNumberOfGroupsWrong = "{0} groups of {1} are required, but the layout has {2}.";
        internal const string ValidationNumberOfGroupsLessThanMinimum = "At least {0} groups of {1} are required, but the layout has {2}.";
        internal const string ValidationNumberOfGroupsMoreThanMax = "At most {0} groups of {1} are allowed, but the layout has {2}.";
        internal const string ValidationReplicatesInconsistentWithAllGroupsSetAsTrue = "All groups of {0} must have the same number of replicates.";
        internal const string ValidationReplicatesNotConsistentBetweenGroups = "{0} replicates are required in each group of {1}, but group {2} has {3}.";
        internal const string ValidationNumberOfReplicatesWrong = "{0} replicates of {1} are required, but the layout has {2}.";
        internal const string ValidationNumberOfReplicatesLessThanMinimum = "At least {0} replicates of {1} are required, but the layout has {2}.";
        internal const string ValidationNumberOfReplicatesMoreThanMax = "At most {0} replicates of {1} are allowed, but the layout has {2}.";
        internal const string ValidationNumberOfReplicateLessThanMinimumForGroup = "At least {0} replicates of {1} are required, but group {3} has {2}.";
        internal const string ValidationNumberOfReplicateMoreThanMaximumForGroup = "At most {0} replicates of {1} are allowed, but group {3} has {2}.";
        internal const string ValidationMatchingGroupsSizeMismatch = "{0} has {1} groups, but must have as many as {2}, which has {3}.";
        internal const string ValidationUnknownSampleType = "The layout holds positions of sample type {0}, which is not defined.";
        internal const string ValidationGroupsNotContiguous = "The group numbers of {0} must follow on without a gap.";
    }
}
