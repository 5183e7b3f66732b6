/*
 * Script input type that adds nothing, handing its event parameters straight to OrdinaryScriptIn.
 */
using NormeRex.Scripting.Events.EventModelParameters;

namespace NormeRex.Scripting.Events.EventModels
{
	public class CalculatedEventIn : OrdinaryScriptIn
	{
		public CalculatedEventIn(EventParametersBase parameters)
			: base(parameters)
		{
		}
	}
}
