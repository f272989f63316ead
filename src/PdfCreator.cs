namespace Syvetix.EFP
{
    #region References

    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Data;
    using System.IO;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Text.RegularExpressions;
    using System.Xml.Serialization;

    using iTextSharp.text.xml;
    #endregion

    /// <summary>
    /// Fills a PDF form template with values mapped by the XML commands processed by this creator.
    /// </summary>
    public class PdfCreator : EFileCreator
    {
        public enum PDFFileType { Receipt, Transmittal };

        public override string CreatorType
        {
            get { return "PDF"; }
        }

        [XmlExecutor.Method("Maps a PdfTemplate field to the value that should be inserted into it.")]
        public void MapField(string templateFieldName, object value)
        {
            // Mapping the same field name again overwrites the earlier value.
            Mapping[templateFieldName] = FormatTypedValue(value);
        }

        public override byte[] CreateEFile(byte[] spec, IDataProvider dataProvider, out byte[] friendlyFile, bool validateOnly = false)
        {
            throw new Exception("This method is not implemented, use CreatePDF instead.");
        }

        /// <summary>
        /// Processes the XML commands and fills out the Template.
        /// </summary>
        /// <param name="pdfCreatorXML">XML file that defines the methods that will be called on the PdfCreator object to fill the template (templateDocument)</param>
        /// <param name="templatePdf">PDF Template document to be filled</param>
        /// <param name="dataProvider">Data provider used while processing the XML.</param>
        /// <returns>Filled PDF</returns>
        public byte[] CreatePdf(byte[] pdfCreatorXML, byte[] templatePdf, IDataProvider dataProvider)
        {
            // This is reset on every call, so a reused creator whose commands never call
            // SetPDFType ends up as Transmittal again.
            PDFType = PDFFileType.Transmittal;  // The default type is Transmittal
            this.dataProvider = dataProvider;
            // A fresh mapping per call keeps fields from an earlier run out of this one.
            Mapping = new Dictionary<string, string>();

            // Initialize the pdfCreator object.
            FillMethodsDictionaries();

            // Process all of the XML commands in the file.
            ProcessXml(pdfCreatorXML);

            // Use the Mapping to Fill the Template PDF
            return FillTemplate(templatePdf, Mapping);
        }

        /// <summary>
        /// Fills the form fields of the template PDF with the mapped values, optionally flattening the form.
        /// </summary>
        private byte[] FillTemplate(byte[] templatePDF, Dictionary<string, string> mapping, bool makeReadOnly = true)
        {
            try
            {
                using (var memoryBuffer = new MemoryStream())
                {
                    var pdfReader = new iTextSharp.text.pdf.PdfReader(templatePDF);
                    var pdfStamper = new iTextSharp.text.pdf.PdfStamper(pdfReader, memoryBuffer);

                    // Flattening turns the filled fields into page content, so the output has no
                    // form fields left.
                    pdfStamper.FormFlattening = makeReadOnly;

                    var fieldNames = GetFieldNames(pdfStamper);
                    foreach (var fieldName in fieldNames)
                    {
                        // Remove any parent names and [n] index from the name
                        string normalizedName = Regex.Replace(fieldName.Substring(fieldName.LastIndexOf('.') + 1), @"\[\d+\]", ""); 
                        // Matching uses only the last name part without indexes, so
                        // "form1[0].Name[0]" matches "Name". Every field ending in the same name
                        // gets the same value, and unmapped fields keep their template contents.
                        if (mapping.ContainsKey(normalizedName))
                        {
                            // The full name is needed here, because the short name may not
                            // identify the field.
                            pdfStamper.AcroFields.SetField(fieldName, mapping[normalizedName]);
                        }
                    }

                    // The stamper must be closed before the buffer is read, since closing writes
                    // the finished PDF. ToArray still works on a closed MemoryStream.
                    pdfStamper.Close();
                    pdfReader.Close();

                    return memoryBuffer.ToArray();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// These are full field names, including parent parts and [n] indexes.
        /// </summary>
        private List<string> GetFieldNames(iTextSharp.text.pdf.PdfStamper pageStamper)
        {
            var result = new List<string>();

            foreach (var field in pageStamper.AcroFields.Fields)
            {
                result.Add(field.Key);
            }

            return result;
        }

        #region Mapping Dictionaries

        /// <summary>
        /// This maps a short field name to formatted text. It is only valid during the current
        /// CreatePdf call.
        /// </summary>
        private Dictionary<string, string> Mapping { get; set; }

        #endregion Mapping Dictionaries

        /// <summary>
        /// Set the type of the PDF.  If the type is set to 'Receipt' then the client will have access to the file after it is built.  If
        /// it is set to 'Transmittal'  this file will be shown and used only by internal users.
        /// </summary>
        [XmlExecutor.Method("Set the type of the PDF.  If the type is set to 'Receipt' then the client will have access to the file after it is built.  If it is set to 'Transmittal'  this file will be shown and used only by internal users.")]
        public void SetPDFType(PDFFileType pdfType)
        {
            // Commands may call this more than once, and the last call wins.
            this.PDFType = pdfType;
        }

        // Receipt -> Client sees the file,  Transmittal -> Client does not see it.
        public PDFFileType PDFType { get; set; }
    }
}
