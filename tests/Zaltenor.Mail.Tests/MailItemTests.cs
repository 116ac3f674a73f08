/*
 * Opens mail items from the files MailFiles prepares and checks what a MessageMailItem reports.
 * This covers body type, HTML and plain-text bodies, read state, transport header, attachments and
 * the property list. Other tests write items out as EML, MSG, a stream, an HTML page with its
 * images or a body file. They read the result back through the same helper and compare fields. The
 * last test builds items from a mixed list of headers and checks their order and equality.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;
using Zaltenor.MV.Mail;

namespace Zaltenor.Mail.Tests
{
    /// <summary>The mail item.</summary>
    public class MailItemTests
    {
        /// <summary>
        /// Plain-text conversions join lines with the platform newline, so expected strings are
        /// built with it too.
        /// </summary>
        private static readonly string NL = Environment.NewLine;

        [Fact]
        public void HtmlMessageWithAnInlineImageAndAFile()
        {
            MessageMailItem item = MailFiles.Item(MailFiles.Sample);
            Assert.Equal("Quarterly report", item.Header.Subject);
            Assert.Equal(BodyType.HTML, item.BodyType);
            Assert.Contains("<p>Hello&nbsp;Bob,</p>", item.Body);
            // The HTML conversion turns &nbsp; into a space, puts each paragraph on its own line
            // without blank lines, and prefixes list items with "* ".
            Assert.Equal("Hello Bob," + NL + "see the chart:" + NL + "* first" + NL + "* second", item.BodyAsPlainText);
            // The sample carries no read status and counts as unread; the Status RO mbox message
            // below does not.
            Assert.True(item.IsUnread);
            Assert.Contains("Subject: Quarterly report", item.TransportHeader);

            Assert.Equal(2, item.AttachmentCount);
            // Index 0 is the inline chart.png, read by name, and index 1 is notes.txt, read by
            // file name.
            Assert.Equal(new[] { "chart.png", "notes.txt" }, new[] { item.GetAttachmentName(0), item.GetAttachmentFileName(1) });
            Assert.Equal(AttachmentType.Embedded, item.GetAttachmentType(0));
            Assert.Equal(AttachmentType.Data, item.GetAttachmentType(1));
            // The embedded image keeps the Content-ID it has in the sample.
            Assert.Equal("chart@example.com", item.GetAttachmentCID(0));
            string saved = Path.Combine(MailFiles.NewFolder(), "notes.txt");
            item.SaveAttachment(1, saved);
            // TrimEnd allows for a trailing line break in the saved attachment.
            Assert.Equal("Figures attached.", File.ReadAllText(saved).TrimEnd());
        }

        [Fact]
        public void PropertiesListTheMessageItsRecipientsAndAttachments()
        {
            MailProperty[] properties = MailFiles.Item(MailFiles.Sample).Properties;
            // Message properties have ParentId 0. An attachment is a node named Attachment with Id
            // 0x37000001 and no value, and its own properties point back to it through ParentId.
            // Recipient properties hang under 0x0C000000.
            Assert.Contains(properties, p => p.Name == "PR_SUBJECT" && p.Value == "Quarterly report" && p.ParentId == 0);
            Assert.Contains(properties, p => p.Name == "Attachment" && p.Id == 0x37000001 && p.Value == null);
            Assert.Contains(properties, p => p.Name == "PR_ATTACH_LONG_FILENAME" && p.Value == "notes.txt" && p.ParentId == 0x37000001);
            Assert.Contains(properties, p => p.Name == "PR_EMAIL_ADDRESS" && p.Value == "bob@example.com" && p.ParentId == 0x0C000000);
            int[] recipients = properties.Where(p => p.Name == "Recipient").Select(p => p.Id).ToArray();
            // Comparing recipient ids with their distinct form fails if two recipient nodes share
            // an id.
            Assert.Equal(recipients.Distinct(), recipients);
        }

        [Fact]
        public void RtfAndTextBodies()
        {
            MessageMailItem rtf = MailFiles.Item(MailFiles.Rtf);
            // An RTF-only message keeps the raw RTF as Body. Its plain text drops the control
            // words and splits at \par, giving two lines.
            Assert.Equal(BodyType.RTF, rtf.BodyType);
            Assert.StartsWith(@"{\rtf1", rtf.Body);
            Assert.Equal("Hello RTF" + NL + "Second line", rtf.BodyAsPlainText);

            MessageMailItem text = MailFiles.Item(MailFiles.Mbox);
            Assert.Equal(BodyType.Text, text.BodyType);
            Assert.Equal("Body 0", text.BodyAsPlainText.Trim());
            // Status RO marks the first mbox message as read.
            Assert.False(text.IsUnread);
            // The second mbox message has no Received header, so the list holds no delivery-time
            // property at all rather than one with an empty value.
            Assert.Null(new MessageMailItem(MailFiles.Headers(MailFiles.Mbox)[1]).Properties.SingleOrDefault(p => p.Name == "PR_MESSAGE_DELIVERY_TIME"));
        }

        [Fact]
        public void MsgNoteSavedToEmlKeepsItsFieldsAndAttachment()
        {
            MessageMailItem note = MailFiles.Item(MailFiles.Note);
            Assert.Equal(BodyType.HTML, note.BodyType);
            // Addresses print as "Name <address>".
            Assert.Equal("Alice Example <alice@example.com>", note.Header.From.ToString());
            Assert.Equal("Bob Example <bob@example.com>", note.Header.To.ToString());

            string eml = Path.Combine(MailFiles.NewFolder(), "note.eml");
            // After the MSG note goes through EML, its submit time must match the note's. Its
            // delivery time must equal the received time set in MailFiles, and its attachment and
            // body must survive.
            note.SaveToEML(eml);
            MessageMailItem back = MailFiles.Item(eml);
            Assert.Equal("Note subject", back.Header.Subject);
            Assert.Equal(note.Header.To.ToString(), back.Header.To.ToString());
            Assert.Equal(note.Header.SubmitTimeUTC, back.Header.SubmitTimeUTC);
            Assert.Equal(new DateTime(2021, 5, 6, 9, 10, 0), back.Header.DeliveryTimeUTC);
            Assert.Equal("plan.txt", back.GetAttachmentFileName(0));
            Assert.Contains("Note body", back.BodyAsPlainText);
        }

        [Fact]
        public void CopiedToTheSameOrAnotherFormat()
        {
            MessageMailItem item = MailFiles.Item(MailFiles.Sample);
            string folder = MailFiles.NewFolder();

            // Saving to the same format writes the source bytes unchanged.
            item.Save(Path.Combine(folder, "same.eml"));
            Assert.Equal(File.ReadAllBytes(MailFiles.Sample), File.ReadAllBytes(Path.Combine(folder, "same.eml")));
            item.SaveToEML(Path.Combine(folder, "again.eml"));
            Assert.True(File.Exists(Path.Combine(folder, "again.eml")));

            // CopyTo with an .msg path converts to MSG; the copy is read back to show that the
            // subject, format and attachment survive.
            item.CopyTo(Path.Combine(folder, "other.msg"));
            MessageMailItem msg = MailFiles.Item(Path.Combine(folder, "other.msg"));
            Assert.Equal("Quarterly report", msg.Header.Subject);
            Assert.Equal(MailFileFormat.MSG, msg.Header.SourceFormat);
            // notes.txt is searched for among all attachment names rather than at a fixed index.
            Assert.Contains("notes.txt", Enumerable.Range(0, msg.AttachmentCount).Select(msg.GetAttachmentFileName));

            var stream = new MemoryStream();
            // The extension argument chooses the format written to the stream, here EML text.
            msg.Save(stream, ".eml");
            Assert.Contains("Subject: Quarterly report", System.Text.Encoding.UTF8.GetString(stream.ToArray()));
        }

        [Fact]
        public void BodiesSavedAndHtmlExportedWithItsImages()
        {
            string folder = MailFiles.NewFolder();
            string page = Path.Combine(folder, "page.html");
            // The inline image is written to an atts folder beside the page under a name starting
            // with chart_, and the page's src points to that relative path.
            MailFiles.Item(MailFiles.Sample).ExportBodyHTML(page);
            string image = Directory.GetFiles(Path.Combine(folder, "atts")).Single();
            Assert.StartsWith("chart_", Path.GetFileName(image));
            Assert.Contains("src=\"atts/" + Path.GetFileName(image) + "\"", File.ReadAllText(page));

            string rtf = Path.Combine(folder, "body.rtf");
            // SaveBody keeps the body in its own type: raw RTF here and plain text for the mbox
            // message below.
            MailFiles.Item(MailFiles.Rtf).SaveBody(rtf);
            Assert.StartsWith(@"{\rtf1", File.ReadAllText(rtf));

            string text = Path.Combine(folder, "body.txt");
            MailFiles.Item(MailFiles.Mbox).SaveBody(text);
            Assert.Equal("Body 0", File.ReadAllText(text).Trim());
        }

        [Fact]
        public void ItemsFromHeadersAndEquality()
        {
            var headers = MailFiles.Headers(MailFiles.Mbox);
            headers.Add(MailFiles.Headers(MailFiles.Sample)[0]);
            // Items come back in the order of the headers: the three mbox messages, then the
            // sample.
            var items = Helper.GetMailCollectionFromHeaders(headers).Cast<MessageMailItem>().ToList();
            Assert.Equal(headers.Select(h => h.Subject), items.Select(i => i.Header.Subject));

            var again = (MessageMailItem)Helper.GetMailFromHeader(headers[1]);
            Assert.Equal("Body 1", again.Body.Trim());
            // An item loaded again from the same header equals the one in the collection both by
            // == and by Equals, differs from another message, and is never equal to null.
            Assert.True(again == items[1]);
            Assert.True(again.Equals(items[1]));
            Assert.True(again != items[2]);
            Assert.False(again.Equals(null));
        }
    }
}
