/*
 * Runs a series of curve fits through MantaFitFactory.CreateAndIterpolate and keeps every attempt,
 * successful or not, in the order it was made. AddFit stores the settings it was called with, so
 * AddAnotherFit repeats the most recent settings on a new point list; called before any AddFit, it
 * passes null methods and false flags. Results can be read by position, filtered to successes, or
 * ranked by R2.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex;
using NormeRex.PlugIns;
using Dripper2.Analysis;
using FitMethods;

namespace AssayPlugIns.Analysis
{
	public class MantaFitMulti
	{
		readonly List<MantaFitResultWithMethod> mantaFitResultWithMethods = new List<MantaFitResultWithMethod>();
		MantaFitFactory.operationOnMantaFit op = null;
		string weightMethod = null;

		public MantaFitMulti()
		{
		}

		bool isXAxisLog = false;
		bool logDataX = false;
		bool logDataY = false;
		string fitMethod = null;

		public bool AddFit(List<FitPoint> fitPoints, string fitMethod, string weightMethod
				, bool isXAxisLog, bool logDataX, bool logDataY, MantaFitFactory.operationOnMantaFit op = null)
		{
			this.fitMethod = fitMethod;
			this.weightMethod = weightMethod;
			this.isXAxisLog = isXAxisLog;
			this.logDataX = logDataX;
			this.logDataY = logDataY;
			this.op = op;

			MantaFitResult mantaFitResult;
			bool success = MantaFitFactory.CreateAndIterpolate(fitMethod, weightMethod
				, isXAxisLog, logDataX, logDataY
				, fitPoints
				, null
				, op
				, out mantaFitResult);

			// Failed fits are stored too, so positions stay in call order and index 0 is always
			// the first fit added.
			mantaFitResultWithMethods.Add(new MantaFitResultWithMethod(fitMethod, weightMethod
				, isXAxisLog, logDataX, logDataY, fitPoints, success, mantaFitResult));

			return success;
		}

		public bool AddAnotherFit(List<FitPoint> fitPoints)
		{
			return AddFit(fitPoints, this.fitMethod, this.weightMethod
				, this.isXAxisLog, this.logDataX, this.logDataY, this.op);
		}

		public MantaFitResultWithMethod this[int index]
		{
			get
			{
				return mantaFitResultWithMethods[index];
			}
		}

		public IEnumerable<MantaFitResultWithMethod> GetResultsSuccess()
		{
			return mantaFitResultWithMethods.Where(x => x.success);
		}

		/// <summary>
		/// Returns the successful fit with the highest R2
		/// </summary>
		public MantaFitResultWithMethod GetBestResultR2()
		{
			if (!mantaFitResultWithMethods.Any())
			{
				throw new InvalidProgramException();
			}
			// The sort is ascending and stable, so Last gives the highest R2, and with a tie (say
			// 0.98 and 0.98) the later-added fit. If entries exist but none succeeded, the
			// sequence is empty and Last throws InvalidOperationException.
			var ordered = GetResultsSuccess().OrderBy(methodAndResult => methodAndResult.result.mantaFit.GetR2());
			return ordered.Last();
		}
	}
}
