/*
 * Builds the operation importers for a protocol. CreateImporters walks the protocol's unique
 * operations lazily and matches each one to at most one importer type. Every importer gets the
 * same plate dimensions, file version and that operation's repeat count.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.ImportMethods.Custom.Kaleido40.Model;

namespace NormeRex.ImportMethods.Custom.Kaleido40
{
	internal class MatrixImporterFactory
	{
		private ProtocolData ProtocolData { get; }

		private PlateDimensions Dimensions => ProtocolData.Dimensions;

		private Version Version => ProtocolData.Version;

		public MatrixImporterFactory(ProtocolData protocolData)
		{
			ProtocolData = protocolData ?? throw new ArgumentNullException(nameof(protocolData));
		}

		public IEnumerable<IOperationImporter> CreateImporters()
		{
			foreach (var operation in ProtocolData.GetOperations())
			{
				var operationImporters = CreateImporters(operation);

				foreach (var operationImporter in operationImporters)
					yield return operationImporter;
			}
		}

		private IEnumerable<IOperationImporter> CreateImporters(UniqueOperation uniqueOperation)
		{
			// Cases are tested top to bottom. An operation that matches several patterns, for
			// example a type that also implements ILightOperation, gets the first importer, so the
			// order of the cases matters.
			switch (uniqueOperation.Operation)
			{
				case absorbanceOperation a:
					return new AbsorbanceImporter(a, Dimensions, uniqueOperation.Repeats, Version).AsArray();
				case luminescenceUltraSensitiveOperation l:
					return new SingleChannelEndpointImporter(l, Dimensions, uniqueOperation.Repeats, Version).AsArray();

				case ITimeResolvedFluorescence f:
					return new TimeResolvedFluorescenceImporter(f, Dimensions, uniqueOperation.Repeats, Version).AsArray();

				case ILightOperation lightOperation:
					return new LightOperationImporter(lightOperation, Dimensions, uniqueOperation.Repeats, Version).AsArray();

				case fluorescencePolarizationOperation fp:
					return new FluorescencePolarizationImporter(fp, Dimensions, uniqueOperation.Repeats, Version).AsArray();
			}

			// Unsupported operations give no importer. KaleidoImporter then finds no importer for
			// their data blocks and skips them.
			return Enumerable.Empty<IOperationImporter>();
		}
	}
}
