namespace NormeRex.Tests
{
    using System.Linq;
    using NormeRex.Data.Xml;
    using NormeRex.Desktop.Wizard.Steps;
    using Xunit;

    /// <summary>
    /// The New Protocol Wizard's steps (047) beneath their screens: the measurements a new protocol gets.
    /// </summary>
    public class ProtocolWizardTests
    {
        private static readonly ProtocolWizardSettingsTechnology[] Technologies =
        {
            new ProtocolWizardSettingsTechnology { Name = "Absorbance (OD)", Formatting = ProtocolWizardSettingsTechnologyFormatting.DecimalPlaces, Precision = 3 },
            new ProtocolWizardSettingsTechnology { Name = "Counts", Formatting = ProtocolWizardSettingsTechnologyFormatting.SignificantFigures, Precision = 4 },
        };

        [Fact]
        public void WizardBuildsTheNewProtocolsMeasurementsWithTheirTechnologies()
        {
            var first = MeasurementsBuilder.BuildMatrix(MatrixType.Endpoint, Technologies[0], new MatrixDetails[0]);
            var second = MeasurementsBuilder.BuildMatrix(MatrixType.Kinetics, Technologies[1], new[] { first });

            Assert.Equal(new[] { "Raw1", "Raw2" }, new[] { first.Id, second.Id });
            Assert.Equal(new[] { "Endpoint 1", "Kinetic 1" }, new[] { first.Name, second.Name });
            Assert.Equal(MatrixNumericalFormattingType.DecimalPlaces, first.NumericalFormatting.Type);
            Assert.Equal(3, first.NumericalFormatting.Precision);

            var built = MeasurementsBuilder.Build(new[] { first, second }, new MeasurementsBuildOptions { KineticsIncludeTimeStamp = true }, Technologies).ToList();

            // Units come from the technology's name: the parenthesised suffix, or "Counts" itself.
            Assert.Equal(new[] { "OD", "Counts" }, built.Select(b => b.Matrix.Units));
            Assert.Same(Technologies[1], built[1].Technology);
            Assert.True(second.XAxisTypeSpecified);
            Assert.Equal(AxisType.Time, second.XAxisType);
            Assert.False(first.XAxisTypeSpecified);
        }

        [Fact]
        public void FieldMatricesAreCountedApartAndNamesContinueFromTheHighestNumber()
        {
            var existing = new[]
            {
                new MatrixDetails { Id = "Raw1", Name = "Endpoint 2", Type = MatrixType.Endpoint },
                new MatrixDetails { Id = "Raw2", Name = "Endpoint 5", Type = MatrixType.Endpoint },
                new MatrixDetails { Id = "Field1", Name = "Field 1", Type = MatrixType.Field },
            };

            var endpoint = MeasurementsBuilder.BuildMatrix(MatrixType.Endpoint, Technologies[0], existing);
            var field = MeasurementsBuilder.BuildMatrix(MatrixType.Field, Technologies[0], existing);

            Assert.Equal("Raw3", endpoint.Id);
            Assert.Equal("Endpoint 6", endpoint.Name);
            Assert.Equal("Field2", field.Id);
            Assert.Equal("Field 2", field.Name);
        }

        [Fact]
        public void OtherTechnologyKeepsTheUnitsTheMatrixHas()
        {
            var matrix = new MatrixDetails { Id = "Raw1", Name = "Endpoint 1", Type = MatrixType.Endpoint, Units = "RFU", DetectionTechnologyName = "Other" };

            var built = MeasurementsBuilder.Build(new[] { matrix }, new MeasurementsBuildOptions(), Technologies).Single();

            Assert.Equal("RFU", built.Matrix.Units);
            Assert.Null(built.Technology);
        }
    }
}
