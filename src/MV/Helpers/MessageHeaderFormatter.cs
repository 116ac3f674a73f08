/*
 * Builds the block of header lines (From, To, CC, Sent, Subject) that goes above a quoted message,
 * as plain text, RTF or HTML. Each of the three GetFormat methods fills a Formatting value with
 * tag pairs and an optional value encoder. FormatHeader writes the outer tags around a fixed
 * sequence of AddElement calls. Tag slots a format leaves unset stay null, and
 * StringBuilder.Append(null) adds nothing, so unused slots cost no checks. The Sent line is
 * written only when the header has a submit or delivery time.
 */
using System;
using System.Text;
using Zaltenor.Mail;
using Zaltenor.MV.Mail;

namespace Zaltenor.MV.Helpers
{
    public class MessageHeaderFormatter
    {
        /// <summary>
        /// Each array holds a pair: index 0 is written before the part it frames and index 1 after
        /// it.
        /// </summary>
        public struct Formatting
        {
            public string[] outerTags;
            public string[] lineTags;
            public string[] elementTags;
            public string[] elementNameTags;
            public string[] elementValueTags;
            /// <summary>Turns a field's text into text of the output kind; null leaves it as is.</summary>
            public Func<string, string> encodeValue;
        }

        /// <summary>
        /// Formatting values should come from here, because the arrays of a default Formatting are
        /// null and AddElement indexes [0] and [1] on every one of them.
        /// </summary>
        static Formatting InitFormattingStruct()
        {
            Formatting fmt = new Formatting();

            fmt.outerTags = new string[2];
            fmt.lineTags = new string[2];
            fmt.elementTags = new string[2];
            fmt.elementNameTags = new string[2];
            fmt.elementValueTags = new string[2];

            return fmt;
        }

        /// <summary>
        /// No encoder is set, so values are written unchanged; a field comes out as "From:
        /// value\n".
        /// </summary>
        public static Formatting GetFormatTXT()
        {
            Formatting fmt = InitFormattingStruct();

            fmt.outerTags[0] = "\n\n_______________________________\n";
            fmt.outerTags[1] = "\n\n";

            fmt.lineTags[1] = "\n";

            fmt.elementNameTags[1] = ": ";
            return fmt;
        }

        public static Formatting GetFormatRTF()
        {
            Formatting fmt = InitFormattingStruct();

            // Verbatim strings keep the single backslashes that RTF control words need; \par is a
            // paragraph break.
            fmt.outerTags[0] = @"\par\par _______________________________ \par";
            fmt.outerTags[1] = @"\par\par ";

            fmt.lineTags[1] = @"\par ";

            // \b turns bold on and \b0 turns it off after the colon, so only the name and colon
            // are bold.
            fmt.elementNameTags[0] = @"\b ";
            fmt.elementNameTags[1] = @": \b0 ";
            // A backslash or brace in a field's text is escaped, so it stays text.
            fmt.encodeValue = s => s?.Replace(@"\", @"\\").Replace("{", @"\{").Replace("}", @"\}");
            return fmt;
        }

        public static Formatting GetFormatHTML()
        {
            Formatting fmt = InitFormattingStruct();

            fmt.outerTags[0] = "<html><body><p><br><br><hr/><br>";
            fmt.outerTags[1] = "<br><br></p></body></html>";

            fmt.lineTags[1] = "<br>";

            fmt.elementNameTags[0] = "<b>";
            fmt.elementNameTags[1] = ": </b>";
            // HtmlEncode escapes markup characters such as <, > and & in values, so a value like
            // "a <b@c>" shows as text.
            fmt.encodeValue = System.Net.WebUtility.HtmlEncode;
            return fmt;
        }

        /// <summary>
        /// Writes one field with the opening tags outside-in and the closing tags inside-out; with
        /// the HTML format, From and "x" give "&lt;b&gt;From: &lt;/b&gt;x&lt;br&gt;".
        /// </summary>
        static void AddElement(StringBuilder res, string elementName, string elementValue, Formatting fmt)
        {
            res.Append(fmt.lineTags[0]);
            res.Append(fmt.elementTags[0]);

            res.Append(fmt.elementNameTags[0]);
            // Only values go through encodeValue; the name is appended as given.
            res.Append(elementName);
            res.Append(fmt.elementNameTags[1]);

            res.Append(fmt.elementValueTags[0]);
            res.Append(fmt.encodeValue != null ? fmt.encodeValue(elementValue) : elementValue);
            res.Append(fmt.elementValueTags[1]);

            res.Append(fmt.elementTags[1]);
            res.Append(fmt.lineTags[1]);
        }

        public static string FormatHeader(MessageMailItem mailItem, Formatting fmt, string dateFormat)
        {
            var sb = new StringBuilder();

            sb.Append(fmt.outerTags[0]);

            // A missing From, To or CC still gets its line, with an empty value.
            string senderName = (mailItem.Header.From != null) ? mailItem.Header.From.ToString() : string.Empty;
            string toName = (mailItem.Header.To != null) ? mailItem.Header.To.ToString() : string.Empty;
            string ccName = (mailItem.Header.CC != null) ? mailItem.Header.CC.ToString() : string.Empty;

            AddElement(sb, Localizer.Reply_Header_From, senderName, fmt);
            AddElement(sb, Localizer.Reply_Header_To, toName, fmt);
            AddElement(sb, Localizer.Reply_Header_CC, ccName, fmt);
            // Submit time is preferred over delivery time; when neither is present, no Sent line
            // is written.
            if (mailItem.Header.HasSubmitTime)
            {
                AddElement(sb, Localizer.Reply_Header_Sent, mailItem.Header.SubmitTime.ToString(dateFormat), fmt);
            }
            else if (mailItem.Header.HasDeliveryTime)
            {
                AddElement(sb, Localizer.Reply_Header_Sent, mailItem.Header.DeliveryTime.ToString(dateFormat), fmt);
            }
            // The subject, like the other values, is encoded for RTF or HTML output by AddElement.
            AddElement(sb, Localizer.Reply_Header_Subject, mailItem.Header.Subject, fmt);

            sb.Append(fmt.outerTags[1]);
            return sb.ToString();
        }
    }
}
