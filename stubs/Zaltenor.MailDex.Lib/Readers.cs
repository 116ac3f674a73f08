// Stand-in for the maker's Zaltenor.MailDex.Lib: readers of EML and MHT files and MBOX mailboxes
// (MimeKit), and of Outlook's MSG items (MsgReader). A whole mail-store engine for PST, OST and OLM
// is not rebuilt here.

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MimeKit;
using MimeKit.IO;
using MimeKit.Utils;
using MsgReader.Outlook;
using Zaltenor.MailDex.Lib.Messaging;
using Zaltenor.MailDex.Lib.Messaging.Calendar;
using Zaltenor.MailDex.Lib.Messaging.Contacts;
using Zaltenor.MailDex.Lib.PST.Messaging;
using Attachment = Zaltenor.MailDex.Lib.Messaging.Attachment;
using Message = Zaltenor.MailDex.Lib.Messaging.Message;
using Recipient = Zaltenor.MailDex.Lib.Messaging.Recipient;
using RecipientType = Zaltenor.MailDex.Lib.Messaging.RecipientType;
using Task = Zaltenor.MailDex.Lib.Messaging.Tasks.Task;

namespace Zaltenor.MailDex.Lib.Readers
{
    public static class ReaderFactory
    {
        /// <summary>
        /// The reader for the file's extension.
        /// </summary>
        /// <exception cref="NotSupportedException">PST, OST, OLM and any other format.</exception>
        public static MailReader GetReader(string path)
        {
            string ext = Path.GetExtension(path).ToLowerInvariant();
            switch (ext)
            {
                case ".eml":
                case ".mht":
                case ".mhtml":
                    return new MimeFileReader(path);
                case ".mbox":
                case ".mbo":
                    return new MboxReader(path);
                case ".msg":
                    return new MsgFileReader(path);
                default:
                    throw new NotSupportedException("The MailDex stand-in does not read " + ext + " files: " + path);
            }
        }
    }

    public abstract class MailReader : IDisposable
    {
        public abstract Message ReadMessage(string entryId);

        internal abstract List<Message> ReadMessages();

        public virtual void Dispose()
        {
        }

        /// <summary>
        /// A MIME message as a Message. Its delivery time is the date of its newest Received
        /// header, the one on top.
        /// </summary>
        internal static Message FromMime(MimeMessage mime, string entryId)
        {
            MailboxAddress from = mime.From.Mailboxes.FirstOrDefault();
            string received = mime.Headers[HeaderId.Received];
            var message = new Message
            {
                Mime = mime,
                EntryID = entryId,
                Subject = mime.Subject,
                SubmittedTime = mime.Headers.Contains(HeaderId.Date) ? mime.Date.UtcDateTime : DateTime.MinValue,
                DeliveryTime = received != null && DateUtils.TryParse(received.Substring(received.LastIndexOf(';') + 1), out DateTimeOffset date)
                    ? date.UtcDateTime : DateTime.MinValue,
                FromName = from?.Name,
                FromSMTPAddress = from?.Address,
                FromEmailAddress = from?.Address,
                FromEmailAddressType = "SMTP",
                // mbox keeps the read flag in a Status header: "RO" is read and old.
                Read = (mime.Headers["Status"] ?? string.Empty).Contains("R"),
                TransportMessageHeaders = string.Concat(mime.Headers.Select(h => h + Environment.NewLine))
            };
            AddMailboxes(message, mime.To, RecipientType.TO);
            AddMailboxes(message, mime.Cc, RecipientType.CC);
            AddMailboxes(message, mime.Bcc, RecipientType.BCC);
            using (var measure = new MeasuringStream())
            {
                mime.WriteTo(measure);
                message.Size = measure.Length;
            }

            try
            {
                message.Body = mime.TextBody;
                message.HTMLBody = mime.HtmlBody;
                message.RtfBody = mime.BodyParts.OfType<TextPart>().FirstOrDefault(p => p.IsRichText && !p.IsAttachment)?.Text;
            }
            catch (Exception)
            {
                message.HasErrors = true;
            }

            // Every part but the bodies: an attached message, a file, or an inline part of the body.
            foreach (MimeEntity entity in mime.BodyParts.Where(p => p.IsAttachment || !(p is TextPart)))
            {
                var content = new MemoryStream();
                var part = entity as MimePart;
                if (part != null)
                    part.Content.DecodeTo(content);
                else
                    ((MessagePart)entity).Message.WriteTo(content);
                string name = part?.FileName ?? entity.ContentDisposition?.FileName;
                message.Attachments.Add(new Attachment
                {
                    DisplayName = name,
                    AttachLongFilename = name,
                    ContentID = entity.ContentId,
                    AttachMethod = part == null ? AttachMethod.EmbeddedMessage : entity.IsAttachment ? AttachMethod.ByValue : AttachMethod.Inline,
                    Content = content.ToArray()
                });
            }
            return message;
        }

