/*
 * Checks an edited layout against a population's required size and rules, and collects every
 * problem as a message instead of throwing. Validate first compares the grid dimensions and stops
 * at the first mismatch. Otherwise it builds one LayoutAnalysis over the positions and hands it to
 * TestRule once per rule, in list order, so all rule failures land in the same list. An
 * InvalidLayoutException becomes a single InvalidLayout error, and any rule errors already added
 * stay in the list. TestRule writes normalised counts back into the Rule, so validating changes
 * the rule objects it is given.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace NormeRex.WebDesktopCommon.Layout
{
    /// <summary>
    /// Rule is set only on errors built by CreateValidationError; InvalidLayout errors leave it
    /// null.
    /// </summary>
    public class ValidationError
    {
        public enum ErrorType
        {
            InvalidLayout   = 0,
            RuleFailed      = 1
        }

        public ValidationError()
        {

        }

        public string Message
        {
            get;
            set;
        }

        public ErrorType Type
        {
            get;
            set;
        }

        public Rule Rule {
            get;
            set;
        }
    }

    public static class LayoutValidation
    {
        /// <summary>
        /// Returns an empty list, never null, when the layout passes; callers test Count rather
        /// than catching exceptions.
        /// </summary>
        public static List<ValidationError> Validate(SingleLayoutEditor state, LayoutEditorPopulation layoutEditorPopulation)
        {
            List<ValidationError>       errors = new List<ValidationError>();

            // These asserts run only in debug builds and state the precondition that the position
            // list fills the whole Width by Height grid.
            System.Diagnostics.Debug.Assert(state.NumPositions == (state.Width * state.Height));
            System.Diagnostics.Debug.Assert(state.NumPositions == state.LayoutPositions.Count);

            //
            // Check layout size first
            //
            if ((layoutEditorPopulation.Width != state.Width) || (layoutEditorPopulation.Height != state.Height))
            {
                ValidationError     error = new ValidationError();

                error.Type = ValidationError.ErrorType.InvalidLayout;
                error.Message
                    = string.Format(Text.ValidationLayoutSizeIncorrect, layoutEditorPopulation.Width, layoutEditorPopulation.Height);

                // Returning here means no rule is tested on a wrongly sized layout, so the caller
                // sees exactly one error.
                errors.Add(error);
                return errors;
            }

            //
            // Test all rules
            //
            try
            {
                var         mergedTypes = layoutEditorPopulation.GetMergedTypesSingle();
                // One analysis is shared by every rule, so group and replicate counts are computed
                // once per validation.
                LayoutAnalysis layoutAnalysis
                                = new LayoutAnalysis(state.LayoutPositions, layoutEditorPopulation.SampleTypes, true, mergedTypes);

                foreach (var rule in layoutEditorPopulation.Rules)
                    TestRule(rule, layoutAnalysis, errors);
            }
            catch (LayoutAnalysis.InvalidLayoutException e)
            {
                ValidationError error = new ValidationError();

                error.Type = ValidationError.ErrorType.InvalidLayout;
                error.Message = e.Message;

                errors.Add(error);
            }

            return errors;
        }

        public static void TestRule(Rule rule, LayoutAnalysis layoutAnalysis, List<ValidationError> errors)
        {
            // This count drives the group checks, gates the replicate checks and is reused by the
            // match check at the end. Before the exact-count test, equal min and max with no exact
            // count are folded into NumGroups: min 3, max 3 gives NumGroups 3. With min and max
            // both 0, NumGroups stays 0 and nothing is checked.
            int         numGroups   = layoutAnalysis.GetNumGroupsOfType(rule.TypeId);
            bool        boolTest;
            int         n,
                        group,
                        numReplicates;

            //
            // Normalise the max and min number of groups
            //
            if ((rule.MaxNumGroups == rule.MinNumGroups) && (rule.NumGroups == 0))
                rule.NumGroups = rule.MaxNumGroups;

            //
            // Is this a rule for the exact number of groups?
            //
            if (rule.NumGroups != 0)
            {
                // An exact count replaces the min and max tests entirely, so they are ignored
                // whenever NumGroups is nonzero.
                if (rule.NumGroups != numGroups)
                    errors.Add(CreateValidationError(rule, string.Format(Text.ValidationNumberOfGroupsWrong, rule.NumGroups, layoutAnalysis.GetSampleTypeNameFromTypeId(rule.TypeId), numGroups)));
            }
            else
            {
                //
                // No requirements on number of groups?
                //
                if ((rule.MinNumGroups != 0) && (numGroups < rule.MinNumGroups))
                    errors.Add(CreateValidationError(rule, string.Format(Text.ValidationNumberOfGroupsLessThanMinimum, rule.MinNumGroups, layoutAnalysis.GetSampleTypeNameFromTypeId(rule.TypeId), numGroups)));

                // A bound of zero means no limit: with min 2, max 0 and 5 groups, no error is
                // added.
                if ((rule.MaxNumGroups != 0) && (numGroups > rule.MaxNumGroups))
                    errors.Add(CreateValidationError(rule, string.Format(Text.ValidationNumberOfGroupsMoreThanMax, rule.MaxNumGroups, layoutAnalysis.GetSampleTypeNameFromTypeId(rule.TypeId), numGroups)));
            }

            //
            // Is there any point checking replicates?
            //
            if (numGroups > 0)
            {
                //
                // Normalise the max and min number of replicates
                //
                if ((rule.MaxNumReplicates == rule.MinNumReplicates) && (rule.NumReplicates == 0))
                    rule.NumReplicates = rule.MaxNumReplicates;

                //
                // Check that the AllGroupsSameReplicates has been specified properly
                //
                boolTest = layoutAnalysis.GetReplicatesConsistent(rule.TypeId);
                // boolTest is reused by every branch below. If the rule demands equal replicates
                // but the groups differ, this error is added, and the later branches may add more
                // for the same rule.
                if ((rule.AllGroupsSameReplicates == true) && (boolTest == false))
                    errors.Add(CreateValidationError(rule, string.Format(Text.ValidationReplicatesInconsistentWithAllGroupsSetAsTrue, layoutAnalysis.GetSampleTypeNameFromTypeId(rule.TypeId))));

                //
                // The simple case - they're all the same value
                //
                if ((rule.NumReplicates != 0))
                {
                    //
                    // Special case - where the replicates within a group aren't consistent...
                    //
                    if (boolTest == false)
                    {
                        // Only the first group that breaks the required count is reported, so a
                        // rule yields one such error however many groups are wrong. That group
                        // number is passed straight to GetGroupNameForDisplay, with no offset
                        // added.
                        group = layoutAnalysis.GetFirstGroupWhichDoesNotHaveSpecifiedReplicates(rule.TypeId, rule.NumReplicates);
                        numReplicates = layoutAnalysis.GetNumReplicates(rule.TypeId, group);
                        errors.Add(CreateValidationError(rule, string.Format(Text.ValidationReplicatesNotConsistentBetweenGroups, rule.NumReplicates, layoutAnalysis.GetSampleTypeNameFromTypeId(rule.TypeId), layoutAnalysis.GetGroupNameForDisplay(rule.TypeId, group), numReplicates)));
                    }
                    else
                    {
                        // Because every group has the same replicate count here, the group at
                        // index 0 stands for all of them.
                        numReplicates = layoutAnalysis.GetNumReplicatesZeroIndex(rule.TypeId, 0);

                        if (rule.NumReplicates != numReplicates)
                            errors.Add(CreateValidationError(rule, string.Format(Text.ValidationNumberOfReplicatesWrong, rule.NumReplicates, layoutAnalysis.GetSampleTypeNameFromTypeId(rule.TypeId), numReplicates)));
                    }
                }
                else
                {
                    //
                    // The requirements were specified seperately for each group.
                    //
                    // NOTE - it's important that this is done after the above test, as the rule may
                    // have specified ALL groups have the same number of replicates, but not specified
                    // the generic rule. This will be captured above, as well as what the value must be.
                    //
                    if (boolTest == false)
                    {
                        // When the rule requires equal replicates, the mismatch was already
                        // reported above, so the per-group min and max checks are skipped.
                        if (rule.AllGroupsSameReplicates == false)
                        {
                            for (n = 0; n < numGroups; n ++)
                            {
                                // Each group is checked on its own. With min 2 and replicate
                                // counts 3 and 1, one error is added, for the second group.
                                numReplicates = layoutAnalysis.GetNumReplicatesZeroIndex(rule.TypeId, n);

                                // The loop index is zero-based, so the lowest group number is
                                // added before naming the group: with lowest group 1, index 0 is
                                // shown as group 1.
                                if ((rule.MinNumReplicates != 0) && (numReplicates < rule.MinNumReplicates))
                                    errors.Add(CreateValidationError(rule, string.Format(Text.ValidationNumberOfReplicateLessThanMinimumForGroup, rule.MinNumReplicates, layoutAnalysis.GetSampleTypeNameFromTypeId(rule.TypeId), numReplicates, layoutAnalysis.GetGroupNameForDisplay(rule.TypeId, n + layoutAnalysis.GetLowestGroupNum(rule.TypeId)))));

                                if ((rule.MaxNumReplicates != 0) && (numReplicates > rule.MaxNumReplicates))
                                    errors.Add(CreateValidationError(rule, string.Format(Text.ValidationNumberOfReplicateMoreThanMaximumForGroup, rule.MaxNumReplicates, layoutAnalysis.GetSampleTypeNameFromTypeId(rule.TypeId), numReplicates, layoutAnalysis.GetGroupNameForDisplay(rule.TypeId, n + layoutAnalysis.GetLowestGroupNum(rule.TypeId)))));
                            }
                        }
                    }
                    else
                    {
                        // With consistent replicates, a single value from index 0 is compared
                        // against the bounds instead of one check per group.
                        if ((rule.MinNumReplicates != 0) || (rule.MaxNumReplicates != 0))
                        {
                            numReplicates = layoutAnalysis.GetNumReplicatesZeroIndex(rule.TypeId, 0);

                            if ((rule.MinNumReplicates != 0) && (numReplicates < rule.MinNumReplicates))
                                errors.Add(CreateValidationError(rule, string.Format(Text.ValidationNumberOfReplicatesLessThanMinimum, rule.MinNumReplicates, layoutAnalysis.GetSampleTypeNameFromTypeId(rule.TypeId), numReplicates)));

                            if ((rule.MaxNumReplicates != 0) && (numReplicates > rule.MaxNumReplicates))
                                errors.Add(CreateValidationError(rule, string.Format(Text.ValidationNumberOfReplicatesMoreThanMax, rule.MaxNumReplicates, layoutAnalysis.GetSampleTypeNameFromTypeId(rule.TypeId), numReplicates)));
                        }
                    }
                }
            }

            //
            // Check a 'match groups in' rule
            //
            if (rule.MatchGroupsInTypeId != 0)
            {
                // A MatchGroupsInTypeId of zero turns this check off. It also runs when this type
                // has no groups, so zero groups here against two in the other type is still an
                // error.
                int     matchingNumGroups = layoutAnalysis.GetNumGroupsOfType(rule.MatchGroupsInTypeId);

                if (matchingNumGroups != numGroups)
                    errors.Add(CreateValidationError(rule, string.Format(Text.ValidationMatchingGroupsSizeMismatch, layoutAnalysis.GetSampleTypeNameFromTypeId(rule.TypeId), numGroups, layoutAnalysis.GetSampleTypeNameFromTypeId(rule.MatchGroupsInTypeId), matchingNumGroups)));
            }
        }

        /// <summary>
        /// Every error from a failed rule carries the RuleFailed type and a reference to the rule
        /// that produced it.
        /// </summary>
        private static ValidationError CreateValidationError(Rule rule, string message)
        {
            ValidationError error = new ValidationError();
            error.Message = message;
            error.Rule = rule;
            error.Type = ValidationError.ErrorType.RuleFailed;
            return error;
        }
    }
}
