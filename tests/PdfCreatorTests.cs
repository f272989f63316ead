/*
 * Each test wraps command snippets in a PdfCreator root element and runs them against template.pdf
 * from the working directory, with this class supplying one name and one date as data.
 */
namespace Syvetix.EFP.Tests
{
    #region References

    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Text;
    using iTextSharp.text.pdf;
    using Xunit;
    #endregion

    public class PdfCreatorTests : IDataProvider
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>
        {
            ["Client.Name"] = "Ann Lee",
            ["Filed"] = new DateTime(2026, 12, 10),
        };

        public object GetValue(string name)
        {
            return values.GetValueOrDefault(name);
        }

        private byte[] Create(PdfCreator creator, string commands)
        {
            var xml = Encoding.UTF8.GetBytes($"<PdfCreator>{commands}</PdfCreator>");
            return creator.CreatePdf(xml, File.ReadAllBytes("template.pdf"), this);
        }

        [Fact]
        public void FillsAndFlattensMappedFields()
        {
            var reader = new PdfReader(Create(new PdfCreator(),
                "<MapField templateFieldName='Name' value='Client.Name' /><MapField templateFieldName='Date' value='Filed' />"));
            // Decodes every stream object, numbers 1 to XrefSize-1, as Latin1 so each byte stays
            // one character; text drawn on a page shows as a parenthesized literal.
            var text = string.Concat(Enumerable.Range(1, reader.XrefSize - 1)
                .Select(reader.GetPdfObject).OfType<PrStream>()
                .Select(s => Encoding.Latin1.GetString(PdfReader.GetStreamBytes(s))));

            Assert.Contains("(Ann Lee)", text);
            // The date 2026-12-10 is expected in MM/dd/yyyy form.
            Assert.Contains("(12/10/2026)", text);
            // No form fields left means the fields were flattened.
            Assert.Empty(reader.AcroFields.Fields);
        }

        [Fact]
        public void PdfTypeIsReceiptOnlyWhenSet()
        {
            var creator = new PdfCreator();
            Create(creator, "<SetPDFType pdfType='Receipt' />");
            Assert.Equal(PdfCreator.PDFFileType.Receipt, creator.PDFType);
            // The same creator, run with no commands, must report Transmittal again.
            Create(creator, "");
            Assert.Equal(PdfCreator.PDFFileType.Transmittal, creator.PDFType);
        }

        [Theory]
        [InlineData("<Unknown />")]
        [InlineData("<SetPDFType pdfType='Invoice' />")]
        [InlineData("<SetPDFType />")]
        public void BadCommandThrows(string commands)
        {
            // The cases are an unknown command, a value that is no PDFFileType member and a
            // missing pdfType attribute; they need not throw the same type, so any exception
            // passes.
            Assert.ThrowsAny<Exception>(() => Create(new PdfCreator(), commands));
        }
    }
}
