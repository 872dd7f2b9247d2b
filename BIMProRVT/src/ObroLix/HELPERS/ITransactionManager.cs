/*
 * Manages transactions: initialize, commit or roll back and restart, commit all, or roll back.
 */
namespace ObroLix.HELPERS
{
	internal interface ITransactionManager
	{
		bool ManageTransactions { get; }

		void CommitAndStartNewTransation();
		void RollbackAndStartNewTransaction();
		void Initialize();
		void CommitAll();
		void RollBack();
	}
}
