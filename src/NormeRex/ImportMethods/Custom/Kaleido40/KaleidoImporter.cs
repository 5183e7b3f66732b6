/*
 * Reads an already deserialized export model and serves it as plate containers, matrix names,
 * container IDs and metadata. The constructor builds protocol data from the model, asks the
 * factory for one importer per supported operation and derives the supported measurements from the
 * importers' matrix definitions. GetData then walks each screen, hands each operation block to the
 * importer whose operation name matches, and gathers the matrices it returns into one container
 * per screen. Metadata comes from the protocol, the first screen, the comments and any electronic
 * signatures.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.Data;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;
using NormeRex.ImportMethods.Custom.Kaleido40.Model;
using NormeRex.PlugIns.ImportMethod;

namespace NormeRex.ImportMethods.Custom.Kaleido40
{
	internal class KaleidoImporter
	{
		private export Model { get; }

		private MatrixImporterFactory ImporterFactory { get; }

		private IReadOnlyList<IOperationImporter> Importers { get; }

		public SupportedMeasurements Measurements { get; }

		public KaleidoImporter(export model)
		{
			Model = model ?? throw new ArgumentNullException(nameof(model));

			// The version string is parsed by System.Version, so a string that is not in version
			// format throws here and no importer is built.
			var protocolData = new ProtocolData(model.protocol, new Version(model.version));
			ImporterFactory = new MatrixImporterFactory(protocolData);
			// The factory's lazy sequence is materialized once, so the same importer instances
			// serve every screen and BuildMeasurements. Each instance also caches its own matrix
			// definition.
			Importers = ImporterFactory.CreateImporters().ToArray();
			// Must run after Importers is assigned, because BuildMeasurements reads it.
			Measurements = BuildMeasurements(protocolData.Dimensions);
		}

		public Containers<double> GetData()
		{
			return new Containers<double>(EnumerateContainers(), EnumerateMatrixNames().ToList());
		}

		public MetaData[] GetMeta()
		{
			return EnumerateMeta().ToArray();
		}

		public string[] GetContainerIDs()
		{
			// Each screen must have at least one operation block with at least one record, because
			// the barcode is read from the first record of the first block.
			return Model.protocol.screen.Select(x => x.measurementData[0].Items[0].Plate_Barcode).ToArray();
		}

		private IEnumerable<string> EnumerateMatrixNames()
		{
			return Measurements.Matrices.Select(x => x.Name);
		}

		private IEnumerable<Container<double>> EnumerateContainers()
		{
			foreach (var screen in Model.protocol.screen)
				yield return new Container<double>(ReadMatrices(screen));
		}

		/// <summary>
		/// Operation blocks that no importer handles, and null matrices from an importer, are
		/// skipped. A screen's container therefore holds only the matrices that could be read, in
		/// the order of its operation blocks.
		/// </summary>
		private IEnumerable<IMatrix<double>> ReadMatrices(exportProtocolScreen screen)
		{
			foreach (var data in screen.measurementData)
			{
				var matrices = ReadMatrices(data);

				if (matrices != null)
					foreach (var matrix in matrices)
						if (matrix != null)
							yield return matrix;
			}
		}

		private IMatrix<double>[] ReadMatrices(exportProtocolScreenOperationData operationData)
		{
			return GetImporter(operationData)?.Import(operationData);
		}

		private IOperationImporter GetImporter(exportProtocolScreenOperationData operationData)
		{
			// When several importers share an operation name, the first one in factory order wins.
			return Importers.FirstOrDefault(m => m.OperationName == operationData.operation_Name);
		}

		private SupportedMeasurements BuildMeasurements(PlateDimensions dimensions)
		{
			var matrices = Importers.SelectMany(x => x.MatrixDefinition).ToArray();

			return new SupportedMeasurements(
				matrices,
				dimensions.Width, dimensions.Height,
				false, false);
		}

		private IEnumerable<MetaData> EnumerateMeta()
		{
			// The serial number and start and end times come only from the first screen, so the
			// model must contain at least one screen.
			var screen = Model.protocol.screen[0];

			yield return MetaDataHelper.Create("Measurement Protocol Name", Model.protocol.name);
			yield return MetaDataHelper.Create("Instrument Serial Number", screen.instrumentSerialNumber);
			yield return MetaDataHelper.Create("File Version", Model.version);
			yield return MetaDataHelper.Create("Application Version", Model.application);
			yield return MetaDataHelper.Create("Measurements Started", ToUtcTimeString(screen.started));
			yield return MetaDataHelper.Create("Measurements Ended", ToUtcTimeString(screen.ended));

			// The comments entry is always emitted, even when it joins to an empty string.
			yield return GetCommentsMetaData();

			foreach (var meta in EnumerateElectronicSignaturesMeta())
				yield return meta;
		}

		private MetaData GetCommentsMetaData()
		{
			var commentString = string.Join(Environment.NewLine, Model.comments.Select(GetCommentSummary));
			return new MetaData("Comments", "Comments", commentString);
		}

		private string GetCommentSummary(commentsComment comment)
		{
			return $"{ToUtcTimeString(comment.timestamp)} {comment.type} ({comment.creatorID}) - {comment.text}";
		}

		private IEnumerable<MetaData> EnumerateElectronicSignaturesMeta()
		{
			var signatures = Model.electronicSignatures;

			// Null parts are tolerated. The protocol signatures give at most one entry, and each
			// measurement signature group with at least one signature gives its own entry.
			if (signatures?.Protocol?.electronicSignature?.Length > 0)
				yield return CreateMeta(signatures.Protocol.electronicSignature, "Protocol Electronic Signatures");

			if (signatures?.Measurement?.Length > 0)
				foreach (var signature in signatures.Measurement)
					if (signature?.electronicSignature?.Length > 0)
						yield return CreateMeta(signature.electronicSignature, "Measurement Electronic Signatures");
		}

		private MetaData CreateMeta(electronicSignature[] electronicSignatures, string title)
		{
			var signatureString = string.Join(Environment.NewLine, electronicSignatures.Select(GetSignatureSummary));
			return MetaDataHelper.Create(title ?? "", signatureString);
		}

		private string GetSignatureSummary(electronicSignature es)
		{
			return $"{ToUtcTimeString(es.Time)} {es.TypeOfSignature} - {es.Signer}";
		}

		private static string ToUtcTimeString(DateTime dateTime)
		{
			// DateTimeOffset reads the DateTime's Kind. UTC values keep a zero offset, while local
			// and unspecified values take the local offset before conversion. "O" then writes the
			// round-trip ISO 8601 form with a +00:00 offset.
			var dateTimeOffset = new DateTimeOffset(dateTime);
			return dateTimeOffset.ToUniversalTime().ToString("O");
		}
	}
}
