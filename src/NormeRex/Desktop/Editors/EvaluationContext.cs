/*
 * Bundles a dialog session manager, a transform analysis context and a transform index behind
 * IEvaluationContext; all three are set once in the constructor and only read afterwards.
 */
using System;

using NormeRex.PlugIns.PropertyGrid;

namespace NormeRex.Desktop.Editors
{
	public class EvaluationContext : IEvaluationContext
	{
		private readonly IDialogSessionManager _sessionManager;
		private readonly ITransformAnalysisContext _transformContext;
		private readonly int _uCurrentTransformIndex;

		public EvaluationContext(
			IDialogSessionManager sessionManager,
			ITransformAnalysisContext transformContext,
			int uCurrentTransformIndex)
		{
			// Both references are required and throw ArgumentNullException when missing; the index
			// is not checked, so any int, negatives included, is stored as given.
			_sessionManager = sessionManager ?? throw new ArgumentNullException(nameof(sessionManager));
			_transformContext = transformContext ?? throw new ArgumentNullException(nameof(transformContext));
			_uCurrentTransformIndex = uCurrentTransformIndex;
		}

		public IDialogSessionManager SessionManager => _sessionManager;

		public ITransformAnalysisContext TransformContext => _transformContext;

		public int UTransformIndex => _uCurrentTransformIndex;
	}
}
