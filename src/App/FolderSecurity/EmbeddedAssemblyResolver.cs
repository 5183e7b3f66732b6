/*
 * Resolves assemblies the runtime cannot find by loading them from resources embedded in the
 * executing assembly. RegisterResolver subscribes ResolveAssembly to the current AppDomain's
 * AssemblyResolve event. Each request first reuses a loaded assembly with the same name and
 * culture. Otherwise it looks up a resource keyed by the lowercased simple name, inflates it in
 * memory and loads it, adding symbols when a matching pdb resource exists. Names that fail both
 * lookups are recorded under a lock, so repeat requests for them return null at once.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Threading;

namespace App.FolderSecurity
{
  internal static class EmbeddedAssemblyResolver  
  {
    /// <summary>
    /// Guards AttemptedAssemblies, the only dictionary written after the static constructor.
    /// </summary>
    private static object SyncLock;
    
    /// <summary>
    /// Keys are full requested names (args.Name); only the presence of a key is ever checked.
    /// </summary>
    private static Dictionary<string, bool> AttemptedAssemblies;
    /// <summary>
    /// Maps a lowercase simple name, culture-prefixed when a culture is set, to a manifest resource
    /// name; PdbResources uses the same keys.
    /// </summary>
    private static Dictionary<string, string> Resources;
    private static Dictionary<string, string> PdbResources;

    /// <summary>
    /// Stays 0 until the first RegisterResolver call sets it to 1.
    /// </summary>
    private static int _hasRegistered;

    static EmbeddedAssemblyResolver()  
    {
      SyncLock = new object();

      AttemptedAssemblies = new Dictionary<string, bool>();

      Resources = new Dictionary<string, string>();
      PdbResources = new Dictionary<string, string>();

      Resources.Add("processprivileges", "costura.processprivileges.dll.compressed");
      PdbResources.Add("processprivileges", "costura.processprivileges.pdb.compressed");

    }

    private static string CultureToString(CultureInfo culture)  
    {
      // A null culture and the invariant culture both yield an empty name, so they compare as
      // equal.
      if (culture == null)
      return "";

      return culture.Name;
    }

    private static Assembly ReadExistingAssembly(AssemblyName name)  
    {
      Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();

      for (int i = 0; i < assemblies.Length; i++)
      {
        Assembly assembly = assemblies[i];
        AssemblyName assemblyName = assembly.GetName();

        // Only name and culture are compared, so a loaded assembly of any version or public key
        // satisfies the request.
        if (String.Equals(assemblyName.Name, name.Name, StringComparison.InvariantCultureIgnoreCase))
        {
          if (string.Equals(CultureToString(assemblyName.CultureInfo), CultureToString(name.CultureInfo), StringComparison.InvariantCultureIgnoreCase))
          {
            return assembly;
          }
        }
      }
     
     return null;

    }

    private static void CopyStream(Stream input, Stream output)  
    {
      // 81920 bytes keeps the buffer under the 85000-byte large object heap threshold.
      byte[] buffer = new byte[81920];

      int read;
      while ((read = input.Read(buffer, 0, buffer.Length)) != 0)
      {
        output.Write(buffer, 0, read);
      }
    }

    private static Stream LoadStream(string fullName)   
    {
      Assembly thisAssembly = Assembly.GetExecutingAssembly();

      // Compressed resources are inflated fully into a MemoryStream and rewound to 0 so callers
      // read from the start.
      if (fullName.EndsWith(".compressed"))
      {
        using (Stream arch = thisAssembly.GetManifestResourceStream(fullName))
        using (DeflateStream ds = new DeflateStream(arch, CompressionMode.Decompress))
        {
          MemoryStream ms = new MemoryStream();
          CopyStream(ds, ms);

          ms.Position = 0;
          return ms;
        }
      }
      else
      {
        return thisAssembly.GetManifestResourceStream(fullName);
      }

    }

    private static Stream ReadStream(Dictionary<string, string> resourceNames, string assemblyName)  
    {

      string resourceName;
      // An unknown name yields null rather than an exception, which CreateAssembly treats as not
      // embedded.
      if (resourceNames.TryGetValue(assemblyName, out resourceName))
      {
        return LoadStream(resourceName);
      }

      return null;
    }

    private static byte[] ReadStreamBytes(Stream stream)  
    {
      byte[] buffer = new byte[stream.Length];

      int read = stream.Read(buffer, 0, buffer.Length);

      return buffer;
    }

    private static Assembly CreateAssembly(Dictionary<string, string> resources, Dictionary<string, string> pdbResources, AssemblyName name)  
    {
      // Example: "ProcessPrivileges, Culture=neutral" gives key "processprivileges"; culture
      // "fr-FR" would give "fr-FR.processprivileges".
      string assemblyName = name.Name.ToLowerInvariant();

      if (name.CultureInfo != null)
      {
        if (!String.IsNullOrEmpty(name.CultureInfo.Name))
        {
          assemblyName = name.CultureInfo.Name + "." + assemblyName;
        }
      }

      byte[] assemblyBytes;

      using (Stream assemblyStream = ReadStream(resources, assemblyName))
      {
        if (assemblyStream == null)
          return null;

        assemblyBytes = ReadStreamBytes(assemblyStream);
      }

      // Check whether we have symbols available:
      using (Stream pdbStream = ReadStream(pdbResources, assemblyName))
      {
        if (pdbStream != null)
        {
          var pdbBytes = ReadStreamBytes(pdbStream);
          return Assembly.Load(assemblyBytes, pdbBytes);
        }

      }

      return Assembly.Load(assemblyBytes);
    }

    public static Assembly ResolveAssembly(object sender, ResolveEventArgs args)  
    {
      AssemblyName assemblyName;

      Assembly loadedAssembly;

      lock (SyncLock)
      {
        // Skips names already known to fail, avoiding repeated resource reads.
        if (AttemptedAssemblies.ContainsKey(args.Name))
        {
          return null;
        }
      }

      // The lookups below run outside the lock, so two threads may both try the same name.
      assemblyName = new AssemblyName(args.Name);

      loadedAssembly = ReadExistingAssembly(assemblyName);

      if (loadedAssembly != null)
      {
        return loadedAssembly;
      }

      loadedAssembly = CreateAssembly(Resources, PdbResources, assemblyName);
      if (loadedAssembly != null)
      {
        return loadedAssembly;
      }

      lock (SyncLock)
      {
        AttemptedAssemblies[args.Name] = true;
      }

      // NOTE: This is what CLR's own resolution is; though we can not get too clever otherwise we lose debugging experience.
      if ((assemblyName.Flags & AssemblyNameFlags.Retargetable) != 0)
      {
        loadedAssembly = Assembly.Load(assemblyName);
      }

      return loadedAssembly;
    }
    
    public static void RegisterResolver()  
    {
      // Exchange returns the previous value, so only the first caller sees 0 and subscribes; every
      // later call returns without adding a second handler.
      int prev = Interlocked.Exchange(ref _hasRegistered, 1);

      if (prev == 1)
      return;
        
      AppDomain.CurrentDomain.AssemblyResolve += ResolveAssembly;
    }
  }
}
