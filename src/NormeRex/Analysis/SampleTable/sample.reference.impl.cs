/*
 * Describes one sample row of the sample table: the SampleInfo, its position references, an
 * optional display name and color, and a numeric parameter. Which parts are set depends on the
 * factory. FromSample sets only the sample. FromConcentration adds the concentration as Parameter,
 * plus the positions. FromDoseDilution adds the dilution as Parameter, plus name, color and
 * positions. The setters are private, so each reference keeps the values its factory gave it.
 */
using System.Collections.Generic;
using System.Linq;
using static NormeRex.Data.Layout.LayoutDetails;

namespace NormeRex.Analysis.SampleTable
{
    public class SampleReference : ISampleReference
    {
        private readonly SampleInfo _sample;

        /// <summary>
        /// This stays null for references made by FromSample. Name and Color stay null unless
        /// FromDoseDilution sets them, and Parameter is then 0. SampleNameColumn falls back to the
        /// layout's name and color when Name or Color is null.
        /// </summary>
        private IReadOnlyList<IPositionReference> _positions;
        private string _name;
        private string _color;
        private double _parameter;

        private SampleReference(SampleInfo sample)
        {
            _sample = sample;
        }

        public SampleInfo Sample
        {
            get { return _sample; }
        }

        public IReadOnlyList<IPositionReference> Positions
        {
            get { return _positions; }

            private set { _positions = value; }
        }

        public string Name
        {
            get { return _name; }
            private set { _name = value; }
        }

        public string Color
        {
            get { return _color; }
            private set { _color = value; }
        }

        public double Parameter
        {
            get { return _parameter; }
            private set { _parameter = value; }
        }

        public static SampleReference FromSample(SampleInfo sample)
        {
            return new SampleReference(sample);
        }

        public static SampleReference FromConcentration(SampleInfo sample, double concentration, IEnumerable<IPositionReference> positions)
        {
            // ToArray copies the sequence, so later changes to the source do not reach Positions.
            // A null positions argument makes ToArray throw.
            return new SampleReference(sample)
            {
                Parameter = concentration,
                Positions = positions.ToArray()
            };
        }

        public static SampleReference FromDoseDilution(
                                    SampleInfo sample,
                                    double dilution,
                                    string sampleName, 
                                    string sampleColor,
                                    IEnumerable<IPositionReference> positions)
        {
            return new SampleReference(sample)
            {
                Parameter = dilution,
                Name = sampleName,
                Color = sampleColor,
                Positions = positions.ToArray()
            };
        }
    }
}
