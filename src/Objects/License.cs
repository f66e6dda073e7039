using System;

namespace Belrezo.Licensing.Objects
{
    /// <summary>
    /// A licence as it is exchanged with the licensing server and stored in the licence file.
    /// </summary>
    public class License
    {
        /// <summary>
        /// Gets or sets the serial number.
        /// </summary>
        public string SerialNumber { get; set; }

        /// <summary>
        /// Gets or sets the id of the machine the licence is activated on.
        /// </summary>
        public string MachineId { get; set; }

        /// <summary>
        /// Gets or sets the version of the host program.
        /// </summary>
        public string Version { get; set; }

        /// <summary>
        /// Gets or sets when the licence was last updated from the server.
        /// </summary>
        public DateTime LastUpdated { get; set; }

        /// <summary>
        /// Gets or sets the kind of answer the server gave.
        /// </summary>
        public EndpointType LicenseEndpoint { get; set; }

        /// <summary>
        /// Gets or sets the licence type.
        /// </summary>
        public LicenseType Type { get; set; }

        /// <summary>
        /// Gets or sets whether the licence has been deactivated.
        /// </summary>
        public bool Deactivated { get; set; }

        /// <summary>
        /// Gets or sets the server's message.
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// Gets or sets the licensed components.
        /// </summary>
        public ComponentCollection Components { get; set; } = new ComponentCollection();
    }
}
