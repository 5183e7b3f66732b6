/*
 * Holds the one loader that all asset classes share, bound to the assembly containing this code.
 */
using System.Reflection;
using NormeRex.Assets;

namespace NormeRex.Support
{
  internal static class ResourceHost
  {
    private static readonly ResourceLoader _resources = new ResourceLoader(Assembly.GetExecutingAssembly(), "Images", "Fonts", "Cursors");

    public static ResourceLoader Resources => _resources;
  }
}
