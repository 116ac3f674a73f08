/*
 * Tests MailHTMLFormatter, which writes a message as an HTML page file and returns its path. It
 * also tests MessageHeaderFormatter, which builds a reply's header block in text, RTF or HTML.
 * Pages are checked for their fields, their body, the attachments saved beside them, and against
 * Placeholder, which finds any template key left unreplaced. Dates use MailFiles.DateFormat, so
 * the expected strings are built the same way.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;
using Zaltenor.MV.Helpers;
using Zaltenor.MV.Mail;

namespace Zaltenor.Mail.Tests
{
    /// <summary>The message page and the reply header.</summary>
    public class FormatterTests
    {
        /// <summary>A {key} or @@@key@@@ that no value replaced.</summary>
        internal static readonly Regex Placeholder = new Regex(@"@@@\w+@@@|\{[a-z_0-9]+\}");

        /// <summary>
        /// Maps a theory's name to a sample file, and any other name gives the plain note.
        /// </summary>
        internal static string File(string name)
        {
            switch (name)
            {
                case "appointment": return MailFiles.Appointment;
                case "task": return MailFiles.Task;
                case "contact": return MailFiles.Contact;
                default: return MailFiles.Note;
            }
        }

        private static string Page(MessageMailItem item, bool plainText, string font = null)
        {
            // FormatMessage returns the path of the page it wrote, so the page is read back from
            // disk.
            return System.IO.File.ReadAllText(MailHTMLFormatter.FormatMessage(item, plainText, MailFiles.DateFormat, font));
        }

        [Fact]
        public void HtmlMessagePage()
        {
            MessageMailItem item = MailFiles.Item(MailFiles.Sample);
            string path = MailHTMLFormatter.FormatMessage(item, false, MailFiles.DateFormat, "Verdana");
            string page = System.IO.File.ReadAllText(path);

            // The Content-Type meta must come right after the head tag, whatever attributes that
            // tag carries.
            Assert.Matches("<head[^>]*><meta http-equiv=\"Content-Type\"", page);
            Assert.Contains("font-family: Verdana;", page);
            Assert.Contains(">Quarterly report</div>", page);
            Assert.Contains("mailto:dave@example.com", page);
            Assert.Contains("<a href=\"attachment://1\">", page);
            // Spaces of the body come out as &nbsp;, and the body div is the last element before
            // </body>.
            Assert.Matches("<div id='body_e85qw'><p>Hello&nbsp;Bob,.*</div></body>", page);
            Assert.Contains("src=\"atts/chart_", page);
            // The inline image is saved in atts beside the page and referenced by a relative path.
            // The single file there shows nothing else was written into that folder.
            Assert.Single(Directory.GetFiles(Path.Combine(Path.GetDirectoryName(path), "atts")));
            Assert.DoesNotMatch(Placeholder, page);
        }

        [Fact]
        public void PlainTextAndRtfBodiesGoIntoTheTemplate()
        {
            string text = Page(MailFiles.Item(MailFiles.Sample), true);
            Assert.Contains("<title>Quarterly report</title>", text);
            Assert.Contains("<pre>Hello Bob,", text);
            // With no font given, the page falls back to Arial.
            Assert.Contains("font-family: Arial;", text);
            Assert.DoesNotMatch(Placeholder, text);

            string rtf = Page(MailFiles.Item(MailFiles.Rtf), false);
            // An RTF body is turned into HTML, so bold becomes strong and the body is not wrapped
            // in pre as plain text is.
            Assert.Contains("Hello <strong>RTF</strong>", rtf);
            Assert.DoesNotContain("<pre>", rtf);
        }

        /// <summary>
        /// Each case gives a sample file, a value from its class's own header template, and a
        /// second field, so using the wrong template leaves a value missing.
        /// </summary>
        [Theory]
        [InlineData("note", "Note body", "Received&nbsp;time")]
        [InlineData("appointment", "Room 12", "Alice Example on behalf of Alice Example")]
        [InlineData("task", "25 %", "InProgress")]
        [InlineData("contact", "Manager, ", "2 Work Street")]
        public void EachMessageClassHasItsHeaderTemplate(string name, string value, string other)
        {
            string page = Page(MailFiles.Item(File(name)), false);
            Assert.Contains(value, page);
            Assert.Contains(other, page);
            Assert.Contains("Alice Example", page);
            Assert.DoesNotMatch(Placeholder, page);
        }

        [Fact]
        public void TransportHeaderPage()
        {
            string page = System.IO.File.ReadAllText(MailHTMLFormatter.FormatTransportHeader(MailFiles.Item(MailFiles.Sample)));
            // The transport header is escaped inside pre, so the angle brackets around addresses
            // become &lt; and &gt;.
            Assert.StartsWith("<html><body><pre>", page);
            Assert.Contains("Cc: Dave &lt;dave@example.com&gt;", page);
        }

        [Fact]
        public void ReplyHeaderInTextRtfAndHtml()
        {
            MessageMailItem item = MailFiles.Item(MailFiles.Sample);
            string sent = item.Header.SubmitTime.ToString(MailFiles.DateFormat);
            // The text form uses \n line ends, opens with two blank lines and a rule of
            // underscores, and follows the Subject line with two blank lines.
            Assert.Equal("\n\n_______________________________\nFrom: Alice Example <alice@example.com>\n" +
                "To: Bob Example <bob@example.com>; carol@example.com\nCC: Dave <dave@example.com>\n" +
                "Sent: " + sent + "\nSubject: Quarterly report\n\n\n",
                MessageHeaderFormatter.FormatHeader(item, MessageHeaderFormatter.GetFormatTXT(), MailFiles.DateFormat));
            Assert.Contains(@"\par \b Subject: \b0 Quarterly report\par \par\par ",
                MessageHeaderFormatter.FormatHeader(item, MessageHeaderFormatter.GetFormatRTF(), MailFiles.DateFormat));
            string html = MessageHeaderFormatter.FormatHeader(item, MessageHeaderFormatter.GetFormatHTML(), MailFiles.DateFormat);
            Assert.StartsWith("<html><body><p><br><br><hr/><br><b>From: </b>Alice Example &lt;alice@example.com&gt;<br>", html);

            item.Header.Subject = @"<i>a</i> {\b b}";
            // RTF escapes braces and backslashes but leaves angle brackets as they are, while HTML
            // escapes angle brackets but leaves braces and backslashes.
            Assert.Contains(@"Subject: \b0 <i>a</i> \{\\b b\}\par", MessageHeaderFormatter.FormatHeader(item, MessageHeaderFormatter.GetFormatRTF(), MailFiles.DateFormat));
            Assert.Contains(@"Subject: </b>&lt;i&gt;a&lt;/i&gt; {\b b}<br>", MessageHeaderFormatter.FormatHeader(item, MessageHeaderFormatter.GetFormatHTML(), MailFiles.DateFormat));
        }

        [Fact]
        public void ReplyHeaderSentTimeFallsBackToDeliveryTime()
        {
            MessageMailItem item = MailFiles.Item(MailFiles.Sample);
            // MinValue marks a missing submit time, so Sent falls back to the delivery time.
            item.Header.SubmitTimeUTC = DateTime.MinValue;
            string text = MessageHeaderFormatter.FormatHeader(item, MessageHeaderFormatter.GetFormatTXT(), MailFiles.DateFormat);
            Assert.Contains("Sent: " + item.Header.DeliveryTime.ToString(MailFiles.DateFormat) + "\n", text);

            item.Header.DeliveryTimeUTC = DateTime.MinValue;
            // With neither time set, the Sent line is left out entirely.
            Assert.DoesNotContain("Sent:", MessageHeaderFormatter.FormatHeader(item, MessageHeaderFormatter.GetFormatTXT(), MailFiles.DateFormat));
        }
    }
}
