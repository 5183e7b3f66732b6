/*
 * Sets the assembly version and exposes a fixed release date, with one analyzer rule silenced only
 * around that class.
 */
using System;

[assembly: System.Reflection.AssemblyVersion("10.4.140.983")]
#pragma warning disable RCS1118 // Mark local variable as const.
internal static class AssemblyParameters
{
   public static readonly DateTime ReleaseDate = new DateTime(2024, 6, 27);
}
#pragma warning restore RCS1118 // Mark local variable as const.
