/*
 * Saves a License to a file as XML, loads it back and deletes it. By default the XML text is
 * encrypted with RijndaelEnhanced. The encrypt flag used for reading has to match the one used for
 * writing, or deserialization fails. Failures are logged rather than thrown: a write just stops, a
 * read returns a default License, and a delete returns false.
 */
using System;
using System.IO;
using Belrezo.Licensing.Objects;
using System.Security.Cryptography;
using System.Xml.Serialization;
using Quaberia.Licensing.Helpers;

namespace Belrezo.Licensing.Helpers
{
    public class LicenseHelper
    {
        /// <summary>
        /// Writes an encrypted file by default.
        /// </summary>
        public static void WriteLicense(License license, string file)
        {
            WriteLicense(license, file, true);
        }

        /// <summary>
        /// With encrypt true, the XML is built in memory as a string, encrypted, and written as
        /// text. With false, plain XML is streamed straight to the file.
        /// </summary>
        public static void WriteLicense(License license, string file, bool encrypt)
        {
            try
            {
                if(encrypt)
                {
                    using (StringWriter stringWriter = new StringWriter())
                    {
                        RijndaelEnhanced rijndaelEnhanced = new RijndaelEnhanced("<license-file-passphrase>");

                        XmlSerializer xs = new XmlSerializer(typeof(License));
                        xs.Serialize(stringWriter, license);
                        string encryptedContents = rijndaelEnhanced.Encrypt(stringWriter.ToString());
                        File.WriteAllText(file, encryptedContents);
                    }
                }
                else
                {
                    // FileMode.Create replaces any existing file at this path.
                    using (FileStream fs = new FileStream(file, System.IO.FileMode.Create, System.IO.FileAccess.Write))
                    {
                        XmlSerializer xs = new XmlSerializer(typeof(License));
                        xs.Serialize(fs, license);
                    }
                }
            }
            catch (Exception e)
            {
                // Errors such as an unwritable path are only logged, and the caller gets no signal
                // that the write failed.
                ExceptionManager.Log(e);
            }

        }

        /// <summary>
        /// Reads an encrypted file by default.
        /// </summary>
        public static License ReadLicense(string file)
        {
            return ReadLicense(file, true);
        }

        /// <summary>
        /// A missing file, an undecryptable file and a malformed file all return a new License with
        /// default field values.
        /// </summary>
        public static License ReadLicense(string file, bool encrypt)
        {
            License license = new License();
            if (File.Exists(file))
            {
                try
                {
                    if (encrypt)
                    {
                        string contents = File.ReadAllText(file);
                        RijndaelEnhanced rijndaelEnhanced = new RijndaelEnhanced("<license-file-passphrase>");
                        // Decryption comes before parsing. A plain-XML file read with encrypt true
                        // fails at this point and ends in the catch block.
                        StringReader stringReader = new StringReader(rijndaelEnhanced.Decrypt(contents));
                        XmlSerializer xs = new XmlSerializer(typeof(License));
                        license = (License)xs.Deserialize(stringReader);
                    }
                    else
                    {
                        using (FileStream fs = new FileStream(file, System.IO.FileMode.Open, System.IO.FileAccess.Read))
                        {
                            XmlSerializer xs = new XmlSerializer(typeof(License));
                            license = (License)xs.Deserialize(fs);
                        }
                    }
                }
                catch (Exception e)
                {
                    ExceptionManager.Log(e);
                    // Resets the result to defaults so that the caller never receives a partly
                    // read object.
                    license = new License();
                }
            }

            return license;
        }

        /// <summary>
        /// Returns true only if the file existed and File.Delete succeeded. A missing file gives
        /// false.
        /// </summary>
        public static bool DeleteLicense(string file)
        {
            bool success = false;
            if (File.Exists(file))
            {
                try
                {
                    File.Delete(file);
                    success = true;
                }
                catch (Exception e)
                {
                    ExceptionManager.Log(e);
                }
            }

            return success;
        }
    }
}
