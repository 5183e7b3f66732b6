/*
 * Exception carrying a message and an optional wrapped cause.
 */
using System;

namespace NormeRex.AnalysisPlugins
{
	public class MatrixTransformException : Exception
	{
		/// <summary>
		/// Omitting the cause passes null to the base constructor.
		/// </summary>
		public MatrixTransformException(string message, Exception innerExeption = null) : base(message, innerExeption)
		{
		}
	}
}
