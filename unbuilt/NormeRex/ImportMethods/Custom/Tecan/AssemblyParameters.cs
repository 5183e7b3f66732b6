/*
 * Exposes a single static read-only DateTime value, fixed when the type is initialized.
 */
using System;

static class AssemblyParameters
{
    public static readonly DateTime ReleaseDate = new DateTime(2024, 6, 27);
}
