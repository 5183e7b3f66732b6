using System;
using System.Xml.Serialization;

namespace NormeRex.Data.Xml
{
	/// <remarks/>
	[Serializable, XmlType(Namespace = "http://www.normerex.com/matrixtransformanalysis")]
	public enum SampleGroupNumbers
	{
		/// <remarks/>
		Include,
		
		/// <remarks>Group numbers left out of the sample column (the sample table columns editor).</remarks>
		IgnoreGroups,
		
		/// <remarks>Group numbers left out for sample types with one group (the sample table columns editor).</remarks>
		UseGroupsUnlessFewerThanTwo,
	}
}
