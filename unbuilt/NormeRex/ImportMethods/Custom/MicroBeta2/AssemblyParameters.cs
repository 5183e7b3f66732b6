/// <summary>
/// Holds a fixed release-date constant for this assembly.
/// </summary>
internal static class AssemblyParameters
{
  public static readonly System.DateTime ReleaseDate = new System.DateTime(2024, 6, 27);
}
