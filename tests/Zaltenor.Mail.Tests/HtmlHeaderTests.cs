/*
 * Renders the HTML header of a mail item with the visible and the printable configuration and
 * checks the markup. The visible header has links for addresses and attachments; the printable one
 * is a table of spans with no links or images. Other tests cover empty fields, the templates of
 * appointments, tasks and contacts, a deadline argument, saving to a file and string escaping.
 * Every rendered header is checked not to match FormatterTests.Placeholder, so a template field
 * left unfilled fails the test.
 */
using System;
using System.IO;
using System.Text;
using MimeKit;
using Xunit;
using Zaltenor.MV.Mail;
using Zaltenor.Toys;

namespace Zaltenor.Mail.Tests
{
    /// <summary>The HTML header.</summary>
    public class HtmlHeaderTests
    {
        [Fact]
        public void VisibleHeaderLinksAddressesAndAttachments()
        {
            string header = MailHTMLHeader.Generate(MailFiles.Item(MailFiles.Sample), MailHTMLConfiguration.Visible, MailFiles.DateFormat);
            Assert.Contains(">Quarterly report</div>", header);
            // The address shows both name and address, HTML-escaped, inside a mailto link.
            Assert.Contains("<a href=\"mailto:alice@example.com\">Alice Example &lt;alice@example.com&gt;</a>", header);
            Assert.Matches("<a href=\"attachment://1\"><img align=\"middle\" src=\"file://[^\"]+txt.png\" border=\"0\">&nbsp;notes.txt</a>", header);
            Assert.DoesNotContain("chart.png", header);
            // The sample has no BCc, and the Visible configuration is expected to leave that empty
            // field out.
            Assert.DoesNotContain("BCc", header);
            Assert.Contains("border-bottom: 1px solid #557EB4;", header);
            Assert.DoesNotMatch(FormatterTests.Placeholder, header);
        }

        [Fact]
        public void PrintableHeaderIsATableWithoutLinks()
        {
            string header = MailHTMLHeader.Generate(MailFiles.Item(MailFiles.Sample), MailHTMLConfiguration.Printable, MailFiles.DateFormat);
            // The printable header opens with its own style block, so it can be placed in a page
            // as is.
            Assert.StartsWith("<style", header);
            Assert.Contains("Subject:&nbsp;&nbsp;</span></td><td><span class=\"MailHeader4_98F329BE-E7D1-46AE-A08C-B8679E86ECF9\">Quarterly report</span>", header);
            // Without links, attachments are listed by name followed by spacing.
            Assert.Contains("notes.txt &nbsp;&nbsp;&nbsp; ", header);
            Assert.DoesNotContain("mailto:", header);
            Assert.DoesNotContain("attachment://", header);
            Assert.DoesNotContain("<img", header);
            Assert.DoesNotMatch(FormatterTests.Placeholder, header);
        }

        [Fact]
        public void EmptyFieldsAppearWhenAskedAndLeftOutOnesLeaveNoPlaceholder()
        {
            // IncludeEmptyFields brings in the empty BCc row, while IncludeAttachments false must
            // drop the {att} placeholder rather than leave it in the text.
            var withEmpty = new MailHTMLConfiguration { IncludeEmptyFields = true, IncludeAttachments = false, AddressesLinks = false, LineStyle = "dotted" };
            MessageMailItem item = MailFiles.Item(MailFiles.Mbox);
            string header = MailHTMLHeader.Generate(item, withEmpty, MailFiles.DateFormat, false);
            // The received time comes from the Received header of the first mbox message and is
            // formatted with DateFormat.
            Assert.Contains("Received&nbsp;time:&nbsp;&nbsp;</span></td><td><span class=\"MailHeader4_98F329BE-E7D1-46AE-A08C-B8679E86ECF9\">2020-03-04 08:00</span>", header);
            Assert.Contains("BCc:&nbsp;&nbsp;</span></td><td><span class=\"MailHeader4_98F329BE-E7D1-46AE-A08C-B8679E86ECF9\"></span>", header);
            Assert.Contains("Alice Example &lt;alice@example.com&gt;", header);
            Assert.DoesNotContain("{att}", header);

            // A message with an empty subject checks that the {subject} placeholder is removed and
            // that the From row after it still renders.
            MimeMessage mime = MailFiles.Mime(string.Empty);
            mime.Body = new TextPart("plain") { Text = "Body" };
            string noSubject = Path.Combine(MailFiles.NewFolder(), "no-subject.eml");
            mime.WriteTo(noSubject);
            string printable = MailHTMLHeader.Generate(MailFiles.Item(noSubject), MailHTMLConfiguration.Printable, MailFiles.DateFormat);
            Assert.DoesNotContain("{subject}", printable);
            Assert.Contains("From:&nbsp;&nbsp;</span></td><td><span class=\"MailHeader4_98F329BE-E7D1-46AE-A08C-B8679E86ECF9\">Alice Example", printable);
        }

        [Theory]
        [InlineData("appointment", "All&nbsp;day&nbsp;event", "Room 12")]
        [InlineData("task", "Percent&nbsp;Complete", "25 %")]
        [InlineData("contact", "Work&nbsp;phone", "555-0101")]
        public void EachMessageClassHasItsTemplates(string name, string label, string value)
        {
            // Each MSG class has its own label and value, checked in both configurations; for
            // example, the task's completion of 0.25 shows as "25 %".
            MessageMailItem item = MailFiles.Item(FormatterTests.File(name));
            foreach (MailHTMLConfiguration config in new[] { MailHTMLConfiguration.Visible, MailHTMLConfiguration.Printable })
            {
                string header = MailHTMLHeader.Generate(item, config, MailFiles.DateFormat);
                Assert.Contains(label, header);
                Assert.Contains(value, header);
                Assert.DoesNotMatch(FormatterTests.Placeholder, header);
            }
        }

        [Fact]
        public void PassedDeadlineThrows()
        {
            // A deadline that has already passed makes Generate throw TimeoutException instead of
            // returning a header.
            Assert.Throws<TimeoutException>(() => MailHTMLHeader.Generate(MailFiles.Item(MailFiles.Sample),
                MailHTMLConfiguration.Visible, MailFiles.DateFormat, true, DateTime.Now.AddSeconds(-1)));
        }

        [Fact]
        public void SavedToATempFileOrAGivenPath()
        {
            MessageMailItem item = MailFiles.Item(MailFiles.Sample);
            // Without a target path, Save writes the header to a file named DefaultHtmlFileName
            // and returns its full path.
            string path = MailHTMLHeader.Save(item, MailHTMLConfiguration.Visible, MailFiles.DateFormat, true);
            Assert.Equal(MailHTMLHeader.DefaultHtmlFileName, Path.GetFileName(path));
            Assert.Contains("Quarterly report", File.ReadAllText(path, Encoding.UTF8));

            string missing = Path.Combine(MailFiles.Folder, "no", "header.html");
            // Saving into a folder that does not exist wraps the IOException in an ErrorException.
            var error = Assert.Throws<ErrorException>(() => MailHTMLHeader.Save(item, MailHTMLConfiguration.Visible, missing, MailFiles.DateFormat, true));
            Assert.IsAssignableFrom<IOException>(error.InnerException);
        }

        [Fact]
        public void EscapeStringEscapesMarkupOnce()
        {
            // <, & and > are each escaped once, double quotes stay as they are, and null comes
            // back as null.
            Assert.Equal("&lt;a&amp;b&gt; \"q\"", MailHTMLHeader.EscapeString("<a&b> \"q\""));
            Assert.Null(MailHTMLHeader.EscapeString(null));
        }
    }
}
