/*
 * Checks the static format helpers on plain path strings and a few files. Formats come from the
 * extension, from the part before a '::' container separator, or from the name winmail.dat. The
 * tests also cover which paths count as mail files or containers, the filter, extension and saving
 * format for each format, and how a saving file name is built from a header or link. The rest
 * checks the MHT test and character replacement. Only the IsMailFile calls with true and the IsMHT
 * call on the sample touch the disk.
 */
using Xunit;

namespace Zaltenor.Mail.Tests
{
    /// <summary>File kinds.</summary>
    public class HelperTests
    {
        [Fact]
        public void FormatsComeFromTheExtensionOrTheContainerPart()
        {
            // An .ost path maps to PST and .mbo to MBOX, and the upper-case MHTML path shows that
            // the extension match ignores case.
            Assert.Equal(MailFileFormat.PST, Helper.GetFileTypeByExtension("a.ost"));
            Assert.Equal(MailFileFormat.MBOX, Helper.GetFileTypeByExtension("a.mbo"));
            Assert.Equal(MailFileFormat.EML, Helper.GetFileTypeByExtension("a.MHTML"));
            // The .dat extension alone gives no format: only the name winmail.dat maps to TNEF,
            // while other.dat stays Unknown.
            Assert.Equal(MailFileFormat.TNEF, Helper.GetFileTypeByExtension("x/winmail.dat"));
            Assert.Equal(MailFileFormat.Unknown, Helper.GetFileTypeByExtension("x/other.dat"));
            // For a path with '::' the part before it decides, so an EML item inside a PST reports
            // PST.
            Assert.Equal(MailFileFormat.PST, Helper.GetFileTypeByExtension("box.pst::/Inbox/a.eml"));
            // Unlike GetFileTypeByExtension, GetFileType gives EML for a .txt path.
            Assert.Equal(MailFileFormat.EML, Helper.GetFileType("notes.txt"));
        }

        [Fact]
        public void MailFilesAndContainers()
        {
            Assert.True(Helper.IsMailFile("a.msg"));
            Assert.False(Helper.IsMailFile("a.txt"));
            // With true as the second argument the file itself is opened: an existing message
            // passes, a folder fails, and a missing path throws instead of returning false.
            Assert.True(Helper.IsMailFile(MailFiles.Sample, true));
            Assert.False(Helper.IsMailFile(MailFiles.Folder, true));
            Assert.Throws<System.IO.FileNotFoundException>(() => Helper.IsMailFile("missing.eml", true));

            Assert.True(Helper.IsMailContainer("box.mbox"));
            Assert.True(Helper.IsMailContainer("box.pst::/Inbox"));
            Assert.False(Helper.IsMailContainer("one.eml"));
            Assert.Equal("box.pst", Helper.GetMailContainerFilePath("box.pst::/Inbox"));
            // A path without '::' has no container part and yields an empty string, not null.
            Assert.Equal("", Helper.GetMailContainerFilePath("box.pst"));
        }

        [Fact]
        public void FiltersExtensionsAndSavingFormats()
        {
            Assert.Equal(Helper.MboxFileFilter, Helper.GetFileFilterByFormat(MailFileFormat.MBOX));
            // Formats with no filter or extension of their own return null; OLM is saved as MSG,
            // while MBOX keeps its own format.
            Assert.Null(Helper.GetFileFilterByFormat(MailFileFormat.TNEF));
            Assert.Equal("EML", Helper.GetFileExtByFormat(MailFileFormat.EML));
            Assert.Null(Helper.GetFileExtByFormat(MailFileFormat.OLM));
            Assert.Equal(MailFileFormat.MSG, Helper.GetFormatForSaving(MailFileFormat.OLM));
            Assert.Equal(MailFileFormat.MBOX, Helper.GetFormatForSaving(MailFileFormat.MBOX));
        }

        [Fact]
        public void FileNamesForSaving()
        {
            var header = new MailHeader { SourcePath = "box.pst", SourceFormat = MailFileFormat.PST, Subject = "Plan a/b" };
            // The subject becomes the name with '/' replaced by '_', and a PST source gets the MSG
            // extension.
            Assert.Equal("Plan a_b.MSG", header.FileNameForSaving);
            // A link without a subject is named from the container's base name, '_' and the entry
            // id, so box.pst with entry 42 gives box_42.MSG; an MBOX entry gets EML instead.
            Assert.Equal("box_42.MSG", new MailLink("box.pst", "42").FileNameForSaving);
            Assert.Equal("box_7.EML", new MailLink("box.mbox", "7").FileNameForSaving);
            var fromMbox = new MailHeader { SourcePath = "box.mbox", SourceFormat = MailFileFormat.MBOX, Subject = new string('s', 60) };
            // A 60-character subject is cut to 50 characters before the extension is added.
            Assert.Equal(new string('s', 50) + ".EML", fromMbox.FileNameForSaving);
            Assert.Equal("one.eml", new MailLink("dir/one.eml").FileNameForSaving);
        }

        [Fact]
        public void MhtIsAnEmlSourceWithAnMhtExtension()
        {
            // Only an EML source whose path ends in .mht counts; an MHT source, an .eml path, null
            // and the sample item all give false.
            Assert.True(Helper.IsMHT(new MailHeader { SourceFormat = MailFileFormat.EML, SourcePath = "a.mht" }));
            Assert.False(Helper.IsMHT(new MailHeader { SourceFormat = MailFileFormat.MHT, SourcePath = "a.mht" }));
            Assert.False(Helper.IsMHT(new MailHeader { SourceFormat = MailFileFormat.EML, SourcePath = "a.eml" }));
            Assert.False(Helper.IsMHT((MailHeader)null));
            Assert.False(Helper.IsMHT(MailFiles.Item(MailFiles.Sample)));
        }

        [Fact]
        public void ReplaceSymbolsReplacesEveryInvalidCharacter()
        {
            Assert.Equal("a_b_c", Helper.ReplaceSymbols("a/b\\c", new[] { '/', '\\' }, '_'));
            Assert.Equal("abc", Helper.ReplaceSymbols("abc", new[] { '/' }, '_'));
        }
    }
}