        private static void AddMailboxes(Message message, InternetAddressList list, RecipientType type)
        {
            foreach (MailboxAddress mailbox in list.Mailboxes)
                message.Recipients.Add(new Recipient
                {
                    DisplayName = string.IsNullOrEmpty(mailbox.Name) ? mailbox.Address : mailbox.Name,
                    AddressType = "SMTP",
                    EmailAddress = mailbox.Address,
                    SmtpAddress = mailbox.Address,
                    RecipientType = type
                });
        }
    }

    /// <summary>
    /// An EML, MHT or MHTML file: one message, so the entry id is "" and is ignored.
    /// </summary>
    internal class MimeFileReader : MailReader
    {
        private readonly string _path;

        public MimeFileReader(string path)
        {
            _path = path;
        }

        public override Message ReadMessage(string entryId)
        {
            return FromMime(MimeMessage.Load(_path), string.Empty);
        }

        internal override List<Message> ReadMessages()
        {
            return new List<Message> { ReadMessage(string.Empty) };
        }
    }

    /// <summary>
    /// An MBOX mailbox. A message's entry id is the offset of its "From " line in the file.
    /// </summary>
    internal class MboxReader : MailReader
    {
        private readonly FileStream _stream;

        public MboxReader(string path)
        {
            _stream = File.OpenRead(path);
        }

        public override Message ReadMessage(string entryId)
        {
            _stream.Position = long.Parse(entryId);
            return FromMime(new MimeParser(_stream, MimeFormat.Mbox).ParseMessage(), entryId);
        }

        internal override List<Message> ReadMessages()
        {
            _stream.Position = 0;
            var parser = new MimeParser(_stream, MimeFormat.Mbox);
            var messages = new List<Message>();
            while (!parser.IsEndOfStream)
            {
                MimeMessage mime = parser.ParseMessage();
                messages.Add(FromMime(mime, parser.MboxMarkerOffset.ToString()));
            }
            return messages;
        }

        public override void Dispose()
        {
            _stream.Dispose();
        }
    }

    /// <summary>
    /// An Outlook MSG item: a note, appointment, task or contact. One message, so the entry id is
    /// "" and is ignored.
    /// </summary>
    internal class MsgFileReader : MailReader
    {
        private readonly string _path;

        public MsgFileReader(string path)
        {
            _path = path;
        }

        internal override List<Message> ReadMessages()
        {
            return new List<Message> { ReadMessage(string.Empty) };
        }

        public override Message ReadMessage(string entryId)
        {
            using (var msg = new Storage.Message(_path, FileAccess.Read))
            {
                var message = new Message
                {
                    EntryID = string.Empty,
                    Subject = msg.Subject,
                    MessageClass = msg.GetMapiProperty("001A") as string ?? "IPM.Note",
                    SubmittedTime = msg.SentOn?.UtcDateTime ?? DateTime.MinValue,
                    DeliveryTime = msg.ReceivedOn?.UtcDateTime ?? DateTime.MinValue,
                    FromName = msg.Sender?.DisplayName,
                    FromSMTPAddress = msg.Sender?.Email,
                    FromEmailAddress = msg.Sender?.Email,
                    FromEmailAddressType = "SMTP",
                    Read = ((msg.GetMapiProperty("0E07") as int? ?? 0) & 1) == 1,
                    TransportMessageHeaders = msg.TransportMessageHeaders,
                    Size = msg.Size ?? new FileInfo(_path).Length
                };
                foreach (Storage.Recipient recipient in msg.Recipients)
                    message.Recipients.Add(new Recipient
                    {
                        DisplayName = recipient.DisplayName,
                        AddressType = recipient.AddressType ?? "SMTP",
                        EmailAddress = recipient.Email,
                        SmtpAddress = recipient.Email,
                        RecipientType = recipient.Type == MsgReader.Outlook.RecipientType.Cc ? RecipientType.CC
                            : recipient.Type == MsgReader.Outlook.RecipientType.Bcc ? RecipientType.BCC : RecipientType.TO
                    });

                try
                {
                    message.Body = msg.BodyText;
                    message.HTMLBody = msg.BodyHtml;
                    message.RtfBody = msg.BodyRtf;
                }
                catch (Exception)
                {
                    message.HasErrors = true;
                }

                foreach (object item in msg.Attachments)
                {
                    var attachment = item as Storage.Attachment;
                    var embedded = item as Storage.Message;
                    var content = new MemoryStream();
                    if (attachment != null)
                        content.Write(attachment.Data, 0, attachment.Data.Length);
                    else
                        embedded.Save(content);
                    string name = attachment != null ? attachment.FileName : embedded.FileName;
                    message.Attachments.Add(new Attachment
                    {
                        DisplayName = name,
                        AttachLongFilename = name,
                        ContentID = attachment?.ContentId,
                        AttachMethod = attachment == null ? AttachMethod.EmbeddedMessage
                            : attachment.OleAttachment ? AttachMethod.OLE
                            : attachment.IsInline ? AttachMethod.Inline : AttachMethod.ByValue,
                        Content = content.ToArray()
                    });
                }

                ReadItem(msg, message);
                return message;
            }
        }

