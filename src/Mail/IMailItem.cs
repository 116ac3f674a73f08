/*
 * Declares what a mail item offers: its header, its attachments picked by index, its body as
 * stored, as plain text or saved to a file, ways to save, export or copy the whole item, and its
 * raw transport header, property list, underlying object and read state; an item can be disposed
 * and cloned.
 */
using System;

namespace Zaltenor.Mail
{
    /// <summary>
    /// One mail message with its header, body and attachments, as AbstractMailItem and
    /// MessageMailItem give it.
    /// </summary>
    public interface IMailItem : IDisposable, ICloneable
    {
        MailHeader Header { get; set; }

        /// <summary>
        /// AttachmentCount has a setter as well as a getter, so the count can be written through
        /// this interface and not only read.
        /// </summary>
        int AttachmentCount { get; set; }
        /// <summary>
        /// From here to SaveAttachmentAskIfExists, each attachment method picks its attachment by
        /// an int index.
        /// </summary>
        string GetAttachmentName(int index);
        string GetAttachmentFileName(int index);
        AttachmentType GetAttachmentType(int index);
        string GetAttachmentCID(int index);
        void SaveAttachment(int index, string path);
        bool SaveAttachmentAskIfExists(int index, string path);

        BodyType BodyType { get; }
        string Body { get; }
        string BodyAsPlainText { get; }
        void SaveBody(string path);
        bool SaveBodyAskIfExists(string path);
        void ExportBodyHTML(string path);

        void Save(string path);
        bool SaveAskIfExists(string path);
        void SaveToEML(string path);
        void CopyTo(string path);
        string GetFileName();

        string TransportHeader { get; }
        MailProperty[] Properties { get; }
        object ItemObject { get; }
        bool IsUnread { get; }
    }
}
