// Stand-in for the maker's Zaltenor.MailDex.Lib: one message as read from a mail file, with its
// recipients and attachments. The readers in Readers.cs fill it.

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MimeKit;
using Zaltenor.MailDex.Lib.Messaging.Calendar;
using Zaltenor.MailDex.Lib.Messaging.Contacts;
using Zaltenor.MailDex.Lib.Messaging.Tasks;
using Zaltenor.MailDex.Lib.PST.LTP.Structs;
using Zaltenor.MailDex.Lib.PST.Messaging;

namespace Zaltenor.MailDex.Lib.Messaging
{
    public enum RecipientType
    {
        TO = 1,
        CC = 2,
        BCC = 3
    }

    /// <summary>
    /// A folder of a mail file. The files this stand-in reads hold one folder, "/".
    /// </summary>
    public class MailFolder
    {
        public const string RootPath = "/";

        public string Path { get; internal set; } = RootPath;
    }

    /// <summary>
    /// Anything that has MAPI properties: a message, a recipient, an attachment.
    /// </summary>
    public abstract class MessagingObject
    {
        private Dictionary<PropertyID, object> _properties;

        /// <summary>
        /// Each MAPI tag the stand-in knows, with the value the file gave (null where it gave none);
        /// built on the first read.
        /// </summary>
        public Dictionary<PropertyID, object> Properties
        {
            get { return _properties ?? (_properties = ReadProperties()); }
        }

        protected abstract Dictionary<PropertyID, object> ReadProperties();
    }

    public class Recipient : MessagingObject
    {
        public string DisplayName { get; internal set; }
        public string AddressType { get; internal set; }
        public string EmailAddress { get; internal set; }
        public string SmtpAddress { get; internal set; }
        public RecipientType RecipientType { get; internal set; }

        protected override Dictionary<PropertyID, object> ReadProperties()
        {
            return new Dictionary<PropertyID, object>
            {
                { PropertyID.PR_DISPLAY_NAME, DisplayName },
                { PropertyID.PR_ADDRTYPE, AddressType },
                { PropertyID.PR_EMAIL_ADDRESS, EmailAddress },
                { PropertyID.PR_SMTP_ADDRESS, SmtpAddress },
                { PropertyID.PR_RECIPIENT_TYPE, (int)RecipientType }
            };
        }
    }

    public class Attachment : MessagingObject
    {
        public string DisplayName { get; internal set; }
        public string AttachLongFilename { get; internal set; }
        public string ContentID { get; internal set; }
        public AttachMethod AttachMethod { get; internal set; }

        /// <summary>The decoded bytes, as MailReaderManager.WriteAttachment writes them.</summary>
        internal byte[] Content { get; set; }

        /// <summary>
        /// The long file name with the characters a file name can't hold replaced by '_';
        /// "attachment" when the file gives no name.
        /// </summary>
        public string SafeAttachmentFileName
        {
            get
            {
                char[] invalid = Path.GetInvalidFileNameChars();
                return new string((AttachLongFilename ?? "attachment").Select(c => invalid.Contains(c) ? '_' : c).ToArray());
            }
        }

        protected override Dictionary<PropertyID, object> ReadProperties()
        {
            return new Dictionary<PropertyID, object>
            {
                { PropertyID.PR_DISPLAY_NAME, DisplayName },
                { PropertyID.PR_ATTACH_LONG_FILENAME, AttachLongFilename },
                { PropertyID.PR_ATTACH_CONTENT_ID, ContentID },
                { PropertyID.PR_ATTACH_METHOD, AttachMethod },
                { PropertyID.PR_ATTACH_SIZE, Content.Length }
            };
        }
    }

    public class Message : MessagingObject
    {
        public string EntryID { get; internal set; }
        public string Subject { get; internal set; }
        public string MessageClass { get; internal set; } = "IPM.Note";

        /// <summary>UTC, or DateTime.MinValue when the file gives none.</summary>
        public DateTime SubmittedTime { get; internal set; } = DateTime.MinValue;

        /// <summary>UTC, or DateTime.MinValue when the file gives none.</summary>
        public DateTime DeliveryTime { get; internal set; } = DateTime.MinValue;

        public string FromName { get; internal set; }
        public string FromSMTPAddress { get; internal set; }
        public string FromEmailAddress { get; internal set; }
        public string FromEmailAddressType { get; internal set; }

