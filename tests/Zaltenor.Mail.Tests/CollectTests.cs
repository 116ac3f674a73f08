/*
 * Tests how MailManagerReplacementHelper collects headers from file paths and from MailLinks, and
 * that it refuses a collection started inside another. It also tests the CollectList and
 * ComplexMailCollection containers. The mbox file of MailFiles holds three messages. Their headers
 * carry source path, format, the internal path "/" and distinct entry ids.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xunit;
using Zaltenor.Mail.Classes;
using Zaltenor.MV.Mail;
using Zaltenor.Toys;

namespace Zaltenor.Mail.Tests
{
    /// <summary>Collecting headers.</summary>
    public class CollectTests
    {
        [Fact]
        public void HeadersOfEveryMessageOfAFile()
        {
            var headers = new List<MailHeader>();
            // The returned count equals the headers added, one per message, in file order.
            Assert.Equal(3, MailManagerReplacementHelper.CollectHeaders(new[] { MailFiles.Mbox }, headers));
            Assert.Equal(new[] { "Box message 0", "Box message 1", "Box message 2" }, headers.Select(h => h.Subject));

            MailHeader first = headers[0];
            Assert.Equal("Alice Example <alice@example.com>", first.From.ToString());
            Assert.Equal("Bob Example <bob@example.com>", first.To.ToString());
            Assert.Empty(first.CC);
            Assert.Equal(MailFileFormat.MBOX, first.SourceFormat);
            Assert.Equal(MailFiles.Mbox, first.SourcePath);
            Assert.Equal("/", first.InternalPath);
            Assert.Equal("IPM.Note", first.MessageClass);
            Assert.Equal(new System.DateTime(2020, 3, 4, 8, 0, 0), first.DeliveryTimeUTC);
            // Only the first message carries a delivery time, so the second reports none.
            Assert.False(headers[1].HasDeliveryTime);
            // Entry ids must differ between messages so that a link can name a single message.
            Assert.Equal(3, headers.Select(h => h.EntryId).Distinct().Count());
        }

        [Fact]
        public void HeadersOfTheListedEntriesOfLinks()
        {
            List<MailHeader> all = MailFiles.Headers(MailFiles.Mbox);
            // Links with an entry id pick that message, and the headers follow the order of the
            // links, not the file. A link without an entry id brings the one message of the sample
            // file.
            var links = new[] { new MailLink(MailFiles.Mbox, all[2].EntryId), new MailLink(MailFiles.Mbox, all[0].EntryId), new MailLink(MailFiles.Sample) };
            var headers = new List<MailHeader>();
            Assert.Equal(3, MailManagerReplacementHelper.CollectHeaders(links, headers));
            Assert.Equal(new[] { "Box message 2", "Box message 0", "Quarterly report" }, headers.Select(h => h.Subject));
        }

        [Fact]
        public void ASecondCollectionIsWarnedOffAndTheFirstFreesTheHelper()
        {
            var reentrant = new ReentrantCollection();
            // Adding the first header starts a second collection, whose WarningException is
            // rethrown and ends the outer call.
            Assert.Throws<WarningException>(() => MailManagerReplacementHelper.CollectHeaders(new[] { MailFiles.Sample }, reentrant));
            Assert.Equal(Localizer.MailManager_WarningBusy, reentrant.Warning);
            // Collecting afterwards succeeds, which shows that the failed outer call released the
            // busy state.
            Assert.Single(MailFiles.Headers(MailFiles.Sample));
        }

        [Fact]
        public void CollectListCountsMessagesKnownInAdvance()
        {
            var list = new CollectList();
            list.Add("a.pst");
            list.Add("b.eml");
            list.Add(new MailLink("c.pst", "", MailFileFormat.PST));
            // c.pst gets an empty entry and then entry 9, and the empty entry makes it load all.
            // Count is 4 because it counts paths, not links.
            list.Add(new MailLink("c.pst", "9", MailFileFormat.PST));
            list.Add(new MailLink("d.mbox", "1"));
            list.Add(new MailLink("d.mbox", "2"));
            Assert.Equal(4, list.Count);
            Assert.True(list.FindPath("c.pst").LoadAll);
            Assert.Equal(new[] { "1", "2" }, list.FindPath("d.mbox").Entries);
            Assert.True(list.FindPath("a.pst").LoadAll);

            // An empty entry switches a path that listed entries to load all.
            list.FindPath("d.mbox").AddEntry("");
            Assert.True(list.FindPath("d.mbox").LoadAll);
            list.Clear();
            Assert.Empty(list);
            Assert.Equal(0, list.Count);
        }

        [Fact]
        public void ComplexCollectionKeepsHeadersAndPathsApart()
        {
            var collection = new ComplexMailCollection();
            Assert.True(collection.IsEmpty);
            collection.AddPath(new[] { "a.eml", "b.eml" });
            collection.AddInfo(new MailHeader { Subject = "s" });

            var target = new ComplexMailCollection();
            target.AddPath("z.eml");
            collection.CopyTo(target);
            // CopyTo appends the source paths after the target's own and puts the header into the
            // separate header list.
            Assert.Equal(new[] { "z.eml", "a.eml", "b.eml" }, target.PathList);
            Assert.Single(target.HeaderList);

            collection.Clear();
            Assert.True(collection.IsEmpty);
        }

        /// <summary>Starts another collection from inside the first one.</summary>
        private class ReentrantCollection : Collection<MailHeader>
        {
            public string Warning;

            /// <summary>
            /// The item is not stored, because the test only needs the nested collection, which is
            /// expected to throw while the outer one runs.
            /// </summary>
            protected override void InsertItem(int index, MailHeader item)
            {
                try
                {
                    MailManagerReplacementHelper.CollectHeaders(new[] { MailFiles.Sample }, new List<MailHeader>());
                }
                catch (WarningException e)
                {
                    Warning = e.Message;
                    // Rethrown so that the outer CollectHeaders ends with the warning the test
                    // checks.
                    throw;
                }
            }
        }
    }
}
