using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System.Diagnostics;

namespace NormeRex.WebDesktopCommon.Layout
{
	public partial class LayoutEditorPopulation
	{
		/// <summary>
		/// Filled lazily by GetTypeMatches.
		/// </summary>
		private List<List<int>> matchedTypes;

		public LayoutEditorPopulation()
		{
			Rules = new List<Rule>();
			ContainerName = "LayoutEditor";
            MultipleLayout = MultipleLayoutType.ThumbsVertical.ToString();
            GroupNumbering = Layout.GroupNumbering.Absolute.ToString();
        }

        [XmlAttribute]
        public bool IsMultiple { get; set; }

        [XmlAttribute]
        public string ContainerName { get; set; }

        [XmlAttribute]
        public string MultipleLayout { get; set; }

        [XmlAttribute]
        public string CalibratorGroups { get; set; }

        [XmlAttribute]
        public bool GroupCalibratorTypes { get; set; }

        [XmlAttribute]
        public string GroupNumbering { get; set; }

        [XmlAttribute]
        public bool SelectCalibratorsAverageOption { get; set; }

        [XmlAttribute]
        public string SelectCurveByGroupTypes { get; set; }

        [XmlAttribute]
        public string CurveSelection { get; set; }

		public List<int> GetErasableTypes()
		{
			if (!EraseOnly)
				throw new InvalidOperationException("Not an EraseOnly type");

			// Type 1 is never returned unless a rule with zero groups names it.
			var sampleTypeIds = SampleTypes.Where(c => c.Id != 1 /* Blank */).Select(c => c.Id);
			var ruleTypeIds = Rules.Select(c => c.TypeId).Distinct();

			var remaining = sampleTypeIds.Where(c => !ruleTypeIds.Contains(c));
			var remainingOnly = remaining.Select(c => c);

			var rulesNoGroups = Rules.Where(c => c.NumGroups == 0);
			var rulesNoGroupsOnly = rulesNoGroups.Select(c => c.TypeId).Distinct();

			// Types with zero-group rules come first, then types with no rule at all; a type in
			// both is not possible since the second set excludes ruled types.
			return rulesNoGroupsOnly.Concat(remainingOnly).ToList();
		}

        public IEnumerable<int> GetMergedTypesSingle()
        {
            var result = new List<int>();

            var rules = Rules.Where(c => c.MergeGroupsWithType != 0);
            foreach (var rule in rules)
            {
                result.Add(rule.MergeGroupsWithType);
                result.Add(rule.TypeId);
            }

            // Both sides of each merge rule are returned, each id once.
            return result.Distinct();
        }

		/// <summary>
		/// In a pair layout, groups are defined by19 each ID. This function expands the rules then returns
		/// a list of lists. Each list in the result contains type IDs that need to correlate with each other,
		/// whereby groups will be a positional index into that grouping. For example if the types A0,B0,C0,A1,B1,C1
		/// were defined in the rules, each containing one group, this would return {{A,B,C}} (one list, containing 3 IDs).
		/// Groups will be defined by the user for A0 and A1. When the layout is generated, lists A0:{C0,B0} and A1:{C1,B1}
		/// will be generated using the groups defined by the user for A0 and A1.
		/// </summary>
		public List<List<int>> GetMatchedTypes()
		{
			Debug.Assert(SampleTypes != null);
			Debug.Assert(SampleTypes.Count > 0);

			var result = new List<List<int>>();

			var typeIds = SampleTypes.Where(c => c.Id != 1 /* Blank */).Select(c => c.Id);
			foreach (var typeId in typeIds)
			{
				var test = new List<int>();
				test.Add(typeId);
				result.Add(test);
			}

            var pairs = Rules
                .Where(c => c.MatchGroupsInTypeId != 0)
                .Select(c => new { A = c.TypeId, B = c.MatchGroupsInTypeId });
            foreach (var pair in pairs)
            {
                // A list holding both A and B is skipped, so a repeated pair changes nothing.
                var matches = result.Where(c => c.Contains(pair.A) && !c.Contains(pair.B) ||
                    !c.Contains(pair.A) && c.Contains(pair.B));
                // All lists in matches lose A and B, then the largest gets both back, so the two
                // types end up in one list even when each already sat in a different multi-type
                // list. Example: {4,7},{8} with A=7,B=8 gives {4,7,8},{}.
                var existing = matches.OrderByDescending(c => c.Count).FirstOrDefault();
                if (existing == null)
                    continue;
                foreach (var match in matches)
                {
                    match.Remove(pair.A); // can't just remove the matched pair
                    match.Remove(pair.B); // because we could have 4-7-8 for instance so when A=4,B=7 gets merged and then B=8 needs to merge too
                }
                existing.Add(pair.A);
                existing.Add(pair.B);
            }


			// Types never named in a matching rule stay alone and are dropped here, as are lists
			// emptied by merging.
			var filtered = result.Where(c => c.Count > 1).ToList();

			var matchNumGroups = 0;
			foreach (var sublist in filtered)
			{
				foreach (var typeId in sublist)
				{
					// A rule counts for a type whether the type is its TypeId or its
					// MatchGroupsInTypeId; rules with zero groups are ignored, so a type may lack
					// a count without failing the check.
					var rule = Rules.Where(c => c.TypeId == typeId || c.MatchGroupsInTypeId == typeId).Where(c => c.NumGroups != 0).Select(c => c.NumGroups).Distinct();
					int max = rule.Count();
					if (max > 1)
						throw new ArgumentException("types with pair groups have different number of groups defined");

					// The first non-zero count found becomes the reference for the rest of the
					// check, and it is shared across all sublists, not reset per sublist.
					if (matchNumGroups == 0)
						matchNumGroups = rule.FirstOrDefault();
					else
					{
						int check = rule.FirstOrDefault();
						if (check != 0)
						{
							if (matchNumGroups != check)
								throw new ArgumentException(string.Format("types with pair groups have different number of groups: {0} != {1}", matchNumGroups, check));
						}
					}


				}
			}
			return filtered;
		}

		/// <summary>
		/// Return the next available type ID that matches another type. This is used to index the "second" matching group while generating
		/// the layout
		/// </summary>
		public List<int> GetTypeMatches(int typeId)
		{
			// Computed once and cached; changes to Rules or SampleTypes afterwards are not seen.
			if (this.matchedTypes == null)
			{
				this.matchedTypes = GetMatchedTypes();
			}

			var match = this.matchedTypes.Where(c => c.Contains(typeId));

			// Null when the type matches no other type.
			return match.FirstOrDefault();

		}
	}

}
