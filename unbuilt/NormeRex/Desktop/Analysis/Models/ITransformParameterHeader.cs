/*
 * Read-only contract exposing a string identifier and an optional byte number.
 */
using System.Windows;
using NormeRex.Data;

namespace NormeRex.Desktop.Analysis.Models
{
    public interface ITransformParameterHeader
    {
        string Id { get; }
        /// <summary>
        /// Nullable, so an implementer may report no number.
        /// </summary>
        byte? TransNum { get; }
        
    }
}
