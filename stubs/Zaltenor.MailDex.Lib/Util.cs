// Stand-in for the maker's Zaltenor.MailDex.Lib: reads and writes messages of mail files through
// the readers of Readers.cs, MimeKit and MsgKit.

using System;
using System.Collections.Generic;
using System.IO;
using Zaltenor.MailDex.Lib.Messaging;
using Zaltenor.MailDex.Lib.Readers;

namespace Zaltenor.MailDex.Lib.Util
{
    /// <summary>
    /// A path into a mail container, "file::folder".
    /// </summary>
    public class MailContainerPath
    {
        public const string MailContainerPath_DoubleColon = "::";

        /// <summary>The part before "::".</summary>
        public string FilePath { get; private set; }

        /// <summary>
        /// False for a path with no "::" after its first character.
        /// </summary>
        public static bool TryParse(string path, out MailContainerPath containerPath)
        {
            int index = path.IndexOf(MailContainerPath_DoubleColon, StringComparison.Ordinal);
            containerPath = index <= 0 ? null : new MailContainerPath { FilePath = path.Substring(0, index) };
            return containerPath != null;
        }
    }

    public class MailReaderManager
    {
        public static MailReaderManager Instance { get; } = new MailReaderManager();

        /// <summary>
        /// The message with that entry id; a file that holds one message ignores the id.
        /// </summary>
        public Message ReadMessage(string path, string entryId)
        {
            using (MailReader reader = ReaderFactory.GetReader(path))
                return reader.ReadMessage(entryId);
        }

        /// <summary>
        /// The files read here hold one folder, "/"; any other folder path is not found.
        /// </summary>
        public MailFolder GetFolder(string path, string folderPath)
        {
            if (folderPath != MailFolder.RootPath)
                throw new DirectoryNotFoundException("No folder \"" + folderPath + "\" in " + path);
            return new MailFolder();
        }

        /// <summary>
        /// Every message of the folder. The folder has no subfolders and no deleted items for
        /// recursive and includeDeleted to add.
        /// </summary>
        public IEnumerable<Message> ReadMessages(string path, MailFolder folder, bool recursive, bool includeDeleted)
        {
            using (MailReader reader = ReaderFactory.GetReader(path))
                return reader.ReadMessages();
        }

        /// <summary>
        /// A destination ending .msg gets an MSG file made by MsgKit; .eml, .mht and .mhtml get MIME.
        /// </summary>
        public void SaveMessage(string sourcePath, Message message, string destinationPath)
        {
            string ext = Path.GetExtension(destinationPath).ToLowerInvariant();
            if (ext != ".msg" && ext != ".eml" && ext != ".mht" && ext != ".mhtml")
                throw new NotSupportedException("The MailDex stand-in does not write " + ext + " files: " + destinationPath);

            using (FileStream destination = File.Create(destinationPath))
            {
                if (ext != ".msg")
                {
                    SaveMessage(sourcePath, message, destination);
                    return;
                }
                var mime = new MemoryStream();
                SaveMessage(sourcePath, message, mime);
                mime.Position = 0;
                MsgKit.Converter.ConvertEmlToMsg(mime, destination);
            }
        }

        public void SaveMessage(string sourcePath, string entryId, string destinationPath)
        {
            SaveMessage(sourcePath, ReadMessage(sourcePath, entryId), destinationPath);
        }

        /// <summary>
        /// Writes the message as MIME: as read for a MIME source, converted by MsgKit for an MSG file.
        /// </summary>
        public void SaveMessage(string sourcePath, Message message, Stream destination)
        {
            if (message.Mime != null)
            {
                message.Mime.WriteTo(destination);
                return;
            }
            using (FileStream source = File.OpenRead(sourcePath))
                MsgKit.Converter.ConvertMsgToEml(source, destination);
        }

        public void SaveMessage(string sourcePath, string entryId, Stream destination)
        {
            SaveMessage(sourcePath, ReadMessage(sourcePath, entryId), destination);
        }

        /// <summary>Writes the attachment's decoded bytes.</summary>
        public void WriteAttachment(string sourcePath, Attachment attachment, Stream destination)
        {
            destination.Write(attachment.Content, 0, attachment.Content.Length);
        }
    }
}
