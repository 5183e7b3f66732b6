/*
 * Produces the group number for each sample position. With zero replicates the starting group is
 * simply repeated. Otherwise each group value is emitted for up to a replicate count of positions
 * before incrementing, and the optional predicate can end a run early.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Core
{
	internal sealed class SampleIndexSequence
	{
		public SampleIndexSequence(uint replicates, Func<int, bool> isGroupEnd = null)
		{
			this._replicates = replicates;
			Func<int, bool> func;
			if ((func = isGroupEnd) == null)
			{
				func = new Func<int, bool>(NeverEndGroup);
			}
			this._isGroupEnd = func;
		}

		public IEnumerable<int> Generate(int group, int count)
		{
			// The field is a uint, so this branch is taken only when it is exactly 0.
			if (this._replicates <= 0U)
			{
				return RepeatGroup(group, count);
			}
			return this.GenerateIncrementing(group, count);
		}

		private static bool NeverEndGroup(int index)
		{
			return false;
		}

		private static IEnumerable<int> RepeatGroup(int group, int count)
		{
			return Enumerable.Repeat<int>(group, count);
		}

		private IEnumerable<int> GenerateIncrementing(int group, int count)
		{
			int value = group;
			int index = 0;
			while (index < count)
			{
				// For example, with group 5, count 4, 2 replicates and the default predicate, the
				// output is 5, 5, 6, 6. When the predicate returns true for an index, the current
				// run stops and the value increments.
				for (int replicate = 0; replicate < this._replicates; replicate++)
				{
					yield return value;
					if (this._isGroupEnd(index++))
					{
						break;
					}
				}
				value++;
			}
		}

		private readonly uint _replicates;

		private readonly Func<int, bool> _isGroupEnd;
	}
}
