/*
 * Holds the home page address given at construction and returns it unchanged from GetHome.
 */
using NormeRex.Desktop.Nivo.Automation;

namespace App {
    internal class NivoPages : NormeRex.Desktop.Nivo.Automation.INivoPages {

        private readonly string home;

        public NivoPages(string home) {
            this.home = home;
        }

        private string Home => home;

        public string GetHome() => Home;
    }
}
