/*
 * Exercises MailTable, a collection of mail headers that also fills a data table with one row per
 * header, with column captions taken from Localizer. Filled loads the three mbox messages in one
 * Add call and counts DataUpdated events along the way. The tests cover lookup by CacheId,
 * copying, single adds and removes, and Begin followed by Commit or Rollback. They also check that
 * RemoveRange undoes itself when it throws and that captions follow LocalizerContext.Update.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;
using Zaltenor.Toys;

namespace Zaltenor.Mail.Tests
{
    /// <summary>The mail table.</summary>
    public class MailTableTests
    {
        /// <summary>
        /// The handler is attached before Add so that updates reports how many DataUpdated events
        /// one Add of three headers raised; the first test expects exactly one.
        /// </summary>
        private static MailTable Filled(out int updates)
        {
            var table = new MailTable(MailFiles.DateFormat);
            int count = 0;
            table.DataUpdated += (sender, e) => count++;
            table.Add(MailFiles.Headers(MailFiles.Mbox).ToArray());
            updates = count;
            return table;
        }

        [Fact]
        public void RowsAreReadAgainFromTheirSource()
        {
            int updates;
            MailTable table = Filled(out updates);
            Assert.Equal(1, updates);
            Assert.Equal(3, table.Count);
            // Data rows hold formatted text; the From column reads "Name <address>".
            Assert.Equal("Box message 1", table.Data[1]["Subject"]);
            Assert.Equal("Alice Example <alice@example.com>", table.Data[1]["From"]);

            List<MailHeader> rows = table.ToList();
            Assert.Equal(new[] { "Box message 0", "Box message 1", "Box message 2" }, rows.Select(h => h.Subject));
            Assert.True(rows.All(table.Contains));
            // Rows are found by their CacheId, and an id not in the table, such as -5, gives null.
            Assert.Equal("Box message 2", table.GetInfoById(rows[2].CacheId).Subject);
            Assert.Null(table.GetInfoById(-5));
            // A new header that was never added is not reported as contained.
            Assert.False(new[] { new MailHeader() }.Any(table.Contains));

            var copy = new MailHeader[4];
            ((System.Collections.ICollection)table).CopyTo(copy, 1);
            Assert.Equal("Box message 0", copy[1].Subject);
        }

        [Fact]
        public void AddAndRemoveOneAtATime()
        {
            var table = new MailTable(MailFiles.DateFormat);
            table.Add(MailFiles.Headers(MailFiles.Sample)[0]);
            MailHeader row = table.Single();
            Assert.Equal("Quarterly report", row.Subject);
            Assert.True(table.Remove(row));
            // Removing the same row a second time returns false instead of throwing.
            Assert.False(table.Remove(row));
            Assert.Empty(table);
        }

        [Fact]
        public void CommitKeepsAndRollbackUndoes()
        {
            int updates;
            MailTable table = Filled(out updates);
            MailHeader[] rows = table.ToArray();

            table.Begin();
            table.Remove(rows[0]);
            table.Add(MailFiles.Headers(MailFiles.Sample)[0]);
            // Rollback undoes both the removal and the add made since Begin, restoring the
            // original order.
            table.Rollback();
            Assert.Equal(rows.Select(h => h.Subject), table.Select(h => h.Subject));

            table.Begin();
            table.Remove(rows[0]);
            // Commit keeps the removal, leaving 2 of the 3 rows.
            table.Commit();
            Assert.Equal(2, table.Count);
        }

        [Fact]
        public void RemoveRangeIsUndoneOnFailure()
        {
            int updates;
            MailTable table = Filled(out updates);
            MailHeader[] rows = table.ToArray();

            // The null entry makes RemoveRange throw, and the count of 3 afterwards shows that
            // rows[0] is not left removed.
            Assert.Throws<NullReferenceException>(() => table.RemoveRange(new[] { rows[0], null }));
            Assert.Equal(3, table.Count);

            table.RemoveRange(new[] { rows[0], rows[2] });
            Assert.Equal(new[] { "Box message 1" }, table.Select(h => h.Subject));
        }

        [Fact]
        public void CaptionsComeFromLocalizerAndFollowAnUpdate()
        {
            var table = new MailTable(MailFiles.DateFormat);
            // Before any change the caption is the default Localizer text.
            Assert.Equal("Size KB", table.Data.Table.Columns["SizeKB"].Caption);
            string old = Localizer.MailTable_FieldSubject;
            try
            {
                Localizer.MailTable_FieldSubject = "Betreff";
                // Update pushes the changed static caption into an existing table. The finally
                // block restores the static value, which other tests share because they run one
                // after another.
                LocalizerContext.Update();
                Assert.Equal("Betreff", table.Data.Table.Columns["Subject"].Caption);
            }
            finally
            {
                Localizer.MailTable_FieldSubject = old;
            }
        }
    }
}
