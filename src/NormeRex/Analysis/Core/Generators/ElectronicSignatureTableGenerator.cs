/*
 * Builds the electronic-signature section of a report from string values held in the generator
 * context's extensions. If a disable reason is present, it emits a red text item with a
 * not-enabled message and stops. Otherwise it reads the signature definitions and the optional
 * user names, then loads signature records from the protocol file and the results file, turning
 * each record into one table row. Protocol rows come before result rows. If neither file yields a
 * row, an error text item replaces the table.
 */
using System;
using NormeRex.Analysis.Core.Generators.GeneratorBases;
using NormeRex.Data;
using NormeRex.Data.Persistence;
using NormeRex.Data.Report;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using System.Linq;
using System.Collections.Generic;
using NormeRex.Analysis.Core.Helpers;
using NormeRex.PlugIns.CalculationLogging;
using NormeRex.Security.Data.Models;

namespace NormeRex.Analysis.Core.Generators
{
	public class ElectronicSignatureTableGenerator : ReportItemGeneratorBase
	{
		public ElectronicSignatureTableGenerator(IGeneratorContext generatorContext, ElectronicSignatureReport reportItem) : base(generatorContext, reportItem, false)
		{
			if (reportItem == null) throw new ArgumentNullException("reportItem");
			this.m_repItem = reportItem;
		}

		protected override IEnumerable<ITableData> GeneratePrivate(int zContainerNum)
		{
			ZContainerNum = zContainerNum;
			var reportItemId = GetReportItemId(zContainerNum);
			if (GeneratorContext.GetExtensions().ContainsKey("ElectronicSignaturesDisableReason"))
			{
				// The value "EnhancedSecurityDisabled" names Enhanced Security in the message; any
				// other reason value names Electronic Signatures.
				string errorString = GeneratorContext.GetExtensions()["ElectronicSignaturesDisableReason"] == "EnhancedSecurityDisabled"
					? string.Format(FeatureIsNotEnabled, "Enhanced Security")
					: string.Format(FeatureIsNotEnabled, ElectronicSignatures);

				yield return new TextData { Title = ElectronicSignatures, Id = reportItemId, SheetName = ReportElementMacrosHelper.ApplyMacros(m_repItem.SheetName, zContainerNum), Color = "Red", Text = errorString};

				// Logging and the early stop run only if the caller asks for another item after
				// the text item.
				LogError(errorString);
				yield break;
			}

			ElectronicSignaturesUserData[] userDatas = null;
			// When the names value is empty, userDatas stays null, so every row uses the record's
			// own user name and is struck through.
			if (!String.IsNullOrEmpty(GeneratorContext.GetExtensions()["EnhancedSecurityUsersFullNames"]))
			{
				userDatas = ModelSerializer.DeserializeString<ElectronicSignaturesUserData[]>(GeneratorContext.GetExtensions()["EnhancedSecurityUsersFullNames"], true) ?? new ElectronicSignaturesUserData[] { };
			}
			var signsDefs = ModelSerializer.DeserializeString<ElectronicSignatureDefinitions>(GeneratorContext.GetExtensions()["ElectronicSignaturesDefinitions"]);
			var pathProtocol = GeneratorContext.GetExtensions()["ProtocolElectronicSignaturesFilePath"];
			var pathResult = GeneratorContext.GetExtensions()["ResultElectronicSignaturesFilePath"];

			var data = new ElectronicSignatureTableData {
				Title = ElectronicSignatures,
				Id = reportItemId,
				SheetName = ReportElementMacrosHelper.ApplyMacros(m_repItem.SheetName, zContainerNum),
				Rows = GetRows(pathProtocol, signsDefs, userDatas, Protocol).Concat(GetRows(pathResult, signsDefs, userDatas, Results)).ToList()
			};
			if (data.Rows.Any())
			{
				yield return data;
			}
			else
			{
				// Reached when both files are missing, have no Sign list, or hold no signatures.
				string errorString = "An error text was generated for unsigned protocol/results: This content has not been electronically signed.";
				LogError(errorString);
				yield return new TextData {Title = data.Title, Id = reportItemId, TextStyle = ReportTextStyle.Error, Text = "This content has not been electronically signed.", SheetName = data.SheetName};
			}
}

		protected override IEnumerable<ITableData> GenerateEmptyPrivate(int zContainerNum)
		{
			var reportItemId = GetReportItemId(zContainerNum);
			// Stands in for the section with an empty text item under the same id.
			yield return TableData.CreateEmpty<TextData>(reportItemId);
		}

		private const string Protocol = "Protocol";
		private const string Results = "Results";
		private const string ElectronicSignatures = "Electronic Signatures";
		private const string FeatureIsNotEnabled = "{0} feature is not enabled.";
		private readonly ReportItemBase m_repItem;

		private IEnumerable<ElectronicSignatureTableData.Row> GetRows(string filePath, ElectronicSignatureDefinitions electronicSignatureDefinitions, ElectronicSignaturesUserData[] userDatas, string title)
		{
			// The file is read again each time the sequence is enumerated; a null result or a
			// missing Sign list yields no rows.
			var signs = ModelSerializer.DeserializeFile<Signs>(filePath);

			if (signs?.Sign == null)
				yield break;
			foreach (var sign in signs.Sign)
			{
				yield return GetRow(electronicSignatureDefinitions, userDatas, title, sign);
			}
		}

		private ElectronicSignatureTableData.Row GetRow(ElectronicSignatureDefinitions electronicSignatureDefinitions, ElectronicSignaturesUserData[] userDatas, string title, SignsSign sign)
		{
			// The first user whose UserId equals the record's is used; with no match, the
			// fallbacks below apply.
			var user = userDatas?.FirstOrDefault(x => x.UserId.Equals(sign.UserId));
			var reason = electronicSignatureDefinitions?.Reason?.FirstOrDefault(x => x.Id == sign.ReasonId);
			// The reason text falls back to the raw ReasonId. A row is struck through unless a
			// matched user has IsValid set to true.
			return new ElectronicSignatureTableData.Row {
				DateTime = GetDateTime(sign),
				OperationInfo = GetOperationInfo(reason?.Result ?? sign.ReasonId, title),
				UserFullName = user?.UserFullName ?? sign.UserName,
				IsStrikethrough = user?.IsValid != true
			};
		}

		private string GetDateTime(SignsSign sign)
		{
			// Parsed with the current culture, then shown as 24-hour time followed by day, full
			// month name and four-digit year.
			return DateTime.Parse(sign.DateTime).ToString("HH:mm dd MMMM yyyy");
		}

		private string GetOperationInfo(string reasonResult, string title)
		{
			// For example, title "Protocol" with reason "Approved" gives "Protocol Approved by",
			// and the user name follows it in the row.
			return $"{title} {reasonResult} by";
		}
	}
}
