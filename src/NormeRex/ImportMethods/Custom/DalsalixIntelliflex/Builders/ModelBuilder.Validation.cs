using System.Collections.Generic;
using System.Linq;
using NormeRex.ImportMethods.Custom.DalsalixIntelliflex.SupportedHeaders;

namespace NormeRex.ImportMethods.Custom.DalsalixIntelliflex.Builders
{
	public partial class ModelBuilder
	{
		/// <summary>
		/// Every supported header that is required for compatibility must have matched a column.
		/// </summary>
		private bool ValidateRequiredModels(IEnumerable<ISupportedHeader> matchedHeaders)
		{
			var matched = matchedHeaders.ToList();
			return SupportedHeaders.Where(x => x.IsRequiredForCompatibility).All(matched.Contains);
		}
	}
}
