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

        [Fact]
        public void NaturalStringComparerSortsANameBeforeItsNumberedForm()
        {
            using (var comparer = new NaturalStringComparer())
            {
                var sorted = new[] { "Plate1", "Plate" }.OrderBy(x => x, comparer).ToArray();
                Assert.Equal(new[] { "Plate", "Plate1" }, sorted);
            }
        }

        [Fact]
        public void XmlNodeHelperCreatesAPathWhoseFirstStepIsMissing()
        {
            var document = new System.Xml.XmlDocument();
            document.LoadXml("<Settings />");

            var node = new NormeRex.Common.XmlNodeHelper(document).GetNodeByXPath("Plate/Name", document.DocumentElement);

            Assert.Equal("<Settings><Plate><Name /></Plate></Settings>", document.OuterXml);
            Assert.Same(document.DocumentElement.FirstChild.FirstChild, node);
        }

        [Fact]
        public void TheSingleInstanceCheckTakesAMutexThatItsOwnerAbandoned()
        {
            var name = "{A603E267-A1B4-405A-89D3-CBEF404AA817" + System.Diagnostics.Process.GetCurrentProcess().ProcessName + "}";
            var abandoned = new System.Threading.Mutex(false, name);
            var owner = new System.Threading.Thread(() => abandoned.WaitOne());
            owner.Start();
            owner.Join();

            System.Threading.Mutex mutex = null;
            Assert.True(NormeRex.Common.SingleProcessInstance.Validate(ref mutex));
            mutex.ReleaseMutex();
            mutex.Dispose();
            abandoned.Dispose();
        }

        [Fact]
        public void AnObserverThatUnsubscribesWhenNotifiedLeavesTheOthersNotified()
        {
            var observable = new NormeRex.PlugIns.Observable<int>();
            var first = new Observer();
            var second = new Observer();
            first.Token = observable.Subscribe(first);
            observable.Subscribe(second);

            observable.Track(5);
            observable.Track(6);

            Assert.Equal(new[] { 5 }, first.Seen);
            Assert.Equal(new[] { 5, 6 }, second.Seen);
        }

        private sealed class Observer : NormeRex.PlugIns.IObserver<int>
        {
            public System.IDisposable Token { get; set; }
            public System.Collections.Generic.List<int> Seen { get; } = new System.Collections.Generic.List<int>();

            public void OnChanged(int value)
            {
                Seen.Add(value);
                Token?.Dispose();
            }
        }
    }
}
