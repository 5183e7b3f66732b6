namespace NormeRex.Tests
{
    using System.Linq;
    using Xunit;

    public class CommonTests
    {
        [Fact]
        public void NaturalStringComparerOrdersDigitRunsByValue()
        {
            using (var comparer = new NaturalStringComparer())
            {
                var sorted = new[] { "Plate10", "Plate2", "Plate1" }.OrderBy(x => x, comparer).ToArray();
                Assert.Equal(new[] { "Plate1", "Plate2", "Plate10" }, sorted);
            }
        }
    }
}
