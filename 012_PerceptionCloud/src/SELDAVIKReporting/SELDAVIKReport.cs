namespace SELDAVIKReporting
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// A report queued for upload: the files it packs, its metadata and the endpoint it goes to
    /// </summary>
    public class SELDAVIKReport
    {
        /// <summary>
        /// Unique name of the report; the uploaded files are named after it
        /// </summary>
        public string ReportIdentifier { get; set; } = Guid.NewGuid().ToString();

        /// <summary>
        /// Absolute paths of the files and folders the report packs
        /// </summary>
        public List<string> QueuedFiles { get; set; } = new List<string>();

        /// <summary>
        /// Descriptive data uploaded beside the encrypted archive
        /// </summary>
        public SELDAVIKReportMetadata Metadata { get; set; } = new SELDAVIKReportMetadata();

        /// <summary>
        /// The endpoint the files are uploaded to, including the container and ending with "/"
        /// </summary>
        public string EndpointURI { get; set; }
    }
}
