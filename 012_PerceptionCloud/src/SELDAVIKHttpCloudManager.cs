namespace Perception.Cloud
{
    using SELDAVIKReporting;
    using System;
    using System.IO;
    using System.Net;
    using System.Net.Http;
    using Perception.Cloud.Interfaces;

    /// <summary>
    /// Cloud manager that reaches the cloud storage over HTTP: files are PUT to their URI
    /// </summary>
    public class SELDAVIKHttpCloudManager : ICloudManager
    {
        private string endpointUri;

        /// <summary>
        /// Creates the cloud manager
        /// </summary>
        /// <param name="endpointUri">URI the connectivity request goes to</param>
        public SELDAVIKHttpCloudManager(string endpointUri)
        {
            this.endpointUri = endpointUri;
        }

        /// <summary>
        /// Sends a GET request to the endpoint
        /// </summary>
        /// <returns>true if the endpoint answered with a success status</returns>
        public bool CheckConnectivity()
        {
            using (HttpClient httpClient = new HttpClient())
            {
                try
                {
                    var response = httpClient.GetAsync(endpointUri).Result;
                    if (!response.IsSuccessStatusCode)
                    {
                        SELDAVIKLogger.Instance.LogError($"Connectivity request {endpointUri} failed ({(int)response.StatusCode} {response.StatusCode})");
                    }
                    return response.IsSuccessStatusCode;
                }
                catch (Exception e)
                {
                    SELDAVIKLogger.Instance.LogError($"Connectivity request {endpointUri} failed: {e.GetBaseException().Message}");
                    return false;
                }
            }
        }

        /// <summary>
        /// PUTs the file to the URI
        /// </summary>
        /// <param name="file"></param>
        /// <param name="uri"></param>
        /// <returns>the answer's status as CloudResult</returns>
        public CloudResult UploadFile(string file, string uri)
        {
            using (HttpClient httpClient = new HttpClient())
            {
                try
                {
                    using (FileStream stream = File.OpenRead(file))
                    {
                        var response = httpClient.PutAsync(uri, new StreamContent(stream)).Result;
                        if (response.IsSuccessStatusCode)
                        {
                            return CloudResult.SUCCESS;
                        }
                        switch (response.StatusCode)
                        {
                            case HttpStatusCode.BadRequest:
                                return CloudResult.BAD_REQUEST;
                            case HttpStatusCode.Unauthorized:
                                return CloudResult.UNAUTHORIZED;
                            case HttpStatusCode.Forbidden:
                                return CloudResult.FORBIDDEN;
                            case HttpStatusCode.NotFound:
                                return CloudResult.NOT_FOUND;
                            default:
                                return CloudResult.UNKNOWN_SERVER_ERROR;
                        }
                    }
                }
                catch (Exception e)
                {
                    SELDAVIKLogger.Instance.LogError($"Upload of '{file}' to {uri} failed: {e.GetBaseException().Message}");
                    return CloudResult.UNKNOWN_SERVER_ERROR;
                }
            }
        }
    }
}
