/*
 * A dictionary from int keys to SampleInfo with no added members.
 */
using System.Collections.Generic;
using static NormeRex.Data.Layout.LayoutDetails;

namespace NormeRex.Layout.Sampling.Models
{
    public class SampleShape : Dictionary<int, SampleInfo>
    {
    }
}
