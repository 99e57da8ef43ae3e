namespace Perception.Cloud.SoftwareUpdate
{
    using SELDAVIKReporting;
    using System;
    using System.ComponentModel;
    using System.Net;
    using System.Net.Http;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// Provides high-level management of downloading software update artifacts. 
    /// </summary>
    public class SELDAVIKUpdateDownloader
    {
        #region Events
        public event EventHandler<int> DownloadProgressChanged;
        public event EventHandler<AsyncCompletedEventArgs> DownloadComplete; 
        #endregion

        /// <summary>
        /// Performs HTTP GET request to download update manifest
        /// </summary>
        /// <param name="requestUrl">url for update site</param>
        /// <returns>string representing the response data from the GET request</returns>
        public string PerformGETRequest(string requestUrl)
        {
            string result = "";
            using (HttpClient httpClient = new HttpClient())
            {
                try
                {
                    var response = httpClient.GetAsync(requestUrl).Result;
                    if (response.StatusCode == HttpStatusCode.OK)
                    {
                        result = response.Content.ReadAsStringAsync().Result;
                    }
                    else
                    {
                        SELDAVIKLogger.Instance.LogError($"HTTP request {requestUrl} failed ({(int)response.StatusCode} {response.StatusCode})");
                    }
                }
                catch (Exception e)
                {
                    SELDAVIKLogger.Instance.LogError("An exception occured: " + e.Message);
                }
            }
            return result;
        }

        /// <summary>
        /// Performs HTTP download of the remote update file and saves it to the save path on the user's system before starting the update process
        /// </summary>
        /// <param name="requestUri"></param>
        /// <param name="savePath"></param>
        /// <param name="cancelToken"></param>
        public Task StartDownloadFile(Uri requestUri, string savePath, CancellationToken cancelToken)
        {
            var task = Task.Factory.StartNew(() =>
            {
                using (WebClient client = new WebClient())
                {
                    var registration = cancelToken.Register(() =>
                    {
                        client.CancelAsync();
                    });
                    client.DownloadFileCompleted += (s, e) => registration.Dispose();

                    client.DownloadProgressChanged += Client_DownloadProgressChanged;
                    client.DownloadFileCompleted += Client_DownloadFileCompleted;
                    client.DownloadFileAsync(requestUri, savePath);
                }
            }, cancelToken);

            return task;
        }

        #region Private Methods
        private void Client_DownloadFileCompleted(object sender, System.ComponentModel.AsyncCompletedEventArgs e)
        {
            DownloadComplete?.Invoke(sender, e);
        }

        private void Client_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            DownloadProgressChanged?.Invoke(sender, e.ProgressPercentage);
        }
        #endregion
    }
}
