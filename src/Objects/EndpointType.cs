/*
 * Lists license endpoint kinds. XmlEnum sets the uppercase names used in the License XML.
 */
using System.Xml.Serialization;

namespace Belrezo.Licensing.Objects
{
    public enum EndpointType
    {
        [XmlEnum("LICENSE")]
        License,
        [XmlEnum("CONTRACT")]
        Contract,
        [XmlEnum("TRIAL")]
        Trial,
        [XmlEnum("DEACTIVATION")]
        Deactivation,
        /// <summary>
        /// HttpHelper.GetLicense uses this value for any failed request.
        /// </summary>
        [XmlEnum("INVALID")]
        Invalid
    }
}
