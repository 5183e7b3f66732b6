/*
 * Turns each metadata entry from a provider into a FixedMacro keyed by its short name, leaving out
 * the data file name entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.PlugIns;
using System.Diagnostics.CodeAnalysis;

namespace NormeRex.Macro.Desktop
{
  public class MetadataMacroBundle : MacroBundleBase
  {

    private readonly NormeRex.PlugIns.DataImport.IMetadataProvider metadataProvider;
    /// <summary>
    /// Short names listed here are never exposed as macros, and matching is exact and
    /// case-sensitive, so "datafilename" would still pass.
    /// </summary>
    private readonly string[] metaDataToExclude = new string[1] { "DataFilename" };

    public MetadataMacroBundle(IMacroKeyStyle style, NormeRex.PlugIns.DataImport.IMetadataProvider metadataProvider) 
      : base(style)
    {
      if (metadataProvider == null) throw new ArgumentNullException("metadataProvider");
      this.metadataProvider = metadataProvider;
    }

    private NormeRex.PlugIns.DataImport.IMetadataProvider MetadataProvider
    {
      get { return this.metadataProvider; }
    }

    private string[] MetaDataToExclude
    {
      get { return this.metaDataToExclude; }
    }

    protected override IEnumerable<IMacro> EnumeratePrivate()
    {
      // A null result from GetMetaData becomes an empty sequence. The filter and projection are
      // deferred, so they run each time the result is enumerated.
      return this.MetadataProvider.GetMetaData()?.Where((c) => !this.MetaDataToExclude.Contains(c.ShortName))
                                                .Select((c) => (IMacro)new FixedMacro(c.ShortName, c.LongName, c.Value))
                                                ?? Enumerable.Empty<IMacro>();
    }
  }
}
