/*
 * Read-only record of one fit attempt: the settings passed in, the point list used, whether it
 * succeeded and the result. The fields cannot be reassigned, but the point list is held by
 * reference, so later changes to that list show here.
 */
using System.Collections.Generic;
using Dripper2.Analysis;
using FitMethods;

namespace AssayPlugIns.Analysis
{
	public class MantaFitResultWithMethod
	{
		public readonly string fitMethod;
		public readonly string weightMethod;
		public readonly bool isXAxisLog;
		public readonly bool logDataX;
		public readonly bool logDataY;
		public readonly List<FitPoint> fitPoints;
		public readonly bool success;
		public readonly MantaFitResult result;

		public MantaFitResultWithMethod(string fitMethod, string weightMethod
				, bool isXAxisLog, bool logDataX, bool logDataY
				, List<FitPoint> fitPoints, bool success, MantaFitResult result)
		{
			this.fitMethod = fitMethod;
			this.weightMethod = weightMethod;
			this.isXAxisLog = isXAxisLog;
			this.logDataX = logDataX;
			this.logDataY = logDataY;
			this.fitPoints = fitPoints;
			this.success = success;
			this.result = result;
		}
	}
}
