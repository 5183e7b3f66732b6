/*
 * Holds one layout parameter's settings as public read-write properties with no validation, and
 * implements ITransformParameterHeader so it can be handled alongside other parameter headers.
 */
using System.ComponentModel;
using NormeRex.Data.Xml;

namespace NormeRex.Desktop.Analysis.Models
{
    public class ParamLayoutDetails : ITransformParameterHeader
    {
        public string Id { get; set; }
        /// <summary>
        /// Nullable, so an unset number stays null rather than zero.
        /// </summary>
        public byte? TransNum { get; set; }
        public string Description { get; set; }
        public string DefaultValue { get; set; }
        public string DefaultValues { get; set; }
        public assaySectionParamLayoutMode Mode { get; set; }
        public string EditableTypes { get; set; }
        public bool IsReadOnly { get; set; }
    }
}
