/*
 * Base for configuration sections, copying the id, type, custom name and instructions out of an
 * XML section object; a null section throws ArgumentNullException.
 */
namespace NormeRex.Desktop.Analysis.Models
{
    using System;
    using NormeRex.Data.Xml;

    public class ConfigSectionBase
    {
        readonly assaySectionID id;
        readonly assaySectionType type;

        protected ConfigSectionBase(assaySection section)
        {
            if (section == null)
            {
                throw new ArgumentNullException(nameof(section));
            }

            id = section.id;
            type = section.type;
            CustomName = section.customName;
            Instructions = section.instruction;
        }

        public assaySectionID Id => id;

        public assaySectionType Type => type;

        /// <summary>
        /// Subclasses may replace the name taken from the section, for example to supply a default.
        /// </summary>
        public string CustomName { get; protected set; }

        public string Instructions { get; set; }
    }
}
