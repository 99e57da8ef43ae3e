namespace Perception.Cloud
{
    using SELDAVIKReporting;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Threading.Tasks;
    using Perception.Cloud.Interfaces;
    using System.Security.Cryptography;

    /// <summary>
    /// High-level class for managing the uploading of a report
    /// </summary>
    public class SELDAVIKReportUploader
    {
        #region Publics
        public enum ProgressState
        {
            ERROR = -1,
            IDLE,
            ZIPPING,
            ENCRYPTING,
            UPLOADING,
            REQUESTING_SAS,
            SUCCESS
        }

        public enum UploadResult
        {
            UNKNOWN = -1,
            SUCCESS = 0,
            BAD_REPORT,
            NO_CONNECTION,
            COMPRESSION_ERROR,
            ENCRYPTION_ERROR,
            BAD_SAS_REQUEST_URL,
            BAD_REQUEST,
            UNAUTHORIZED,
            FORBIDDEN,
            FILE_NOT_FOUND,
            UNKNOWN_SERVER_ERROR = 10
        }
        #endregion

        #region Private Vars
        private ProgressState currentState;
        private ICompressionManager compressionManager;
        private ICryptoManager cryptoManager;
        private ICloudManager cloudManager;
        #endregion

        #region Events
        public event EventHandler<ProgressState> ProgressStateChanged;
        #endregion

        #region Ctor
        public SELDAVIKReportUploader(ICompressionManager compressionManager, ICryptoManager cryptoManager, ICloudManager cloudManager)
        {
            this.compressionManager = compressionManager;
            this.cryptoManager = cryptoManager;
            this.cloudManager = cloudManager;
        }
        #endregion

        public Task<UploadResult> StartUpload(SELDAVIKReport report)
        {
            UploadResult result = UploadResult.SUCCESS;
            SELDAVIKLogger.Instance.LogMessage("Starting report upload");
            if (report == null)
            {
                SELDAVIKLogger.Instance.LogError("Error uploading SELDAVIKReport; report can not be \"null\"");
                return Task.FromResult(UploadResult.BAD_REPORT);
            }
            
            List<string> filesForUpload = new List<string>();
            // encypt files
            System.Security.Cryptography.SymmetricAlgorithm encryptionKey = cryptoManager.GenerateFileEncryptionKey();

            var connectivity = cloudManager.CheckConnectivity();
            if (!connectivity)
            {
                SELDAVIKLogger.Instance.LogError("Error uploading files; connectivity could not be validated");
                return Task.FromResult(UploadResult.NO_CONNECTION);
            }
            // handle some events to keep the UI in-the-loop
            ChangeState(ProgressState.ZIPPING);
            // create our compression directory
            string stagingDir = Path.Combine(Path.GetTempPath(), "clouduploadtool");
            if (!Directory.Exists(stagingDir))
            {
                Directory.CreateDirectory(stagingDir);
            }
            // assemble the future file names
            string encryptedArchiveName = Path.Combine(stagingDir, $"{report.ReportIdentifier}.enc");
            string metaDataName = Path.Combine(stagingDir, $"{report.ReportIdentifier}.txt");
            string encKeyFileName = Path.Combine(stagingDir, $"{report.ReportIdentifier}.key");
            string tmpArchiveName = Path.Combine(stagingDir, $"{encryptedArchiveName}-tmp");
            if (report.QueuedFiles.Count == 1 && Path.GetExtension(report.QueuedFiles[0]) == ".zip")
            {
                File.Move(report.QueuedFiles[0], tmpArchiveName);
            }
            else if (!compressionManager.CompressFiles(report.QueuedFiles, tmpArchiveName))
            {
                // compress the files into a zip archive
                SELDAVIKLogger.Instance.LogError("Error compressing files to " + tmpArchiveName);
                ChangeState(ProgressState.ERROR);
                return Task.FromResult(UploadResult.COMPRESSION_ERROR); // non-critical error
            }
            
            // start encryption
            ChangeState(ProgressState.ENCRYPTING);
            if (!cryptoManager.EncryptFile(tmpArchiveName, encryptedArchiveName, encryptionKey))
            {
                // crypt manager failed to encrypt the file, so log it abort
                SELDAVIKLogger.Instance.LogError("Error encrypting " + tmpArchiveName);
                if (report.QueuedFiles.Count == 1 && Path.GetExtension(report.QueuedFiles[0]) == ".zip")
                {
                    // put the original archive back so the report can be retried
                    File.Move(tmpArchiveName, report.QueuedFiles[0]);
                }
                ChangeState(ProgressState.ERROR);
                return Task.FromResult(UploadResult.ENCRYPTION_ERROR); // non-critical error
            }

            SELDAVIKLogger.Instance.LogMessage("Serializing metadata to file");
            // when everything was okay, delete the unencrypted archive
            File.Delete(tmpArchiveName);
            // save the metadata to a text file
            File.WriteAllText(metaDataName, report.Metadata.Serialize());

            SELDAVIKLogger.Instance.LogMessage("Encrypting AES encryption information (IV and key)");
            // save the crypto manager's crypto information
            File.WriteAllText(encKeyFileName, SerializeEncryptionKeys(cryptoManager, encryptionKey));

            SELDAVIKLogger.Instance.LogMessage("Preparing files for upload");

            filesForUpload.Add(encryptedArchiveName); // add the encrypted file to the list of items to upload
            filesForUpload.Add(metaDataName);
            filesForUpload.Add(encKeyFileName);

            // start the file upload
            ChangeState(ProgressState.UPLOADING);

            foreach (string item in filesForUpload)
            {
                result = UploadToCloud(report.EndpointURI, item);
                if (result != UploadResult.SUCCESS)
                {
                    // this upload failed, so don't continue
                    break;
                }
            }
            // only fire events when all items were uploaded
            if (result == UploadResult.SUCCESS)
            {
                ChangeState(ProgressState.SUCCESS);
                ChangeState(ProgressState.IDLE);
            }

            // clean-up
            foreach (string item in filesForUpload)
            {
                File.Delete(item);
            }

            return Task.FromResult(result);
        }

        /// <summary>
        /// Configures the cloud manager with the endpoint uri and uploads the file
        /// </summary>
        /// <param name="endpointUri">the endpoint to upload the file to including container (e.g. endpointUri=http://127.0.0.1/container/)</param>
        /// <param name="file">absolute path to the file to be uploaded. The filename of this file will be the blob object name</param>
        /// <returns></returns>
        private UploadResult UploadToCloud(string endpointUri, string file)
        {
            UploadResult result = UploadResult.SUCCESS;
            SELDAVIKLogger.Instance.LogMessage("Uploading: " + file);
            var cloudResult = cloudManager.UploadFile(file, endpointUri + Path.GetFileName(file));
            if (cloudResult != Interfaces.CloudResult.SUCCESS)
            {
                // error uploading the file
                SELDAVIKLogger.Instance.LogError("Error uploading file " + file + " to " + endpointUri + file);
                ChangeState(ProgressState.ERROR);
                SELDAVIKLogger.Instance.LogError("CloudManager reported error: " + cloudResult.ToString());
                // stop uploading when an unrecoverable failure is detected
                switch (cloudResult)
                {
                    case Interfaces.CloudResult.UNAUTHORIZED:
                        result = UploadResult.UNAUTHORIZED;
                        break;

                    case Interfaces.CloudResult.BAD_SAS_TOKEN:
                        result = UploadResult.BAD_SAS_REQUEST_URL;
                        break;
                    case Interfaces.CloudResult.BAD_REQUEST:
                        result = UploadResult.BAD_REQUEST;
                        break;
                    case Interfaces.CloudResult.FORBIDDEN:
                        result = UploadResult.FORBIDDEN;
                        break;
                    case Interfaces.CloudResult.NOT_FOUND:
                        result = UploadResult.FILE_NOT_FOUND;
                        break;
                    case Interfaces.CloudResult.UNKNOWN_SERVER_ERROR:
                        result = UploadResult.UNKNOWN_SERVER_ERROR;
                        break;
                    default:
                        result = UploadResult.UNKNOWN;
                        break;
                }
                SELDAVIKLogger.Instance.LogError("Upload error: " + result.ToString());
            }
            return result;
        }

        /// <summary>
        /// Checks if the cloud report uploader is connected with the cloud report processor
        /// </summary>
        /// <returns></returns>
        public bool IsOnline()
        {
            return cloudManager.CheckConnectivity();
        }

        #region Private Methods
        private void ChangeState(ProgressState newState)
        {
            currentState = newState;
            SELDAVIKLogger.Instance.LogMessage("Changed state to " + newState.ToString());
            ProgressStateChanged?.Invoke(this, currentState);
        }

        private string SerializeEncryptionKeys(ICryptoManager cryptoManager, SymmetricAlgorithm encryptionKey)
        {
            var encryptedIV = cryptoManager.EncryptBytes(encryptionKey.IV);
            var encryptedKey = cryptoManager.EncryptBytes(encryptionKey.Key);



            return string.Format("{0}\n{1}", Convert.ToBase64String(encryptedIV), Convert.ToBase64String(encryptedKey));
        }
        #endregion
    }
}
