/*
 * Settings for a sample shape: increment and rectangular flags, fill and replicate direction
 * flags, replicates, group, and an optional read-only sample type id.
 */
using NormeRex.Data;

namespace NormeRex.Layout.Sampling.Models
{
    public interface ISampleShapeConfig
    {
        bool IsIncrement { get; set; }
        bool IsRectangularFill { get; set; }
        bool IsRepFillDirectionByRow { get; set; }
        bool IsFillDirectionByRow { get; set; }

        int? SampleTypeId { get; }
        int Replicates { get; set; }
        int Group { get; set; }
    }
}
