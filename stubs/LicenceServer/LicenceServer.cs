// Stand-in for the licence server, for running and testing on this machine: it is not the real
// server, and it always refuses. Each POST carries the client's License XML; the answer is that
// same document marked refused (LicenseEndpoint INVALID, and for .../deactivate Deactivated false
// with a message naming the serial). It never answers a valid licence.
using System;
using System.Net;
using System.Threading;
using System.Xml.Serialization;
using Belrezo.Licensing.Objects;

namespace Belrezo.Licensing.Stubs
{
    /// <summary>
    /// A licence server stand-in that refuses every request.
    /// </summary>
    public class LicenceServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly XmlSerializer serializer = new XmlSerializer(typeof(License));

        /// <summary>
        /// Starts serving the prefix, for example http://127.0.0.1:8642/v2/.
        /// </summary>
        /// <param name="prefix">The address to serve.</param>
        public LicenceServer(string prefix)
        {
            listener.Prefixes.Add(prefix);
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        /// <summary>
        /// Starts the stand-in on the prefix given as the first argument and serves until killed.
        /// </summary>
        /// <param name="args">The prefix to serve, by default http://127.0.0.1:8642/v2/.</param>
        public static void Main(string[] args)
        {
            string prefix = args.Length > 0 ? args[0] : "http://127.0.0.1:8642/v2/";
            new LicenceServer(prefix);
            Console.WriteLine("Licence server stand-in refusing every request at {0}", prefix);
            Thread.Sleep(Timeout.Infinite);
        }

        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }

                using (HttpListenerResponse response = context.Response)
                {
                    License license = (License)serializer.Deserialize(context.Request.InputStream);
                    Console.WriteLine("{0} serial={1} machine={2} version={3}: refused", context.Request.Url.AbsolutePath, license.SerialNumber, license.MachineId, license.Version);
                    license.LicenseEndpoint = EndpointType.Invalid;
                    if (context.Request.Url.AbsolutePath.EndsWith("/deactivate"))
                    {
                        license.Deactivated = false;
                        license.Message = string.Format("Serial number {0} refused.", license.SerialNumber);
                    }
                    response.ContentType = "application/xml";
                    serializer.Serialize(response.OutputStream, license);
                }
            }
        }

        /// <summary>
        /// Stops serving.
        /// </summary>
        public void Dispose()
        {
            listener.Close();
        }
    }
}
