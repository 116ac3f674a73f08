// Stand-in for the outside MarkupConverter library, whose RTF converter needs WPF. RtfPipe turns
// the RTF into HTML, and the text of its paragraphs is what the reader sees.

using System;
using System.Linq;
using HtmlAgilityPack;
using RtfPipe;

namespace MarkupConverter
{
    public static class RTFToTextConverter
    {
        /// <summary>
        /// The text of an RTF document, one line a paragraph; null or empty RTF gives "".
        /// </summary>
        public static string Convert(string rtf)
        {
            if (string.IsNullOrEmpty(rtf))
                return string.Empty;

            var doc = new HtmlDocument();
            doc.LoadHtml(Rtf.ToHtml(rtf));
            return string.Join(Environment.NewLine,
                doc.DocumentNode.Descendants("p").Select(p => HtmlEntity.DeEntitize(p.InnerText)));
        }
    }
}
