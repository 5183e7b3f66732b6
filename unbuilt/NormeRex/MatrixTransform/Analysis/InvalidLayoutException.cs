/*
 * Declares an exception type that adds nothing to the base Exception.
 */
using System;

namespace NormeRex.MatrixTransform.Analysis
{
	public class InvalidLayoutException:Exception
	{
	}
}
