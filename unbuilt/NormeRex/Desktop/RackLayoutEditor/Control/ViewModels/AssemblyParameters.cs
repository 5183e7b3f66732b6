/*
 * Exposes one fixed release date as a static read-only field.
 */
using System;

internal static class AssemblyParameters
{
	public static readonly DateTime ReleaseDate = new DateTime(2019, 1, 31);
}
