/*
 * Sends a license activation or deactivation request to a configured URL and hands back the
 * server's reply. The caller's serial, the machine id from MachineHelper and the entry assembly's
 * version go into a License, which is XML-serialized and POSTed. The response body is deserialized
 * into the out parameter. Exceptions are logged and produce false with a License whose
 * LicenseEndpoint is Invalid. The process-wide TLS setting is switched to TLS 1.2 for the request
 * and put back before returning.
 */
using Belrezo.Licensing.Objects;
using System;
using System.IO;
using System.Net;
using System.Reflection;
using System.Xml.Serialization;
using Quaberia.Licensing.Helpers;

namespace Belrezo.Licensing.Helpers
{
    public class HttpHelper
    {
        /// <summary>
        /// Activation shorthand that calls the three-argument overload with deactivateLicense set
        /// to false.
        /// </summary>
        public static bool GetLicense(string serial, out License license)
        {
            return GetLicense(serial, false, out license);
        }

        /// <summary>
        /// Returns true only when the server answers 200 OK. On that path, and on any other
        /// answered status that reaches the end of the try block, the out license holds the
        /// server's deserialized reply rather than the request object.
        /// </summary>
        public static bool GetLicense(string serial, bool deactivateLicense, out License license)
        {
            bool success = false;
            // ServicePointManager.SecurityProtocol is shared by the whole process, so the previous
            // value is kept here and restored after the request.
            SecurityProtocolType securityProtocolTypebackup = ServicePointManager.SecurityProtocol;
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
            // This value is only read after a response has set it, so the initial BadRequest never
            // decides the result on its own.
            HttpStatusCode resp = HttpStatusCode.BadRequest;
            // These three fields are the whole request payload: the serial, this machine's id and
            // the running application's version.
            license = new License();
            license.SerialNumber = serial;
            license.MachineId = MachineHelper.GetMachineId();
            license.Version = Assembly.GetEntryAssembly().GetName().Version.ToString();
            try
            {

                // The flag chooses the settings key. True reads DeactivateUrl and false reads
                // ActivateUrl.
                HttpWebRequest req = (HttpWebRequest)WebRequest.Create(Properties.Settings.Default[deactivateLicense ? "DeactivateUrl" : "ActivateUrl"].ToString());
                using (MemoryStream xmlData = new MemoryStream())
                {
                    XmlSerializer xs = new XmlSerializer(typeof(License));
                    xs.Serialize(xmlData, license);
                    req.UserAgent = Consts.Manager.UserAgent;
                    req.Timeout = Consts.Manager.Timeout;
                    req.Method = "POST";
                    // ContentLength is declared from the serialized size, so the copy loop below
                    // has to write exactly that many bytes.
                    req.ContentLength = xmlData.Length;
                    req.KeepAlive = false;
                    req.ContentType = "application/xml";

                    // A proxy is set only when UseProxy parses as a boolean and is true. An
                    // unparsable value leaves the request's default proxy in place.
                    if (bool.TryParse(Properties.Settings.Default["UseProxy"].ToString(), out bool useProxy))
                    {
                        if (useProxy)
                        {
                            // If ProxyPort does not parse, TryParse leaves proxyPort at 0.
                            int.TryParse(Properties.Settings.Default["ProxyPort"].ToString(), out int proxyPort);
                            req.Proxy = new WebProxy(Properties.Settings.Default["ProxyServer"].ToString(), proxyPort);
                            string proxyUsername = Properties.Settings.Default["ProxyUsername"].ToString();
                            string proxyPassword = Properties.Settings.Default["ProxyPassword"].ToString();
                            // Proxy credentials are attached only when a username is configured,
                            // and an empty password is allowed.
                            if (!string.IsNullOrEmpty(proxyUsername))
                            {
                                req.Proxy.Credentials = new NetworkCredential(proxyUsername, proxyPassword);
                            }
                        }
                    }

                    // Serialization left the stream positioned at its end, so without this rewind
                    // the first Read would return 0 and no body would be written.
                    xmlData.Position = 0;
                    using (Stream requestStream = req.GetRequestStream())
                    {
                        // The chunk size is 100 bytes for bodies under 100 bytes and otherwise one
                        // hundredth of the length. For example, 99 bytes give a 100-byte buffer
                        // and a single write, while 250 bytes give a 2-byte buffer and 125 writes.
                        int bytesToRead = Convert.ToInt32(xmlData.Length < 100 ? 100 : xmlData.Length / 100);
                        byte[] buffer = new byte[bytesToRead];
                        int readCount = xmlData.Read(buffer, 0, bytesToRead);
                        while (readCount != 0)
                        {
                            requestStream.Write(buffer, 0, readCount);
                            readCount = xmlData.Read(buffer, 0, bytesToRead);
                        }
                    }
                }

                // HttpWebRequest.GetResponse throws a WebException for error status codes, so
                // those cases end in the catch block instead of reaching the OK check.
                using (HttpWebResponse httpWebResponse = (HttpWebResponse)req.GetResponse())
                {
                    using (var stream = httpWebResponse.GetResponseStream())
                    {
                        using (MemoryStream xmlData = new MemoryStream())
                        {
                            resp = httpWebResponse.StatusCode;
                            // ContentLength is -1 when the server sends no length. That is below
                            // 100, so a 100-byte buffer is used.
                            int bytesToRead = Convert.ToInt32(httpWebResponse.ContentLength < 100 ? 100 : httpWebResponse.ContentLength / 100);
                            int count = 0;
                            byte[] buffer = new byte[bytesToRead];
                            count = stream.Read(buffer, 0, bytesToRead);
                            while (count > 0)
                            {
                                xmlData.Write(buffer, 0, count);
                                count = stream.Read(buffer, 0, bytesToRead);
                            }

                            // The stream is rewound so that the deserializer reads from the first
                            // byte just written.
                            xmlData.Position = 0;
                            XmlSerializer xs = new XmlSerializer(typeof(License));
                            license = (License)xs.Deserialize(xmlData);
                        }
                    }
                }

                // Any status other than 200, including other 2xx codes, returns false even though
                // the reply was deserialized.
                success = resp == HttpStatusCode.OK;
            }
            catch (Exception ex)
            {
                ExceptionManager.Log(ex);
                // On failure the caller gets a fresh License marked Invalid rather than the object
                // that was sent.
                license = new License() { LicenseEndpoint = EndpointType.Invalid };
                success = false;
            }

            ServicePointManager.SecurityProtocol = securityProtocolTypebackup;
            return success;
        }
    }
}
