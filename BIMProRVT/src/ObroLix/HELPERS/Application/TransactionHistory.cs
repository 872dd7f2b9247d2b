using System.Collections.Generic;
using System.Linq;

namespace ObroLix.HELPERS.Application
{
    /// <summary>
    /// A simple manager to track the status of Transactions between Revit and the BIM360 Committer.
    /// </summary>
    internal class TransactionHistory
    {
        /// <summary>
        /// One history per session, shared through Instance.
        /// </summary>
        private static readonly TransactionHistory _instance = new TransactionHistory();

        private bool _trackAddedOrModifiedIds;

        /// <summary>
        /// The transaction data from the previous Transaction.
        /// </summary>
        public TransactionData PreviousTransactionData { get; private set; }

        /// <summary>
        /// A running history of previous Transaction events in the current Revit session.
        /// </summary>
        private List<TransactionData> _transactionDatas { get; set; }

        /// <summary>
        /// If set to true any unique ElementIds that are included in an "Added" or "Modified" 
        /// Transaction are tracked in a running set of AddedOrModifiedIds.
        /// 
        /// Only "Deleted" ElementIds are ignored.
        /// </summary>
        public bool TrackAddedOrModifiedIds
        {
            get => _trackAddedOrModifiedIds;
            // Any assignment clears the collected IDs, even when the value does not change, so
            // tracking starts empty.
            set
            {
                _trackAddedOrModifiedIds = value;
                AddedOrModifiedIds.Clear();
            }
        }

        /// <summary>
        /// A running list of Added or Modified ElementIds in the current Revit session.
        /// </summary>
        public List<string> AddedOrModifiedIds { get; private set; }

        public static TransactionHistory Instance => _instance;

        private TransactionHistory()
        {
            _transactionDatas = new List<TransactionData>();
            AddedOrModifiedIds = new List<string>();
        }

        /// <summary>
        /// Always records the transaction, even when ID tracking is off.
        /// </summary>
        public void SetPreviousTransaction(TransactionData transactionData)
        {
            _transactionDatas.Add(transactionData);
            PreviousTransactionData = transactionData;

            if (TrackAddedOrModifiedIds)
            {
                AddedOrModifiedIds.AddRange(transactionData.AddedUniqueIdElementInfos);
                AddedOrModifiedIds.AddRange(transactionData.ModifiedUniqueIdElementInfos);
                // Removes IDs seen in earlier transactions, keeping the first occurrence order.
                AddedOrModifiedIds = AddedOrModifiedIds.Distinct().ToList();
            }
        }
    }
}
