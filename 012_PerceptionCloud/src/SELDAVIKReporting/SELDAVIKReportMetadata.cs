namespace SELDAVIKReporting
{
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Metadata of a report: named values
    /// </summary>
    public class SELDAVIKReportMetadata : Dictionary<string, string>
    {
        /// <summary>
        /// Writes the metadata as text, one "name=value" line per entry
        /// </summary>
        /// <returns></returns>
        public string Serialize()
        {
            return string.Join("\n", this.Select(entry => entry.Key + "=" + entry.Value));
        }
    }
}