        /// <summary>All recipients, To, CC and BCC.</summary>
        public List<Recipient> Recipients { get; } = new List<Recipient>();

        public List<Recipient> To
        {
            get { return Recipients.Where(r => r.RecipientType == RecipientType.TO).ToList(); }
        }

        public List<Recipient> CC
        {
            get { return Recipients.Where(r => r.RecipientType == RecipientType.CC).ToList(); }
        }

        public List<Recipient> BCC
        {
            get { return Recipients.Where(r => r.RecipientType == RecipientType.BCC).ToList(); }
        }

        /// <summary>The display names of the To recipients, joined with "; ".</summary>
        public string DisplayTo
        {
            get { return string.Join("; ", To.Select(r => r.DisplayName)); }
        }

        public string DisplayCc
        {
            get { return string.Join("; ", CC.Select(r => r.DisplayName)); }
        }

        public string DisplayBcc
        {
            get { return string.Join("; ", BCC.Select(r => r.DisplayName)); }
        }

        /// <summary>Bytes the message takes in its file.</summary>
        public long Size { get; internal set; }

        public decimal SizeKB
        {
            get { return Size / 1024m; }
        }

        public MailFolder Folder { get; internal set; } = new MailFolder();

        /// <summary>Set when a body of the message could not be read.</summary>
        public bool HasErrors { get; internal set; }

        public bool Read { get; internal set; }

        public List<Attachment> Attachments { get; } = new List<Attachment>();

        public bool HasAttachments
        {
            get { return Attachments.Count > 0; }
        }

        public string Body { get; internal set; }
        public string HTMLBody { get; internal set; }
        public string RtfBody { get; internal set; }

        /// <summary>The HTML body as the whole document the file holds.</summary>
        public string HTMLBodyDocument
        {
            get { return HTMLBody; }
        }

        /// <summary>HTML when there is an HTML body, else RTF when there is an RTF body, else Text.</summary>
        public BodyFormat BodyFormat
        {
            get
            {
                if (!string.IsNullOrEmpty(HTMLBody))
                    return BodyFormat.HTML;
                return string.IsNullOrEmpty(RtfBody) ? BodyFormat.Text : BodyFormat.RTF;
            }
        }

        /// <summary>The header block of the message as text.</summary>
        public string TransportMessageHeaders { get; internal set; }

        /// <summary>The stand-in reads no named properties.</summary>
        public Dictionary<string, Tuple<PropertyID, object>> NamedProperties
        {
            get { return null; }
        }

        /// <summary>The MIME form the message was read from; null for an MSG file.</summary>
        internal MimeMessage Mime { get; set; }

        internal Appointment Appointment { get; set; }
        internal Task Task { get; set; }
        internal Contact Contact { get; set; }

        /// <summary>The appointment's own fields; null unless the item is an appointment.</summary>
        public Appointment AsAppointment()
        {
            return Appointment;
        }

        public Task AsTask()
        {
            return Task;
        }

        public Contact AsContact()
        {
            return Contact;
        }

        protected override Dictionary<PropertyID, object> ReadProperties()
        {
            return new Dictionary<PropertyID, object>
            {
                { PropertyID.PR_MESSAGE_CLASS, MessageClass },
                { PropertyID.PR_SUBJECT, Subject },
                { PropertyID.PR_CLIENT_SUBMIT_TIME, TimeOrNull(SubmittedTime) },
                { PropertyID.PR_MESSAGE_DELIVERY_TIME, TimeOrNull(DeliveryTime) },
                { PropertyID.PR_SENDER_NAME, FromName },
                { PropertyID.PR_SENDER_ADDRTYPE, FromEmailAddressType },
                { PropertyID.PR_SENDER_EMAIL_ADDRESS, FromEmailAddress },
                { PropertyID.PR_DISPLAY_TO, DisplayTo },
                { PropertyID.PR_DISPLAY_CC, DisplayCc },
                { PropertyID.PR_DISPLAY_BCC, DisplayBcc },
                { PropertyID.PR_MESSAGE_FLAGS, Read ? 1 : 0 },
                { PropertyID.PR_MESSAGE_SIZE, Size },
                { PropertyID.PR_HASATTACH, HasAttachments }
            };
        }

        private static object TimeOrNull(DateTime time)
        {
            return time == DateTime.MinValue ? (object)null : time;
        }
    }
}
