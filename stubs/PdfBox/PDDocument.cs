// Stand-in for PDFBox for .NET (org.pdfbox), which no package registry serves:
// only the members the services call, handing the real work on to PdfPig.
using System.Text;
using UglyToad.PdfPig;
using UglyToad.PdfPig.Content;
using UglyToad.PdfPig.DocumentLayoutAnalysis.TextExtractor;

namespace org.pdfbox.pdmodel
{
    public class PDDocument
    {
        internal PdfDocument document;

        public static PDDocument load(string fileName)
        {
            return new PDDocument { document = PdfDocument.Open(fileName) };
        }

        public void close()
        {
            document.Dispose();
        }
    }
}

namespace org.pdfbox.util
{
    public class PDFTextStripper
    {
        /// <summary>
        /// Text order follows PdfPig's extractor, not PDFBox's stripper.
        /// </summary>
        public string getText(org.pdfbox.pdmodel.PDDocument doc)
        {
            StringBuilder text = new StringBuilder();
            foreach (Page page in doc.document.GetPages())
            {
                text.AppendLine(ContentOrderTextExtractor.GetText(page));
            }
            return text.ToString();
        }
    }
}
