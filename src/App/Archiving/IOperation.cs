/*
 * Contract for one named, identified option with a settable boolean Value.
 */
namespace App.Archiving
{
	internal interface IOperation
	{
		string Id { get; }

		string Name { get; }

		string Description { get; }

		bool Value { get; set; }

	}
}
