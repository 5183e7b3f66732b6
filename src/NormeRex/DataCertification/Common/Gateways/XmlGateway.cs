/*
 * Saves certificate data as an XML file beside the data file and loads it back. Write builds a
 * root element with six children taken from a Certificate, deletes any existing file at that path
 * and saves. Read parses with DTDs prohibited, turns any load error into
 * CertificateFileCorruptedException and requires all six children before copying their text into a
 * new Certificate.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Linq;
using NormeRex.DataCertification.Common.Exceptions;

namespace NormeRex.DataCertification.Common.Gateways
{
    public static class XmlGateway
    {
        /// <summary>
        /// Write and Read share these element names, so renaming one makes files that were already
        /// written unreadable, because Read throws on a missing element.
        /// </summary>
        private const string FILE_DATA_ELEMENT_NAME = "fileData";
        private const string FILE_NAME_ELEMENT_NAME = "fileName";
        private const string FILE_CREATE_DATE_TIME_ELEMENT_NAME = "fileCreateDateTime";
        private const string FILE_MODIFY_DATE_TIME_ELEMENT_NAME = "fileModifyDateTime";
        private const string PC_FINGERPRINT_ELEMENT_NAME = "pcFingerPrint";
        private const string IDENTIFIER_ELEMENT_NAME = "identifier";

        /// <summary>
        /// Returns the path that was written. A null or empty destination throws before any disk
        /// access, and data must not be null because its properties are read directly.
        /// </summary>
        public static string Write(Certificate data, string originalFileDestination)
        {
            if (string.IsNullOrEmpty(originalFileDestination))
            {
                throw new ArgumentException("The original file destination is not defined.");
            }
            else
            {
                // For /data/report.txt this yields /data/report.txt.normerexcert.xml.
                string certFile = GetCertificateFileName(originalFileDestination);

                XElement xmlRoot = new XElement("root");

                // Each value is stored as element text, and Read returns every field as a string.
                xmlRoot.Add(new XElement(FILE_DATA_ELEMENT_NAME, data.FileData));
                xmlRoot.Add(new XElement(FILE_NAME_ELEMENT_NAME, data.FileName));
                xmlRoot.Add(new XElement(FILE_CREATE_DATE_TIME_ELEMENT_NAME, data.CreateFileDateTime));
                xmlRoot.Add(new XElement(FILE_MODIFY_DATE_TIME_ELEMENT_NAME, data.ModifyFileDateTime));
                xmlRoot.Add(new XElement(PC_FINGERPRINT_ELEMENT_NAME, data.PcFingerPrint));
                xmlRoot.Add(new XElement(IDENTIFIER_ELEMENT_NAME, data.Identifier));

                XDocument xmlDocument = new XDocument();

                xmlDocument.Add(xmlRoot);

                if (File.Exists(certFile))
                    //Delete if destination file exists.
                    File.Delete(certFile);

                xmlDocument.Save(certFile);

                return (certFile);
            }
        }

        public static Certificate Read(string file)
        {
            XDocument xmlDocument;

            try
            {
                // With DTDs prohibited and no resolver, a DOCTYPE raises an error that is caught
                // below, and no external resource is fetched.
                XmlReaderSettings readerSettings = new XmlReaderSettings
                {
                    DtdProcessing = DtdProcessing.Prohibit,
                    XmlResolver = null
                };

                using (XmlReader reader = XmlReader.Create(file, readerSettings))
                {
                    xmlDocument = XDocument.Load(reader);
                }
            }
            catch (Exception ex)
            {
                // Every failure, from a missing file to malformed XML, comes out as this one type,
                // with ex.ToString() as its message.
                throw new CertificateFileCorruptedException(ex.ToString());
            }

            // The root's own name is not checked, so any root element is accepted as long as it
            // has the six children.
            if (xmlDocument.Root == null)
            {
                throw new CertificateFileCorruptedException("XML \"root\" element not exists");
            }
            else
            {
                // Element matches only direct children of the root, by exact case-sensitive name
                // with no namespace; the first missing element stops the read, and its name goes
                // into the message.
                XElement fileDataElement = xmlDocument.Root.Element(FILE_DATA_ELEMENT_NAME);

                if (fileDataElement == null)
                {
                    throw new CertificateFileCorruptedException(string.Format("XML \"{0}\" element not exists",
                        FILE_DATA_ELEMENT_NAME));
                }

                XElement fileNameElement = xmlDocument.Root.Element(FILE_NAME_ELEMENT_NAME);

                if (fileNameElement == null)
                {
                    throw new CertificateFileCorruptedException(string.Format("XML \"{0}\" element not exists",
                        FILE_NAME_ELEMENT_NAME));
                }

                XElement createFileDateTimeElement = xmlDocument.Root.Element(FILE_CREATE_DATE_TIME_ELEMENT_NAME);

                if (createFileDateTimeElement == null)
                {
                    throw new CertificateFileCorruptedException(string.Format("XML \"{0}\" element not exists",
                        FILE_CREATE_DATE_TIME_ELEMENT_NAME));
                }

                XElement modifyFileDateTimeElement = xmlDocument.Root.Element(FILE_MODIFY_DATE_TIME_ELEMENT_NAME);

                if (modifyFileDateTimeElement == null)
                {
                    throw new CertificateFileCorruptedException(string.Format("XML \"{0}\" element not exists",
                        FILE_MODIFY_DATE_TIME_ELEMENT_NAME));
                }

                XElement pcFingerPrintElement = xmlDocument.Root.Element(PC_FINGERPRINT_ELEMENT_NAME);

                if (pcFingerPrintElement == null)
                {
                    throw new CertificateFileCorruptedException(string.Format("XML \"{0}\" element not exists",
                        PC_FINGERPRINT_ELEMENT_NAME));
                }

                XElement identifierElement = xmlDocument.Root.Element(IDENTIFIER_ELEMENT_NAME);

                if (identifierElement == null)
                {
                    throw new CertificateFileCorruptedException(string.Format("XML \"{0}\" element not exists",
                        IDENTIFIER_ELEMENT_NAME));
                }

                // Value joins all the text inside an element, so an empty element gives an empty
                // string and not an error.
                return (new Certificate()
                {
                    FileData = fileDataElement.Value,
                    FileName = fileNameElement.Value,
                    CreateFileDateTime = createFileDateTimeElement.Value,
                    ModifyFileDateTime = modifyFileDateTimeElement.Value,
                    PcFingerPrint = pcFingerPrintElement.Value,
                    Identifier = identifierElement.Value
                });
            }
        }

        /// <summary>
        /// Get the certificate file name by data file path in .Net 4 or previous.
        /// </summary>
        /// <param name="dataFile">The data file path.</param>
        /// <returns>The certificate file name.</returns>
        [Obsolete("GetCertificateFileNameLegacy is deprecated, please use GetCertificateFileName instead.")]
        public static string GetCertificateFileNameLegacy(string dataFile)
        {
            // ChangeExtension replaces the extension, so report.txt and report.csv both map to
            // report.normerexcert.xml, which is not the name Write uses.
            string certificateFileName = Path.ChangeExtension(dataFile, Constants.ExtensionNormeRexCertificateFile);

            return (certificateFileName);
        }

        /// <summary>
        /// Get the certificate file name by data file path in .Net 4.5 or later.
        /// </summary>
        /// <param name="dataFile">The data file path.</param>
        /// <returns>The certificate file name.</returns>
        public static string GetCertificateFileName(string dataFile)
        {
            // Plain concatenation keeps the original extension, so report.txt and report.csv get
            // separate certificate files.
            string certificateFileName = dataFile + Constants.ExtensionNormeRexCertificateFile;

            return (certificateFileName);
        }
    }
}
