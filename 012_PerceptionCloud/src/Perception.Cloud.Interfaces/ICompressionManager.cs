namespace Perception.Cloud.Interfaces
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Base of the compression managers: packs files into an archive and unpacks it, reporting progress
    /// </summary>
    public abstract class ICompressionManager
    {
        /// <summary>
        /// Raised with the percentage done of the file being processed
        /// </summary>
        public event EventHandler<int> ProgressChanged;

        /// <summary>
        /// Packages a list of files and folders into a single archive
        /// </summary>
        /// <param name="fileList">absolute paths of the files and folders</param>
        /// <param name="outputArchive">absolute path of the archive to create</param>
        /// <returns>true if okay, false if error</returns>
        public abstract bool CompressFiles(List<string> fileList, string outputArchive);

        /// <summary>
        /// Extracts all files of an archive into the extraction path
        /// </summary>
        /// <param name="inputArchive"></param>
        /// <param name="extractionPath"></param>
        /// <returns>true if okay, false if error</returns>
        public abstract bool DecompressArchive(string inputArchive, string extractionPath);

        /// <summary>
        /// Raises ProgressChanged
        /// </summary>
        /// <param name="percentage"></param>
        protected void OnProgressChanged(int percentage)
        {
            ProgressChanged?.Invoke(this, percentage);
        }
    }
}
