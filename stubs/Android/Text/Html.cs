// Stand-in for Android.Text.Html and ISpanned: HTML turned into display text (tags dropped,
// <br> and paragraphs as line breaks, entities decoded).
using System.Net;
using System.Text.RegularExpressions;

namespace Android.Text
{
    public interface ISpanned
    {
        string ToString();
    }

    public static class Html
    {
        /// <summary>
        /// Returns plain text with every tag dropped; Android's FromHtml keeps bold, links and
        /// other styling as spans.
        /// </summary>
        public static ISpanned FromHtml(string source)
        {
            var text = Regex.Replace(source ?? "", @"\s+", " ");
            text = Regex.Replace(text, @"<br\s*/?>", "\n", RegexOptions.IgnoreCase);
            text = Regex.Replace(text, @"</p\s*>|</div\s*>|</h\d\s*>|</li\s*>", "\n", RegexOptions.IgnoreCase);
            text = Regex.Replace(text, @"<[^>]*>", "");
            text = WebUtility.HtmlDecode(text);
            text = Regex.Replace(text, @" *\n *", "\n");
            return new SpannedString(text.Trim());
        }

        class SpannedString : ISpanned
        {
            readonly string text;

            public SpannedString(string text)
            {
                this.text = text;
            }

            public override string ToString()
            {
                return text;
            }
        }
    }
}
