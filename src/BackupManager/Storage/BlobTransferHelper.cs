using System;
using System.ComponentModel;
using Microsoft.WindowsAzure.Storage.Blob;

namespace BackupManager.Storage
{
    public class BlobTransferHelper
    {
        /// <summary>
        /// Raised when an upload ends, with its error if it failed.
        /// </summary>
        public event EventHandler<AsyncCompletedEventArgs> TransferCompleted;

        public void UploadBlobAsync(CloudBlockBlob blob, string fileName)
        {
            // The continuation runs whether the upload succeeded or failed; on success t.Exception
            // is null, so handlers get a null Error. The blob is passed as UserState.
            blob.UploadFromFileAsync(fileName).ContinueWith(t =>
            {
                if (TransferCompleted != null)
                    TransferCompleted(this, new AsyncCompletedEventArgs(t.Exception, false, blob));
            });
        }
    }
}
