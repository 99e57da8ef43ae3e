namespace Perception.Cloud.Interfaces
{
    /// <summary>
    /// Reaches the cloud storage
    /// </summary>
    public interface ICloudManager
    {
        /// <summary>
        /// Checks that the cloud storage answers
        /// </summary>
        /// <returns></returns>
        bool CheckConnectivity();

        /// <summary>
        /// Uploads a file to the URI
        /// </summary>
        /// <param name="file">absolute path of the file</param>
        /// <param name="uri">URI of the object to create</param>
        /// <returns></returns>
        CloudResult UploadFile(string file, string uri);
    }
}
