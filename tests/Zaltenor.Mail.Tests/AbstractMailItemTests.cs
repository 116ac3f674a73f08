/*
 * Tests the base class for a caller's own mail item through TextItem, a subclass that counts its
 * header builds and writes its text on every save. One test checks that the header is built once
 * and cached, and that disposing, even twice, drops the held object. The other drives the
 * ask-if-exists saves. In it, Answer waits on a timer for a question to appear and clicks Yes or
 * No, and reports whether a question was shown.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace Zaltenor.Mail.Tests
{
    /// <summary>The base for a caller's own mail item.</summary>
    public class AbstractMailItemTests
    {
        [Fact]
        public void HeaderIsBuiltOnceAndTheObjectIsDroppedOnDispose()
        {
            var item = new TextItem("text");
            Assert.Same(item.Header, item.Header);
            // Header was read twice above, yet the count is 1, because the base builds it on first
            // read and keeps it.
            Assert.Equal(1, item.HeaderBuilds);
            Assert.Equal("text", item.ItemObject);

            // The second Dispose must not throw, and afterwards ItemHandler is null.
            item.Dispose();
            item.Dispose();
            Assert.Null(item.ItemHandler);
        }

        [Fact]
        public void SaveAsksOnlyWhenTheFileExists()
        {
            var item = new TextItem("first");
            string path = Path.Combine(MailFiles.NewFolder(), "item.txt");
            using (var answer = new Answer(DialogResult.No))
            {
                // No file stands at the path in the new folder, so the item saves without a
                // question and returns true.
                Assert.True(item.SaveAskIfExists(path));
                Assert.False(answer.Asked);
            }
            Assert.Equal("first", File.ReadAllText(path));

            var second = new TextItem("second");
            using (var answer = new Answer(DialogResult.No))
            {
                // The file now exists, so the question is shown. Answering No keeps the first text
                // and makes the call return false.
                Assert.False(second.SaveBodyAskIfExists(path));
                Assert.True(answer.Asked);
            }
            Assert.Equal("first", File.ReadAllText(path));

            using (var answer = new Answer(DialogResult.Yes))
            {
                // Answering Yes lets the save overwrite, so the file then holds the second item's
                // text.
                Assert.True(second.SaveAttachmentAskIfExists(0, path));
                Assert.True(answer.Asked);
            }
            Assert.Equal("second", File.ReadAllText(path));
        }

        /// <summary>Clicks the button of the question that NotifyBox shows, while it is open.</summary>
        private sealed class Answer : IDisposable
        {
            /// <summary>
            /// A WinForms timer ticks on the UI thread, and a modal message loop still pumps its
            /// messages, so Tick can fire while a question waits.
            /// </summary>
            private readonly Timer _timer = new Timer { Interval = 100 };

            public bool Asked { get; private set; }

            public Answer(DialogResult result)
            {
                _timer.Tick += (sender, e) =>
                {
                    // Searches the buttons of every open form for one whose text contains the
                    // result's name, such as "No". With none found, the tick does nothing and the
                    // next tick tries again.
                    Button button = Application.OpenForms.Cast<Form>().SelectMany(f => f.Controls.OfType<Button>())
                        .FirstOrDefault(b => b.Text.Contains(result.ToString()));
                    if (button == null)
                        return;
                    Asked = true;
                    button.PerformClick();
                };
                _timer.Start();
            }

            public void Dispose()
            {
                _timer.Dispose();
            }
        }

        /// <summary>A caller's own item, saving its text wherever it is asked to save.</summary>
        private class TextItem : TemplateItem<string>
        {
            public int HeaderBuilds;

            public TextItem(string text)
                : base(text)
            {
            }

            protected override MailHeader _GetHeader(string dateFormat)
            {
                HeaderBuilds++;
                return new MailHeader { Subject = ItemHandler };
            }

            /// <summary>
            /// All three saves write the same text, so the file's content shows which item saved
            /// last, whichever ask-if-exists method was used.
            /// </summary>
            public override void Save(string path) => File.WriteAllText(path, ItemHandler);
            public override void SaveBody(string path) => Save(path);
            public override void SaveAttachment(int index, string path) => Save(path);

            public override object Clone() => throw new NotSupportedException();
            public override int AttachmentCount { get => 1; set { } }
            public override string GetAttachmentName(int index) => throw new NotSupportedException();
            public override string GetAttachmentFileName(int index) => throw new NotSupportedException();
            public override AttachmentType GetAttachmentType(int index) => throw new NotSupportedException();
            public override string GetAttachmentCID(int index) => throw new NotSupportedException();
            public override BodyType BodyType => BodyType.Text;
            public override string Body => ItemHandler;
            public override string BodyAsPlainText => ItemHandler;
            public override void SaveToEML(string path) => throw new NotSupportedException();
            public override void CopyTo(string path) => throw new NotSupportedException();
            public override string GetFileName() => throw new NotSupportedException();
            public override string TransportHeader => throw new NotSupportedException();
            public override MailProperty[] Properties => throw new NotSupportedException();
            public override bool IsUnread => false;
            public override void ExportBodyHTML(string path) => throw new NotSupportedException();
        }
    }
}
