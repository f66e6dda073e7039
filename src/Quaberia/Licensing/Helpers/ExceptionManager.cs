using System;
using System.IO;
using System.Windows.Forms;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;

namespace Quaberia.Licensing.Helpers
{
    /// <summary>
    /// Exception Manager class.
    /// </summary>
    public static class ExceptionManager
    {
        /// <summary>
        /// Log a new exception.
        /// </summary>
        /// <param name="ex">The exception to log.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Log(Exception ex)
        {
            WriteException(ex, Assembly.GetCallingAssembly());
        }

        /// <summary>
        /// Write exception message to log file.
        /// </summary>
        /// <param name="ex">The exception.</param>
        /// <param name="caller">The assembly that called Log, whose build version is written.</param>
        private static void WriteException(Exception ex, Assembly caller)
        {
            #region Write General Information

            // One file per executable per local day, named executable name, "_licenselog_", then
            // yyyy-MM-dd.
            string path = Path.Combine(Application.CommonAppDataPath, string.Format("{0}_licenselog_{1}.txt", Path.GetFileNameWithoutExtension(Application.ExecutablePath), DateTime.Now.ToString("yyyy-MM-dd")));

            // Swallows every failure so that logging never throws back into the caller.
            try
            {
                // write data to file
                using (StreamWriter sw = (File.Exists(path)) ? File.AppendText(path) : File.CreateText(path))
                {
                    // get the inner exception message, if applicable
                    var innerMessage = (ex.InnerException != null) ? ex.InnerException.Message : "(none)";

                    // write header
                    WriteHeader(sw, ex.Message, innerMessage);

                    // write exception
                    WriteStackTrace(sw, ex);

                    // get the build version
                    string buildVersion = "(unknown)";
                    // When the attribute is absent the cast yields null and the read throws; this
                    // catch keeps "(unknown)".
                    try
                    {
                        buildVersion = ((AssemblyFileVersionAttribute)Attribute.GetCustomAttribute(caller, typeof(AssemblyFileVersionAttribute))).Version;
                    }
                    catch { }

                    // write footer
                    WriteFooter(sw, buildVersion);
                }
            }
            catch { }
            #endregion
        }

        /// <summary>
        /// Writes the log file header.
        /// </summary>
        /// <param name="sw">The StreamWriter used to write the file.</param>
        /// <param name="message">The exception message.</param>
        /// <param name="innerMessage">The inner exception message.</param>
        private static void WriteHeader(StreamWriter sw, string message, string innerMessage)
        {
            sw.WriteLine(Environment.NewLine);
            sw.WriteLine(string.Format("An unexpected exception occurred at {0}", DateTime.Now.ToString("HH:mm:ss")));
            sw.WriteLine(string.Format("Message: {0}", message));
            sw.WriteLine(string.Format("Inner Message: {0}", innerMessage));
        }

        /// <summary>
        /// Writes the stack trace of a given exception.
        /// </summary>
        /// <param name="sw">The StreamWriter used to write the file.</param>
        /// <param name="ex">The exception to write.</param>
        /// <param name="stackIndent">The indent level.</param>
        private static void WriteStackTrace(StreamWriter sw, Exception ex, int stackIndent = 1)
        {
            string stackIndentString = "";
            for (int i = 0; i < stackIndent; i++)
                stackIndentString += "\t";

            sw.WriteLine(string.Format("{0}Stack:", stackIndentString));
            sw.WriteLine(string.Format("{0}Exception type: {1}", stackIndentString, ex.GetType().FullName));
            sw.WriteLine(string.Format("{0}Exception message: {1}", stackIndentString, ex.Message));
            // Replaces the three-space frame indent with one tab per nesting level. A never-thrown
            // exception has no trace and writes a blank line.
            sw.WriteLine(ex.StackTrace?.Replace("   ", stackIndentString));
            sw.WriteLine(Environment.NewLine);

            // check for inner exception and, if found, write out
            if (ex.InnerException != null)
                WriteStackTrace(sw, ex.InnerException, stackIndent + 1);
        }

        /// <summary>
        /// Writes the log file footer.
        /// </summary>
        /// <param name="sw">The StreamWriter used to write the file.</param>
        /// <param name="version">The system version.</param>
        private static void WriteFooter(StreamWriter sw, string version)
        {
            sw.WriteLine("Build: {0}", version);
            sw.WriteLine("User: {0}", Environment.UserName);
            // The principal's name, when present, goes on its own line after User.
            if (!String.IsNullOrEmpty(Thread.CurrentPrincipal.Identity.Name))
                sw.WriteLine(" ({0}) ", Thread.CurrentPrincipal.Identity.Name);
            sw.WriteLine("Computer: {0}", Environment.MachineName);
            sw.WriteLine("OS: {0} v{1}", Environment.OSVersion.Platform, Environment.OSVersion.Version);
            sw.WriteLine("Generated: {0}", DateTime.Now);
            sw.WriteLine(Environment.NewLine);
        }
    }
}
