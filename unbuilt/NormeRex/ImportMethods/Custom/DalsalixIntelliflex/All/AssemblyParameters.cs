/*
 * Holds a fixed release date as an internal static read-only value.
 */
using System;

static internal class AssemblyParameters
{
	public static readonly DateTime ReleaseDate = new DateTime(2024, 6, 27);
}
