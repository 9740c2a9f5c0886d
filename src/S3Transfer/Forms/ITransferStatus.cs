using System;
using System.Collections.Generic;

using ThreadMessagesSpace;

namespace S3Transfer.Forms
{
    /// <summary>
    /// The transfer-status window as the central thread and the form's tests see it
    /// (implemented by TransferStatus).
    /// </summary>
    public interface ITransferStatus
    {
        object Invoke(Delegate method, params object[] args);
        void AddTreeNode(ThreeStateTreeNode tn, List<string> dirNotRequired);
        void Midway(string key);
        void ListFinished(CentralCommMsg com);
        void RetryFails(WorkSheet workSheet);
        void RemoveItem(string key);
        void continueButtonAction();
    }
}
