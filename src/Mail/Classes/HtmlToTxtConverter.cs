using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using HtmlAgilityPack;

namespace Zaltenor.Mail.Classes
{
    /// <summary>
    /// Turns an HTML document into the text a reader sees: no tags, scripts or styles, entities
    /// decoded, a line break at each block and &lt;br&gt;, and list items with bullets, or numbers
    /// in an ordered list.
    /// </summary>
    public class HtmlToTxtConverter
    {
        private static readonly Regex _whiteSpace = new Regex(@"\s+");

        private static readonly HashSet<string> _hidden = new HashSet<string> { "head", "script", "style", "title" };

        private static readonly HashSet<string> _blocks = new HashSet<string>
        {
            "address", "article", "blockquote", "div", "dl", "dt", "dd", "footer", "form", "h1", "h2", "h3",
            "h4", "h5", "h6", "header", "hr", "li", "ol", "p", "pre", "section", "table", "tr", "ul"
        };

        public string Convert(string html)
        {
            var doc = new HtmlDocument();
            doc.LoadHtml(html ?? string.Empty);
            var text = new StringBuilder();
            ConvertContentTo(doc.DocumentNode, text, new PreceedingDomTextInfo(false));
            return text.ToString().TrimEnd();
        }

        private void ConvertContentTo(HtmlNode node, StringBuilder outText, PreceedingDomTextInfo textInfo)
        {
            foreach (HtmlNode child in node.ChildNodes)
                ConvertTo(child, outText, textInfo);
        }

        private void ConvertTo(HtmlNode node, StringBuilder outText, PreceedingDomTextInfo textInfo)
        {
            if (node.NodeType == HtmlNodeType.Text)
                WriteText(HtmlEntity.DeEntitize(((HtmlTextNode)node).Text), outText, textInfo);
            if (node.NodeType != HtmlNodeType.Element || _hidden.Contains(node.Name))
                return;

            if (node.Name == "br")
            {
                outText.AppendLine();
                return;
            }
            if (!_blocks.Contains(node.Name))
            {
                // A table cell or any inline element: its text runs on, a cell apart from the last.
                if (node.Name == "td" || node.Name == "th")
                    textInfo.WritePrecedingWhiteSpace = true;
                ConvertContentTo(node, outText, textInfo);
                return;
            }

            StartLine(outText);
            if (node.Name == "ul" || node.Name == "ol")
            {
                // The items of a list count in a state of their own; the written flag is shared.
                var listInfo = new PreceedingDomTextInfo(textInfo.IsFirstTextOfDocWritten) { ListIndex = node.Name == "ol" ? 1 : 0 };
                ConvertContentTo(node, outText, listInfo);
            }
            else
            {
                if (node.Name == "li")
                {
                    outText.Append(textInfo.ListIndex > 0 ? textInfo.ListIndex++ + ". " : "* ");
                    textInfo.LastCharWasSpace = true;
                }
                ConvertContentTo(node, outText, textInfo);
            }
            StartLine(outText);
        }

        /// <summary>
        /// Writes a text node with its white space folded to single spaces. A space that ends one
        /// node is written only before the text of the next one, and never at a line start.
        /// </summary>
        private static void WriteText(string text, StringBuilder outText, PreceedingDomTextInfo textInfo)
        {
            text = _whiteSpace.Replace(text, " ");
            bool lineStart = outText.Length == 0 || outText[outText.Length - 1] == '\n';
            if (text.Trim().Length == 0)
            {
                textInfo.WritePrecedingWhiteSpace |= text.Length > 0;
                return;
            }

            if ((textInfo.WritePrecedingWhiteSpace || text[0] == ' ') && textInfo.IsFirstTextOfDocWritten
                && !lineStart && !textInfo.LastCharWasSpace)
                outText.Append(' ');
            outText.Append(text.Trim());
            textInfo.WritePrecedingWhiteSpace = text[text.Length - 1] == ' ';
            textInfo.LastCharWasSpace = false;
            textInfo.IsFirstTextOfDocWritten.Value = true;
        }

        /// <summary>
        /// Ends the line written so far, if any; a block starts and ends on a line of its own.
        /// </summary>
        private static void StartLine(StringBuilder outText)
        {
            if (outText.Length > 0 && outText[outText.Length - 1] != '\n')
                outText.AppendLine();
        }
    }
}
