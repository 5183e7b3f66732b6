namespace MantaNetPlaSettings

{
	using System;

	public class Helpers
	{
		/// <summary>
		/// Compared ordinally by DisplayConstraint, so changing this text changes which stored
		/// settings read as standard-curve constraints.
		/// </summary>
		public const string FromStandardCurve = "From Standard Curve";
		// This is the value that is used in ConstraintA and ConstraintD
		// when the constraint comes from the Standard Curve information

		/// <summary>
		/// Returns a string description of the fit setting
		/// </summary>
		public static string GetFitDescription(MantaNetPlaSettingsMethod method)
		{
			// A null method gives the same "4PL" description as an absent Fit attribute.
			if (method == null || !method.FitSpecified)
			{
				// Schema has default of 4pl so if FitSpecified is false
				// then default value is to be assumed
				return "4PL";
			}
			else
			{
				switch (method.Fit)
				{
					case MantaNetPlaSettingsMethodFit.Item4PL:
						return "4PL";
					case MantaNetPlaSettingsMethodFit.Item5PL:
						return "5PL";
					case MantaNetPlaSettingsMethodFit.Item4PLConstrainedA:
						return String.Format("4PL - parameter a constrained {0}", 
							DisplayConstraint(method.ConstraintA));
					case MantaNetPlaSettingsMethodFit.Item4PLConstrainedD:
						return String.Format("4PL - parameter d constrained {0}", 
							DisplayConstraint(method.ConstraintD));
					case MantaNetPlaSettingsMethodFit.Item4PLConstrainedAD:
						return String.Format("4PL - parameter constrained a {0} and parameter d constrained {1}", 
							DisplayConstraint(method.ConstraintA),
							DisplayConstraint(method.ConstraintD));
					case MantaNetPlaSettingsMethodFit.Item5PLConstrainedA:
						return String.Format("5PL - parameter a constrained {0}", 
							DisplayConstraint(method.ConstraintA));
					case MantaNetPlaSettingsMethodFit.Item5PLConstrainedD:
						return String.Format("5PL - parameter d constrained {0}", 
							DisplayConstraint(method.ConstraintD));
					case MantaNetPlaSettingsMethodFit.Item5PLConstrainedAD:
						return String.Format("5PL - parameter a constrained {0} and parameter d constrained {1}", 
							DisplayConstraint(method.ConstraintA),
							DisplayConstraint(method.ConstraintD));
					// Reached only for an integer cast to the enum outside the eight defined
					// members.
					default:
						return "(Unrecognised setting)";
				}
			}
		}

		private static string DisplayConstraint(string constraint)
		{
			// Ordinal string equality: ConstraintA or ConstraintD must hold exactly "From Standard
			// Curve" to be shown as taken from the standard curve; any other text, including
			// different casing, is shown as a literal value.
			if (constraint == FromStandardCurve)
			{
				return "as determined by Standard curve";
			}
			else
			{
				// A null constraint concatenates as empty, giving just "to ".
				return "to " + constraint;
			}
		}
	}
}
