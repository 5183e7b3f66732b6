/*
 * Declares an empty marker interface, so implementing it adds no required members.
 */
using NormeRex.MatrixTransform.Inputs;

namespace NormeRex.MatrixTransform.Analysis.TransformData
{
    public interface ITransformData
    {
    }
}
