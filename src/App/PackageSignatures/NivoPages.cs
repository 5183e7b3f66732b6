namespace App.PackageSignatures
{
   using System;
   using NormeRex.Desktop.Nivo.Automation;
   using NormeRex.PlugIns.Configuration;

   /// <summary>
   /// NivoPages main class
   /// </summary>
   internal class NivoPages : INivoPages
   {
      /// <summary>
      /// Held so the home URL is read from the settings on every call rather than fixed at
      /// construction.
      /// </summary>
      private readonly IExplorerSettings settings;

      /// <summary>
      /// Constructor for class.
      /// </summary>
      /// <param name="settings">The settings.</param>
      public NivoPages(IExplorerSettings settings)
      {
         this.settings = settings ?? throw new ArgumentNullException(nameof(settings));
      }

      private IExplorerSettings Settings => this.settings;

      /// <summary>
      /// Gets the home URL for the Nivo viewer.
      /// </summary>
      /// <returns>The home URL.</returns>
      public string GetHome()
      {
         // The start page of the viewer comes straight from the configured NivoUrlMain.
         return this.Settings.NivoUrlMain;
      }
   }
}
