/*
 * Transaction contract with one Commit method; it declares no rollback.
 */
namespace NormeRex.PlugIns.Interfaces
{
	public interface ITransaction
	{
		void Commit();
	}
}
