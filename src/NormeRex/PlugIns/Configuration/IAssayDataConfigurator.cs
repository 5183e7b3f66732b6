/*
 * Sets up assay data under a WPF owner window, each call returning a DataMigrationReport.
 */
namespace NormeRex.PlugIns.Configuration
{
    using System.Windows;

    using NormeRex.PlugIns.Configuration;

    public interface IAssayDataConfigurator
    {
        DataMigrationReport Initialize( Window ownerWindow );

        DataMigrationReport SetDataRoot( string path, Window ownerWindow );
    }
}
