// Stand-in for the event API's PDF reports: a plain one-font PDF of text lines (title, then the lines, 55 a page).
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace EventServer
{
    public static class SimplePdf
    {
        private const int LinesPerPage = 55;
        private const int Width = 95;

        public static byte[] Build(string title, IEnumerable<string> lines)
        {
            var wrapped = lines.SelectMany(Wrap).ToList();
            var pages = new List<List<string>>();
            for (int i = 0; i < wrapped.Count || pages.Count == 0; i += LinesPerPage)
                pages.Add(wrapped.Skip(i).Take(LinesPerPage).ToList());

            // Objects: 1 catalog, 2 page tree, 3 font, then a page and its content per page.
            var objects = new List<string>();
            objects.Add("<< /Type /Catalog /Pages 2 0 R >>");
            var kids = string.Join(" ", pages.Select((_, i) => (4 + 2 * i) + " 0 R"));
            objects.Add("<< /Type /Pages /Kids [" + kids + "] /Count " + pages.Count + " >>");
            objects.Add("<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding /WinAnsiEncoding >>");
            for (int i = 0; i < pages.Count; i++)
            {
                var text = new StringBuilder("BT 50 800 Td 13 TL ");
                if (i == 0)
                    text.Append("/F1 14 Tf (" + Escape(title) + ") Tj 0 -24 Td ");
                text.Append("/F1 10 Tf");
                foreach (var line in pages[i])
                    text.Append(" (" + Escape(line) + ") Tj T*");
                text.Append(" ET");
                objects.Add("<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Resources << /Font << /F1 3 0 R >> >> /Contents " + (5 + 2 * i) + " 0 R >>");
                objects.Add("<< /Length " + text.Length + " >>\nstream\n" + text + "\nendstream");
            }

            var latin1 = Encoding.Latin1;
            using (var pdf = new MemoryStream())
            {
                void Write(string s)
                {
                    var bytes = latin1.GetBytes(s);
                    pdf.Write(bytes, 0, bytes.Length);
                }
                Write("%PDF-1.4\n");
                var offsets = new List<long>();
                for (int i = 0; i < objects.Count; i++)
                {
                    offsets.Add(pdf.Position);
                    Write((i + 1) + " 0 obj\n" + objects[i] + "\nendobj\n");
                }
                var xref = pdf.Position;
                Write("xref\n0 " + (objects.Count + 1) + "\n0000000000 65535 f \n");
                foreach (var offset in offsets)
                    Write(offset.ToString("D10") + " 00000 n \n");
                Write("trailer\n<< /Size " + (objects.Count + 1) + " /Root 1 0 R >>\nstartxref\n" + xref + "\n%%EOF\n");
                return pdf.ToArray();
            }
        }

        private static IEnumerable<string> Wrap(string line)
        {
            // Continuation lines keep the line's indent.
            line = line ?? "";
            var indent = line.Substring(0, line.Length - line.TrimStart().Length);
            do
            {
                var cut = line.Length <= Width ? line.Length : line.LastIndexOf(' ', Width);
                if (cut <= indent.Length)
                    cut = System.Math.Min(Width, line.Length);
                yield return line.Substring(0, cut);
                line = line.Substring(cut).TrimStart();
                if (line.Length > 0)
                    line = indent + line;
            }
            while (line.Length > 0);
        }

        // PDF string escapes; characters outside Latin-1 become '-' (dashes) or '?'.
        private static string Escape(string s)
        {
            var text = new StringBuilder();
            foreach (var c in s)
            {
                if (c == '\\' || c == '(' || c == ')')
                    text.Append('\\').Append(c);
                else if (c == '\u2013' || c == '\u2014')
                    text.Append('-');
                else if (c > 255 || c < 32)
                    text.Append('?');
                else
                    text.Append(c);
            }
            return text.ToString();
        }
    }
}
