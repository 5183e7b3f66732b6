/*
 * Attribute taking a string argument that its constructor ignores and stores nowhere.
 */
using System;

namespace Authorisation.UpgradeSteps
{
	internal class AssemblyInfoAttribute : Attribute
	{
		public AssemblyInfoAttribute(string str)
		{
		}
	}
}
