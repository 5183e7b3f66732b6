namespace NormeRex.Tests
{
    using System;
    using System.Collections.Generic;
    using System.Reflection;
    using NormeRex.Data.Xml;
    using NormeRex.MatrixTransform.EditorControl.Helpers;
    using Xunit;

    /// <summary>
    /// The logic beneath the MatrixTransform editor control (043, issue 13): the array edits it makes on the protocol's
    /// MatrixTransform model, the XML fragments its property editors hold, and the percentage transform's reference
    /// labels. Its screens are WPF (which Mono cannot load); the array edits are internal, so the tests reach them by name.
    /// </summary>
    public class TransformEditorTests
    {
        private static object Sequence(string name, Type item, params object[] args)
        {
            var type = typeof(TransformsSettingsHelper).Assembly.GetType(
                "NormeRex.MatrixTransform.EditorControl.AnalysisExtensions.MatrixTransformAnalysisSequenceExtensions", true);
            var method = type.GetMethod(name, BindingFlags.Static | BindingFlags.Public).MakeGenericMethod(item);
            return method.Invoke(null, args);
        }

        [Fact]
        public void TransformsAreAddedMovedAndRemovedInTheProtocolsArrays()
        {
            var first = new Transform { ClassName = ClassName.MatrixExpression };
            var second = new Transform { ClassName = ClassName.Factor };
            var third = new Transform { ClassName = ClassName.Percentage };

            // Adding to a protocol without transforms starts the array.
            var transforms = (Transform[])Sequence("Add", typeof(Transform), null, first);
            transforms = (Transform[])Sequence("Add", typeof(Transform), transforms, second);
            transforms = (Transform[])Sequence("Add", typeof(Transform), transforms, third);
            Assert.Equal(new[] { first, second, third }, transforms);

            // A negative target moves the transform to the end.
            Assert.Equal(2, Sequence("Move", typeof(Transform), transforms, 0, -1));
            Assert.Equal(new[] { second, third, first }, transforms);

            transforms = (Transform[])Sequence("RemoveAt", typeof(Transform), transforms, 1);
            Assert.Equal(new[] { second, first }, transforms);
            transforms = (Transform[])Sequence("RemoveAt", typeof(Transform), transforms, 5);
            Assert.Equal(2, transforms.Length);

            // Removing the last one leaves no array at all (the element is left out of the XML).
            transforms = (Transform[])Sequence("RemoveAt", typeof(Transform), transforms, 0);
            Assert.Null(Sequence("RemoveAt", typeof(Transform), transforms, 0));
        }

        [Fact]
        public void InsertingBeyondTheEndIsRefused()
        {
            var error = Assert.Throws<TargetInvocationException>(
                () => Sequence("InsertAt", typeof(Transform), null, new Transform(), 1));
            Assert.IsType<ArgumentException>(error.InnerException);

            var a = new Transform();
            var b = new Transform();
            var inserted = (Transform[])Sequence("InsertAt", typeof(Transform), new[] { a }, b, 0);
            Assert.Equal(new[] { b, a }, inserted);
        }

        [Fact]
        public void ReportContentItemsRoundTripThroughTheEditorsXmlFragments()
        {
            var items = new[]
            {
                new TransformContentReportContent { ItemId = "T1", Include = true, SheetName = "Fit" },
                new TransformContentReportContent { ItemId = "T2", Include = false }
            };

            var xml = MatrixTransformAnalysisSerializer.SerializeItems(items, "Content");

            var read = MatrixTransformAnalysisSerializer.DeserializeItems<TransformContentReportContent>(xml);
            Assert.Equal(2, read.Length);
            Assert.Equal("T1", read[0].ItemId);
            Assert.True(read[0].Include);
            Assert.Equal("Fit", read[0].SheetName);
            Assert.Equal("T2", read[1].ItemId);
            Assert.False(read[1].Include);

            Assert.Equal(string.Empty, MatrixTransformAnalysisSerializer.SerializeItems<TransformContentReportContent>(null, "Content"));
            Assert.Null(MatrixTransformAnalysisSerializer.DeserializeItems<TransformContentReportContent>(string.Empty));
        }

        [Fact]
        public void PercentageReferenceLabelsFollowTheLayoutsGroups()
        {
            TransformsSettingsHelper.GetPercentageValues(new Dictionary<int, int>(), out var p0, out var p100);
            Assert.Equal("0", p0);
            Assert.Equal("100", p100);

            TransformsSettingsHelper.GetPercentageValues(new Dictionary<int, int> { { 25, 1 }, { 24, 3 } }, out p0, out p100);
            Assert.Equal("NSB", p0);
            Assert.Equal("B01", p100);

            TransformsSettingsHelper.GetPercentageValues(new Dictionary<int, int> { { 25, 2 }, { 24, 0 } }, out p0, out p100);
            Assert.Equal("NSB1", p0);
            Assert.Equal("100", p100);
        }
    }
}
