namespace NormeRex.Tests
{
    using System.Threading.Tasks;
    using NormeRex.Desktop.Notifications;
    using NormeRex.PlugIns.Notifications;
    using Xunit;

    /// <summary>
    /// The popups of 048's desktop container (its IPopupControllerFactory, which the splash screen and the Analysis
    /// program's busy window show through): one controller owns one popup, made when first shown. The container itself
    /// is not in yet (README, "Left out of the build").
    /// </summary>
    public class SharedDesktopContainerTests
    {
        private class Popup : IPopup
        {
            public int Showings;
            public int CloseRequests;

            public event PopupEventHandler Shown;
            public event PopupEventHandler Closed;

            public void Show()
            {
                Showings++;
            }

            public void Tell() => Shown?.Invoke(this);

            public void RequestClose()
            {
                CloseRequests++;
                Closed?.Invoke(this);
            }

            public Task RequestCloseAsync()
            {
                RequestClose();
                return Task.CompletedTask;
            }
        }

        [Fact]
        public void APopupIsMadeOnceShownUntilItSaysSoAndClosedOnceAShowing()
        {
            int made = 0;
            var controller = new PopupControllerFactory().Create(() => { made++; return new Popup(); });

            Task showing = controller.Show();
            Assert.False(showing.IsCompleted);
            Assert.Same(showing, controller.Show());
            controller.Popup.Tell();
            Assert.True(showing.IsCompleted);

            controller.Close();
            controller.Close();
            Assert.Equal(1, controller.Popup.CloseRequests);

            controller.Show();
            controller.Dispose();
            Assert.Equal(1, made);
            Assert.Equal(2, controller.Popup.Showings);
            Assert.Equal(2, controller.Popup.CloseRequests);
        }
    }
}
