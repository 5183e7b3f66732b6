/*
 * A section yields its transform parameter headers through GetParameters.
 */
using System.Collections.Generic;
using NormeRex.Data;

namespace NormeRex.Desktop.Analysis.Models
{
    public interface ITransformParameterSection
    {
        IEnumerable<ITransformParameterHeader> GetParameters();
    }
}
