/*
 * Static exception field, null unless assigned, passed to logging calls that have no exception.
 */
using System;

namespace Shared
{
	sealed class ExceptionHolder
	{
		internal static Exception NullException;
	}
}
