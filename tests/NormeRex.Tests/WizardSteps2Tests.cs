namespace NormeRex.Tests
{
    using System.Linq;
    using NormeRex.Data.Layout;
    using NormeRex.Data.Xml;
    using Xunit;

    /// <summary>
    /// The rules beneath the layouts step control (LayoutsManagementControl, shown by the Protocol Wizard for its
    /// LayoutManagementViewModel): the layout it hands to the layout editor when a single plate layout is edited in
    /// multiple plate mode (GetEditorLayout: RebuildForMultipleMode, then ToUserLayout). The control itself is WPF.
    /// </summary>
    public class WizardSteps2Tests
    {
        private const int Unused = 1;
        private const int Standard = 2;
        private const int Unknown = 3;

        private static SampleType[] SampleTypes() => new[]
        {
            new SampleType { Id = Unused, Name = "Unused" },
            new SampleType { Id = Standard, Name = "Std", InherentType = InherentType.Calibrator, InherentTypeSpecified = true },
            new SampleType { Id = Unknown, Name = "Unk", InherentType = InherentType.Unknown, InherentTypeSpecified = true },
        };

        private static LayoutDetails.Container Plate(params int[] typeIds) =>
            new LayoutDetails.Container(typeIds.Select(id => new LayoutDetails.SampleInfo(id, id == Unused ? 0 : 1)));

        [Fact]
        public void ASinglePlateLayoutGoesToTheMultiplePlateEditorAsOnePlateOnItsOwnCurve()
        {
            var layout = new LayoutDetails.Layout(SampleTypes(), 3, 2,
                new[] { Plate(Standard, Standard, Unknown, Unknown, Unused, Unused) });

            var editorLayout = layout.RebuildForMultipleMode().ToUserLayout();

            Assert.Null(editorLayout.SingleLayoutLight);
            var plate = Assert.Single(editorLayout.MultiLayout);
            Assert.True(plate.UseCurveContainerSpecified);
            Assert.Equal(1, plate.UseCurveContainer);
            Assert.True(plate.UseCurveTypeSpecified);
            Assert.Equal(Standard, plate.UseCurveType);
            Assert.Equal(new[] { Standard, Standard, Unknown, Unknown, Unused, Unused }, plate.LayoutPos.Select(p => p.TypeId));
            Assert.Equal(Enumerable.Range(1, 6), plate.LayoutPos.Select(p => p.Id));
            Assert.Equal(3, editorLayout.LayoutDimensions.Width);
        }

        [Fact]
        public void ALayoutAlreadyOfSeveralPlatesGoesToTheEditorAsItIs()
        {
            var layout = new LayoutDetails.Layout(SampleTypes(), 3, 2,
                new[] { Plate(Standard, Unknown, Unused, Unused, Unused, Unused), Plate(Unknown, Unknown, Unused, Unused, Unused, Unused) }, true);

            Assert.Same(layout, layout.RebuildForMultipleMode());
            Assert.Equal(2, layout.ToUserLayout().MultiLayout.Length);
        }

        [Fact]
        public void WithoutACalibratorThePlateNamesNoCurveType()
        {
            var layout = new LayoutDetails.Layout(new[] { SampleTypes()[0], SampleTypes()[2] }, 3, 2,
                new[] { Plate(Unknown, Unknown, Unknown, Unused, Unused, Unused) });

            var plate = layout.RebuildForMultipleMode().ToUserLayout().MultiLayout.Single();

            Assert.False(plate.UseCurveTypeSpecified);
            Assert.True(plate.UseCurveContainerSpecified);
        }
    }
}
