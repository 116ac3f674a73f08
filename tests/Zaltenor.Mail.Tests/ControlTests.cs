/*
 * Tests HeaderInfoControl, LinkInfoControl and ProblemFileForm by reading the Text of their child
 * controls by name. The info controls fill labels from a header or link and blank them for null or
 * missing values. Their captions are read again on LocalizerContext.Update while the control
 * lives, but not after it is disposed. Tests that change a static Localizer caption put the old
 * one back in finally, since other tests read the same value.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Xunit;
using Zaltenor.Mail.Controls;
using Zaltenor.Toys;

namespace Zaltenor.Mail.Tests
{
    /// <summary>The two info controls and the dialog.</summary>
    public class ControlTests
    {
        private static string Text(Control control, string name)
        {
            // Looks up a direct child by Name. An unknown name gives null and then a
            // NullReferenceException, which fails the test.
            return control.Controls[name].Text;
        }

        [Fact]
        public void HeaderInfoShowsTheFieldsAndBlanksForNone()
        {
            using (var control = new HeaderInfoControl(MailFiles.DateFormat))
            {
                MailHeader header = MailFiles.Headers(MailFiles.Sample)[0];
                control.Header = header;
                Assert.Equal("Quarterly report", Text(control, "labelSubjectInfo"));
                Assert.Equal("Alice Example <alice@example.com>", Text(control, "labelFromInfo"));
                // Several To addresses are joined with "; ", and an address without a name shows
                // bare.
                Assert.Equal("Bob Example <bob@example.com>; carol@example.com", Text(control, "labelToInfo"));
                Assert.Equal("Dave <dave@example.com>", Text(control, "labelCcInfo"));
                // Dates use the format given to the constructor.
                Assert.Equal(header.SubmitTime.ToString(MailFiles.DateFormat), Text(control, "labelSubmitTimeInfo"));
                Assert.Equal("/", Text(control, "labelInternalPathInfo"));

                // A header with only a subject leaves the other labels empty, with no date shown.
                control.Header = new MailHeader { Subject = "Only a subject" };
                Assert.Equal("", Text(control, "labelFromInfo"));
                Assert.Equal("", Text(control, "labelDeliveryTimeInfo"));

                control.Header = null;
                Assert.Equal("", Text(control, "labelSubjectInfo"));
            }
        }

        [Fact]
        public void HeaderInfoCaptionsFollowALocalizerUpdate()
        {
            string old = Localizer.Control_HeaderInfo_Subject;
            using (var control = new HeaderInfoControl(MailFiles.DateFormat))
            {
                Assert.Equal(old, Text(control, "labelSubject"));
                try
                {
                    Localizer.Control_HeaderInfo_Subject = "Betreff:";
                    // Update raises EventUpdate, and the live control reads its captions from
                    // Localizer again.
                    LocalizerContext.Update();
                    Assert.Equal("Betreff:", Text(control, "labelSubject"));
                }
                finally
                {
                    Localizer.Control_HeaderInfo_Subject = old;
                }
            }
        }

        [Fact]
        public void LinkInfoShowsPathEntryFormatAndSize()
        {
            using (var control = new LinkInfoControl())
            {
                control.Link = new MailLink(MailFiles.Sample, "7");
                Assert.Equal(MailFiles.Sample, Text(control, "labelPathInfo"));
                Assert.Equal("7", Text(control, "labelEntryIdInfo"));
                Assert.Equal("EML", Text(control, "labelFormatInfo"));
                // The size is the file length formatted with group separators and no decimals in
                // the current culture, then the Bytes word. For example, 12345 becomes "12,345
                // bytes" in en-US.
                Assert.Equal(new FileInfo(MailFiles.Sample).Length.ToString("N00") + " bytes", Text(control, "labelFileSizeInfo"));

                // The format comes from the extension in upper case, so a missing file still shows
                // one, and only its size is blank.
                control.Link = new MailLink(Path.Combine(MailFiles.Folder, "missing.MHT"));
                Assert.Equal("MHT", Text(control, "labelFormatInfo"));
                Assert.Equal("", Text(control, "labelFileSizeInfo"));

                control.Link = null;
                Assert.Equal("", Text(control, "labelPathInfo"));
            }
        }

        [Fact]
        public void ADisposedLinkInfoNoLongerFollowsALocalizerUpdate()
        {
            string old = Localizer.Control_LinkInfo_Path;
            var control = new LinkInfoControl();
            Control caption = control.Controls["labelPath"];
            // The caption label is kept before Dispose, so its Text can be read after the control
            // is gone.
            control.Dispose();
            try
            {
                Localizer.Control_LinkInfo_Path = "Pfad:";
                LocalizerContext.Update();
                // The caption keeps its old text, so the disposed control no longer reacts to
                // EventUpdate.
                Assert.Equal(old, caption.Text);
            }
            finally
            {
                Localizer.Control_LinkInfo_Path = old;
            }
        }

        [Fact]
        public void ProblemFileDialogShowsItsTextsImageAndRepairLink()
        {
            using (var form = new ProblemFileForm("box.pst"))
            {
                Assert.Equal(Localizer.Error, form.Text);
                Assert.Equal(Localizer.Ok, Text(form, "buttonOk"));
                // The file name is quoted, and the reason follows after Environment.NewLine.
                Assert.Equal("Unable to read file: \"box.pst\"" + Environment.NewLine + "because the file is damaged.", Text(form, "laUnableToReadFile"));
                Assert.EndsWith(" click here", Text(form, "linkRepairPST"));
                Assert.NotNull(((Label)form.Controls["label1"]).Image);
                form.Show();
                Assert.True(form.Visible);
            }
        }
    }
}
