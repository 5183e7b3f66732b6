using System;

namespace NormeRex.PlugIns.Saam
{
	public static class MtaKnownNotifications
	{
	    public static readonly NotificationKind StandardCurveFitSampleOutsideOfTheRange = new NotificationKind(new Guid("C9863279-5FC8-4A57-B7A6-9D65B6E727AC"), "Some of the samples are outside of the quantification range of the curve.", new[] { "MtaGenerated" });

	    public static readonly NotificationKind StandardCurveFitWeightMethodinfinite = new NotificationKind(new Guid("EF14621F-0C63-43D4-876A-A45B7B47FC9C"), "Standard Curve Fit transform results a calibrator with infinite weight which may unexpectedly skew the fit. ", new[] { "MtaGenerated" });

	    public static readonly NotificationKind BestFitScoreAllZero = new NotificationKind(new Guid("98547AC8-1371-45CF-881D-5E6BBFAC2758"), "When searching for the best fit all fits scored zero.", new[] { "MtaGenerated" });

	    public static readonly NotificationKind ConcentrationsContainsZero = new NotificationKind(new Guid("CAA0C7E1-FAED-4054-96F4-25616AEE9BE0"), "Some of the concentrations are zero.", new[] { "MtaGenerated" });

		public static readonly NotificationKind CalculationErrorsOccurred = new NotificationKind(new Guid("6CD8A3E6-9800-4254-B4D6-44CC152A81CF"), null, new[] { "MtaGenerated" });

	    public static readonly NotificationKind EventGenerationFailedWarning = new NotificationKind(new Guid("62ebcecf-a33f-4f33-8dbb-08af14065f77"), null, new[] { "MtaGenerated" });

	    public static readonly NotificationKind LocalOnCalculationStartedScriptWarning = new NotificationKind(new Guid("a83154d9-212b-477f-8bda-4e7c781468c5"), null, new[] { "MtaGenerated" });
	    
	    public static readonly NotificationKind GlobalOnCalculationStartedScriptWarning = new NotificationKind(new Guid("749206ac-6747-44de-bd47-ad98d012bb30"), null, new[] { "MtaGenerated" });

		public static readonly NotificationKind ReplicatesValuesNotEqual = new NotificationKind(new Guid("17d14cfb-01ed-44d1-a1fe-584023264487"), null, new[] { "MtaGenerated" });

		public static readonly NotificationKind CurveNotFitted = new NotificationKind(new Guid("90A4894E-DD60-4388-B177-25FC0A10D030"), null, new[] { "MtaGenerated" });

		public static readonly NotificationKind CurveNotFound = new NotificationKind(new Guid("246C090D-A77F-4D9B-9970-8AC2F992F147"), null, new[] { "MtaGenerated" });
	    
#if !KIT
		/// <summary>
		///     Creates custom notification instance, allows user generate notification from scripts
		/// </summary>
		public static NotificationKind CreateCustom()
		{
			return new NotificationKind(Guid.NewGuid(), null, new[] { "MtaGenerated" });
		}
#endif
	}
}
