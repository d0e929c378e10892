// Makes the full-text PDFs that the download stand-ins answer: one page whose text is the given lines,
// shown in a Type0 font (Identity-H, no embedded program) whose ToUnicode map gives each glyph its character.
using System.Text;

namespace Sites;

public static class Pdf
{
    /// <summary>
    /// Unlike the full-text articles the real sites send, the document made here has a single page
    /// whose only content is the given lines of text.
    /// </summary>
    public static byte[] Make(params string[] lines)
    {
        StringBuilder content = new StringBuilder("BT /F1 10 Tf 12 TL 40 800 Td\n");
        foreach (string line in lines)
        {
            content.Append('<').Append(string.Concat(line.Select(c => ((int)c).ToString("X4")))).Append("> Tj T*\n");
        }
        content.Append("ET");
        StringBuilder cmap = new StringBuilder("/CIDInit /ProcSet findresource begin 12 dict begin begincmap\n"
            + "/CIDSystemInfo << /Registry (Adobe) /Ordering (UCS) /Supplement 0 >> def /CMapName /Adobe-Identity-UCS def /CMapType 2 def\n"
            + "1 begincodespacerange <0000> <FFFF> endcodespacerange\n");
        foreach (char[] chunk in lines.SelectMany(l => l).Distinct().Chunk(100))
        {
            cmap.Append(chunk.Length).Append(" beginbfchar\n");
            foreach (char c in chunk) cmap.Append($"<{(int)c:X4}> <{(int)c:X4}>\n");
            cmap.Append("endbfchar\n");
        }
        cmap.Append("endcmap CMapName currentdict /CMap defineresource pop end end");
        string[] objects =
        {
            "<< /Type /Catalog /Pages 2 0 R >>",
            "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
            "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Resources << /Font << /F1 5 0 R >> >> /Contents 4 0 R >>",
            Stream(content.ToString()),
            "<< /Type /Font /Subtype /Type0 /BaseFont /SimSun /Encoding /Identity-H /DescendantFonts [6 0 R] /ToUnicode 8 0 R >>",
            "<< /Type /Font /Subtype /CIDFontType2 /BaseFont /SimSun /CIDSystemInfo << /Registry (Adobe) /Ordering (Identity) /Supplement 0 >> /FontDescriptor 7 0 R /DW 1000 >>",
            "<< /Type /FontDescriptor /FontName /SimSun /Flags 4 /FontBBox [0 -140 1000 860] /ItalicAngle 0 /Ascent 860 /Descent -140 /CapHeight 700 /StemV 80 >>",
            Stream(cmap.ToString()),
        };
        StringBuilder pdf = new StringBuilder("%PDF-1.4\n");
        List<int> offsets = new();
        for (int i = 0; i < objects.Length; i++)
        {
            offsets.Add(pdf.Length);
            pdf.Append(i + 1).Append(" 0 obj\n").Append(objects[i]).Append("\nendobj\n");
        }
        int xref = pdf.Length;
        pdf.Append("xref\n0 ").Append(objects.Length + 1).Append("\n0000000000 65535 f \n");
        foreach (int offset in offsets) pdf.Append(offset.ToString("D10")).Append(" 00000 n \n");
        pdf.Append("trailer\n<< /Size ").Append(objects.Length + 1).Append(" /Root 1 0 R >>\nstartxref\n").Append(xref).Append("\n%%EOF\n");
        return Encoding.ASCII.GetBytes(pdf.ToString());
    }

    static string Stream(string text) => "<< /Length " + text.Length + " >>\nstream\n" + text + "\nendstream";
}
