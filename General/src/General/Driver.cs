using Newtonsoft.Json;

namespace General
{
    /// <summary>
    /// One item of a server list (driver, application, hotfix or FAQ entry) or one installed
    /// program.
    /// </summary>
    public class Driver
    {
        #region ENUMs

        public enum ProcessStatus
        {
            READY_FOR_DOWNLOAD,
            DOWNLOADING,
            DOWNLOADED,
            DOWNLOADED_FAILED,
            UNZIPPED,
        }

        #endregion

        public ProcessStatus CurrentStatus { get; set; }
        public string Name { get; set; }
        public string DisplayVersion { get; set; }
        public string Link { get; set; }
        public string File { get; set; }

        /// <summary>
        /// CRC-32 of the file as hex text; may be empty.
        /// </summary>
        public string Crc { get; set; }
        public string InstallDate { get; set; }

        /// <summary>
        /// File size in bytes, sent by the server as "Size".
        /// </summary>
        [JsonProperty("Size")]
        public long SizeInt { get; set; }
    }
}
