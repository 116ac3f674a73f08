/*
 * Packs mail links and headers into text and back, and into a Windows Forms DataObject as drag and
 * drop uses it. NewHeader gives every header field a value of its own, so a round trip shows each
 * field written and read. AssertSameHeader compares them field by field, addresses by their text.
 * Further tests check that default fields are left out of the text, that control characters in a
 * subject are replaced, and that an element with content is skipped to its end tag. The last test
 * checks which DataObject readers accept links, headers or files.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace Zaltenor.Mail.Tests
{
    /// <summary>Links and headers as text, and in a DataObject.</summary>
    public class PackingTests
    {
        private static MailHeader NewHeader(string subject, string entryId)
        {
            // CacheId 3, a delivery time with seconds, two To addresses, an empty CC and one BCC
            // differ from the defaults, so any field lost in packing shows up in the comparison.
            return new MailHeader
            {
                CacheId = 3,
                Size = 2500,
                Subject = subject,
                From = new MailAddress("Al", "al@x.com", MailAddressType.SMTP),
                To = new MailAddresses { new MailAddress("Bo", "bo@x.com", MailAddressType.SMTP), new MailAddress("Cy", "cy@x.com", MailAddressType.SMTP) },
                CC = new MailAddresses(),
                BCC = new MailAddresses { new MailAddress("Di", "di@x.com", MailAddressType.SMTP) },
                DeliveryTimeUTC = new DateTime(2020, 3, 3, 10, 16, 30, DateTimeKind.Utc),
                SubmitTimeUTC = new DateTime(2020, 3, 3, 10, 15, 0, DateTimeKind.Utc),
                EntryId = entryId,
                HasAttachments = true,
                SourcePath = "box.mbox",
                InternalPath = "/",
                SourceFormat = MailFileFormat.MBOX,
                SourceSubFormat = MailFileFormat.EML
            };
        }

        private static void AssertSameHeader(MailHeader expected, MailHeader actual)
        {
            Assert.Equal(expected.CacheId, actual.CacheId);
            Assert.Equal(expected.Size, actual.Size);
            Assert.Equal(expected.Subject, actual.Subject);
            // Addresses are compared through their text form, "Name <address>", rather than as
            // objects.
            Assert.Equal(expected.From.ToString(), actual.From.ToString());
            Assert.Equal(expected.To.ToString(), actual.To.ToString());
            Assert.Equal(expected.CC.ToString(), actual.CC.ToString());
            Assert.Equal(expected.BCC.ToString(), actual.BCC.ToString());
            Assert.Equal(expected.DeliveryTimeUTC, actual.DeliveryTimeUTC);
            Assert.Equal(expected.SubmitTimeUTC, actual.SubmitTimeUTC);
            Assert.Equal(expected.EntryId, actual.EntryId);
            Assert.Equal(expected.HasAttachments, actual.HasAttachments);
            Assert.Equal(expected.SourcePath, actual.SourcePath);
            Assert.Equal(expected.InternalPath, actual.InternalPath);
            Assert.Equal(expected.SourceFormat, actual.SourceFormat);
            Assert.Equal(expected.SourceSubFormat, actual.SourceSubFormat);
        }

        [Fact]
        public void LinksRoundTrip()
        {
            // The first link's Nid and explicit PST format must survive; the second link has
            // neither, and its format is taken from the .msg extension.
            var links = new[] { new MailLink("a.pst", "1", MailFileFormat.PST) { Nid = 7 }, new MailLink("b.msg") };
            MailLink[] back = MailLink.UnpackLinksFromString(MailLink.PackLinksToString(links));
            Assert.Equal(new[] { "a.pst", "b.msg" }, back.Select(l => l.SourcePath));
            Assert.Equal(7, back[0].Nid);
            Assert.Equal(MailFileFormat.MSG, back[1].SourceFormat);
            Assert.Equal("1", MailLink.UnpackLinkFromString(links[0].PackLinkToString()).EntryId);
            // An empty array of links packs to an empty string.
            Assert.Empty(MailLink.PackLinksToString(new MailLink[0]));
        }

        [Fact]
        public void HeadersRoundTripWithEveryFieldWritten()
        {
            // The second subject holds <, & and >, which must be escaped in the text and restored
            // on unpacking.
            MailHeader first = NewHeader("First", "0"), second = NewHeader("Second <&>", "285");
            MailHeader[] back = MailHeader.UnpackHeadersFromString(MailHeader.PackHeadersToString(new[] { first, second }), null);
            Assert.Equal(2, back.Length);
            AssertSameHeader(first, back[0]);
            AssertSameHeader(second, back[1]);
            AssertSameHeader(first, MailHeader.UnpackHeaderFromString(first.PackHeaderToString(), null));
        }

        [Fact]
        public void HeaderDefaultsStayOutAndControlCharactersAreReplaced()
        {
            var header = new MailHeader { Subject = "a\u0001b\tc" };
            string packed = header.PackHeaderToString();
            // Fields left at their default, such as CacheId or a missing delivery time, are not
            // written, and unpacking restores CacheId to -1.
            Assert.DoesNotContain("CacheId", packed);
            Assert.DoesNotContain("DeliveryTime", packed);
            MailHeader back = MailHeader.UnpackHeaderFromString(packed, null);
            Assert.Equal("a_b\tc", back.Subject);
            Assert.Equal(-1, back.CacheId);
            Assert.False(back.HasDeliveryTime);
        }

        [Fact]
        public void AnElementWithContentEndsAtItsEndTag()
        {
            // The first element has a child element, so the reader must skip to its closing tag
            // before it reaches the second, self-closing one.
            MailHeader[] back = MailHeader.UnpackHeadersFromString("<MailHeader Subject=\"a\"><x/></MailHeader><MailHeader Subject=\"b\" />", null);
            Assert.Equal(new[] { "a", "b" }, back.Select(h => h.Subject));
        }

        [Fact]
        public void DataObjectCarriesLinksHeadersAndFiles()
        {
            var data = new DataObject();
            MailHeader[] headers = { NewHeader("First", "0"), NewHeader("Second", "285") };
            // Generate fills the DataObject with a file drop list, the packed headers and text
            // holding one MailHeader element per header under a root element.
            DragAndDrop.Generate(data, headers);

            // Both headers come from box.mbox, and the file drop list names it only once.
            Assert.Equal(new[] { "box.mbox" }, data.GetFileDropList().Cast<string>());
            MailHeader[] parsed = DragAndDrop.ParseHeaders(data, null);
            AssertSameHeader(headers[1], parsed[1]);
            // Header data can also be read back as links in the same order. The overload given
            // false returns null for this data.
            Assert.Equal(new[] { "First", "Second" }, DragAndDrop.ParseLinks(data, null).Cast<MailHeader>().Select(h => h.Subject));
            Assert.Null(DragAndDrop.ParseLinks(data, false, null));
            Assert.Equal(2, System.Xml.Linq.XDocument.Parse(data.GetText()).Root.Elements("MailHeader").Count());

            var links = new DataObject();
            // A whole file, an entry within it and a non-mail file all pack as links. Only the
            // whole sample file appears in ParseFiles, and this link data holds no headers.
            DragAndDrop.Generate(links, new[] { new MailLink(MailFiles.Sample), new MailLink(MailFiles.Sample, "1"), new MailLink("x.txt") });
            Assert.Equal(3, DragAndDrop.ParseLinks(links, null).Length);
            Assert.Null(DragAndDrop.ParseHeaders(links, null));
            Assert.Equal(new[] { MailFiles.Sample }, DragAndDrop.ParseFiles(links));
        }
    }
}
