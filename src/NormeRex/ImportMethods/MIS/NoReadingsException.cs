/*
 * Empty exception type, thrown when endpoint data holds no valid reading.
 */
using System;

namespace NormeRex.ImportMethods.MIS
{
	class NoReadingsException : Exception
	{
	}
}
