/*
 * Contract for reading and writing the launcher's stored measurement settings.
 */
using NormeRex.Desktop.Nivo.Launcher.Models;

namespace NormeRex.Desktop.Nivo.Launcher.Configuration {
    public interface INivoSettingsProvider {
        NivoLauncher Load();
        void Save(NivoLauncher settings);
    }
}
