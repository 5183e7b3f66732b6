using log4net;
using System;
using System.Reflection;

namespace NormeRex.Common
{
  public static class ApplicationInformation
  {
    private static readonly AssemblyTitleAttribute assemblyTitleAttribute;
    private static readonly AssemblyCompanyAttribute assemblyCompanyAttribute;
    private static readonly AssemblyCopyrightAttribute assemblyCopyrightAttribute;
    private static readonly AssemblyProductAttribute assemblyProductAttribute;

    static ApplicationInformation()
    {
      // Defaults are assigned first so that, if anything below throws, the properties still hold
      // empty strings rather than null.
      try
      {
        Title = string.Empty;
        CompanyName = string.Empty;
        Copyright = string.Empty;
        ProductName = string.Empty;

        // GetEntryAssembly can return null, for example when called from unmanaged code; then no
        // attributes are read and the fallbacks below apply.
        var assembly = Assembly.GetEntryAssembly();
        if (Equals(assembly, null) == false)
        {
          var attributes = assembly.GetCustomAttributes(false);

          for (int i = 0; i < attributes.Length; i++)
          {
            var attribute = attributes[i];
            var attributeType = attribute.GetType();
            // The type comparison is exact, so subclasses of these attributes are not picked up,
            // and if a type appears twice the later one wins.
            if (Equals(attributeType, typeof(AssemblyTitleAttribute)))
            {
              assemblyTitleAttribute = attribute as AssemblyTitleAttribute;
            }
            if (Equals(attributeType, typeof(AssemblyCompanyAttribute)))
            {
              assemblyCompanyAttribute = attribute as AssemblyCompanyAttribute;
            }
            if (Equals(attributeType, typeof(AssemblyCopyrightAttribute)))
            {
              assemblyCopyrightAttribute = attribute as AssemblyCopyrightAttribute;
            }
            if (Equals(attributeType, typeof(AssemblyProductAttribute)))
            {
              assemblyProductAttribute = attribute as AssemblyProductAttribute;
            }
          }
        }

        if (Equals(assemblyTitleAttribute, null) == false)
        {
          Title = assemblyTitleAttribute.Title;
        }
        if (Equals(assemblyCompanyAttribute, null) == false)
        {
          // Strips every "Ltd." occurrence before trimming, e.g. "NormeRex Ltd." becomes
          // "NormeRex".
          CompanyName = assemblyCompanyAttribute.Company.Replace("Ltd.", string.Empty).Trim();
        }
        else
        {
          CompanyName = "NormeRex";
        }
        if (Equals(assemblyCopyrightAttribute, null) == false)
        {
          Copyright = assemblyCopyrightAttribute.Copyright;
        }
        if (Equals(assemblyProductAttribute, null) == false)
        {
          ProductName = assemblyProductAttribute.Product;
        }
        else
        {
          ProductName = "NormeRex Desktop";
        }
      }
      catch (Exception ex)
      {
        // Catching here keeps a failed lookup from becoming a type initialization error on the
        // first property access.
        Logger.Write
          .Error("Failed to get application information from assembly.", ex);
      }
    }

    public static string Title { get; }
    public static string CompanyName { get; }
    public static string Copyright { get; }
    public static string ProductName { get; }
  }
}