        /// <summary>
        /// The fields of an appointment, task or contact. Named properties are read by the ids
        /// MsgReader maps them to; one it does not map reads as not set.
        /// </summary>
        private static void ReadItem(Storage.Message msg, Message message)
        {
            string[] categories = msg.Categories?.ToArray();
            if (msg.Appointment != null)
            {
                Storage.Appointment appointment = msg.Appointment;
                message.Appointment = new Appointment
                {
                    Sender = msg.Sender?.DisplayName,
                    From = msg.SenderRepresenting?.DisplayName ?? msg.Sender?.DisplayName,
                    Location = appointment.Location,
                    StartDate = Local(appointment.Start),
                    EndDate = Local(appointment.End),
                    // The times above are given in the local zone.
                    TimeZoneDescription = TimeZoneInfo.Local.StandardName,
                    AllDayEvent = appointment.GetMapiProperty("8215") as bool? ?? false,
                    ReminderSet = appointment.GetMapiProperty("8503") as bool? ?? false,
                    ReminderTime = Local(appointment.GetMapiProperty("8502") as DateTime?),
                    NameKeywords = categories,
                    Recurring = appointment.RecurrenceType != AppointmentRecurrenceType.None,
                    RecurrencePattern = appointment.RecurrencePattern,
                    RecurrencePatternString = appointment.RecurrenceTypeText
                };
            }
            else if (msg.Task != null)
            {
                Storage.Task task = msg.Task;
                message.Task = new Task
                {
                    StartDate = Local(task.StartDate),
                    DueDate = Local(task.DueDate),
                    ReminderSet = msg.GetMapiProperty("8503") as bool? ?? false,
                    ReminderTime = Local(msg.GetMapiProperty("8502") as DateTime?),
                    Status = task.Status?.ToString(),
                    Priority = msg.GetMapiProperty("0026") as int? ?? 0,
                    Keywords = categories,
                    PercentComplete = task.PercentageComplete ?? 0,
                    Importance = msg.Importance?.ToString(),
                    Complete = task.Complete ?? false,
                    FRecurring = msg.GetMapiProperty("8126") as bool? ?? false
                };
            }
            else if (msg.Contact != null)
            {
                Storage.Contact contact = msg.Contact;
                message.Contact = new Contact
                {
                    ReminderSet = msg.GetMapiProperty("8503") as bool? ?? false,
                    ReminderTime = Local(msg.GetMapiProperty("8502") as DateTime?),
                    Title = msg.GetMapiProperty("3A17") as string,
                    CompanyName = contact.Company,
                    Email1Address = contact.Email1EmailAddress,
                    BusinessTelephoneNumber = contact.BusinessTelephoneNumber,
                    Business2TelephoneNumber = contact.BusinessTelephoneNumber2,
                    BusinessFaxNumber = contact.BusinessFaxNumber,
                    MobileTelephoneNumber = contact.CellularTelephoneNumber,
                    HomeTelephoneNumber = contact.HomeTelephoneNumber,
                    Home2TelephoneNumber = contact.HomeTelephoneNumber2,
                    OtherTelephoneNumber = contact.OtherTelephoneNumber,
                    InstantMessagingAddress = contact.InstantMessagingAddress,
                    WorkAddress = contact.WorkAddress,
                    HomeAddress = contact.HomeAddress,
                    OtherAddress = contact.OtherAddress,
                    BirthdayLocal = Local(contact.Birthday)
                };
            }
        }

        private static DateTime Local(DateTimeOffset? time)
        {
            return time?.LocalDateTime ?? DateTime.MinValue;
        }

        private static DateTime Local(DateTime? time)
        {
            return time?.ToLocalTime() ?? DateTime.MinValue;
        }
    }
}
