/*
 * Supplies the test messages: the sample EML shipped under data/, plus RTF, mbox, MSG note,
 * appointment, task and contact files. The static field initializers write these into one
 * temporary folder before the class is first used. Make joins a name to Folder, runs the writer
 * and returns the path. Because C# runs static initializers in text order, Folder must be declared
 * above every field built with Make. Headers and Item read a file back through
 * MailManagerReplacementHelper.CollectHeaders, the route callers use, and Item wraps the first
 * header found.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using MimeKit;
using MsgKit;
using MsgKit.Enums;
using Xunit;
using Zaltenor.MV.Mail;

// MailManagerReplacementHelper lets one collection run at a time, and the controls share the
// localizer's static captions: the tests run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Zaltenor.Mail.Tests
{
    /// <summary>
    /// The mail files the tests read: the sample EML of data/, and the others, made once here with
    /// MimeKit and MsgKit.
    /// </summary>
    internal static class MailFiles
    {
        /// <summary>
        /// The tests render and compare every date with this format, so expected strings such as
        /// the received time match exactly.
        /// </summary>
        public const string DateFormat = "yyyy-MM-dd HH:mm";

        /// <summary>
        /// Must stay above the fields built with Make, because they read it during static
        /// initialization.
        /// </summary>
        public static readonly string Folder = NewFolder();

        /// <summary>HTML body with a cid image (chart.png) and a file attachment (notes.txt).</summary>
        public static readonly string Sample = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "sample.eml");

        /// <summary>
        /// An RTF body with a font table, a bold run and two \par-ended paragraphs; MailItemTests
        /// expects its plain text to come out as two lines.
        /// </summary>
        public static readonly string Rtf = Make("rtf.eml", path =>
        {
            MimeMessage mime = Mime("RTF subject");
            mime.Body = new TextPart("rtf") { Text = @"{\rtf1\ansi{\fonttbl\f0 Arial;}\f0\pard Hello {\b RTF}\par Second line\par}" };
            mime.WriteTo(path);
        });

        /// <summary>Three messages; the first is read and has a Received header.</summary>
        public static readonly string Mbox = Make("box.mbox", path =>
        {
            using (FileStream stream = File.Create(path))
            {
                for (int i = 0; i < 3; i++)
                {
                    MimeMessage mime = Mime("Box message " + i);
                    mime.Body = new TextPart("plain") { Text = "Body " + i };
                    if (i == 0)
                    {
                        // Only the first message gets Status RO and a Received header. This lets
                        // the tests check a read message and a message with no delivery time.
                        mime.Headers.Add("Status", "RO");
                        mime.Headers.Add(HeaderId.Received, "from a by b; Wed, 04 Mar 2020 08:00:00 +0000");
                    }
                    // Each message is preceded by an mbox "From " separator line. A newline is
                    // written after it, so the next separator starts on a line of its own.
                    byte[] marker = Encoding.ASCII.GetBytes("From alice@example.com Tue Mar  3 10:15:00 2020\n");
                    stream.Write(marker, 0, marker.Length);
                    mime.WriteTo(FormatOptions.Default, stream);
                    stream.WriteByte((byte)'\n');
                }
            }
        });

        public static readonly string Note = Make("note.msg", path =>
        {
            using (var email = new Email(Sender(), "Note subject", false, false, false))
            {
                email.Recipients.AddTo("bob@example.com", "Bob Example", AddressType.Smtp, MapiObjectType.MAPI_MAILUSER, RecipientRowDisplayType.MessagingUser);
                email.BodyText = "Note body";
                email.BodyHtml = "<html><body><p>Note body</p></body></html>";
                // Both times are UTC; the received time is what the EML round trip in
                // MailItemTests expects back as the delivery time.
                email.SentOn = new DateTime(2021, 5, 6, 7, 8, 0, DateTimeKind.Utc);
                email.ReceivedOn = new DateTime(2021, 5, 6, 9, 10, 0, DateTimeKind.Utc);
                // A small ASCII attachment named plan.txt, whose name the EML round trip expects
                // to keep.
                email.Attachments.Add(new MemoryStream(Encoding.ASCII.GetBytes("plan")), "plan.txt", -1, false, null);
                email.Save(path);
            }
        });

        public static readonly string Appointment = Make("appointment.msg", path =>
        {
            using (var appointment = new MsgKit.Appointment(Sender(), "Appointment subject", false))
            {
                appointment.Location = "Room 12";
                // The location and all-day flag are what HtmlHeaderTests looks for in the
                // appointment header.
                appointment.AllDay = true;
                appointment.MeetingStart = new DateTime(2021, 6, 1, 9, 0, 0, DateTimeKind.Utc);
                appointment.MeetingEnd = new DateTime(2021, 6, 1, 10, 0, 0, DateTimeKind.Utc);
                appointment.BodyText = "Agenda";
                appointment.Save(path);
            }
        });

        public static readonly string Task = Make("task.msg", path =>
        {
            using (var task = new MsgKit.Task(Sender(), "Task subject", false))
            {
                task.StartDate = new DateTime(2021, 7, 1);
                task.DueDate = new DateTime(2021, 7, 9);
                // A fraction of 0.25, which the task header shows as "25 %".
                task.PercentageComplete = 0.25;
                task.Status = TaskStatus.InProgress;
                task.BodyText = "Steps";
                task.Save(path);
            }
        });

        public static readonly string Contact = Make("contact.msg", path =>
        {
            using (var contact = new MsgKit.Contact(Sender(), "Contact subject", false))
            {
                // The business telephone number is the value HtmlHeaderTests expects under the
                // work phone label.
                contact.Business = new ContactBusiness { TelephoneNumber = "555-0101", FaxNumber = "555-0102" };
                contact.Home = new ContactHome { TelephoneNumber = "555-0103", Address = "1 Home Road" };
                contact.Work = new ContactWork { Address = "2 Work Street" };
                contact.Other = new ContactOther();
                contact.Title = "Manager";
                contact.MobileTelephoneNumber = "555-0104";
                contact.Email1 = new Address("carl@example.com", "Carl", AddressType.Smtp);
                contact.InstantMessagingAddress = "im:carl";
                contact.Save(path);
            }
        });

        /// <summary>The headers of a file, collected the way a caller collects them.</summary>
        public static List<MailHeader> Headers(string path)
        {
            // CollectHeaders appends to the list it is given, and one path can give several
            // headers, as the mbox gives three.
            var headers = new List<MailHeader>();
            MailManagerReplacementHelper.CollectHeaders(new[] { path }, headers);
            return headers;
        }

        public static MessageMailItem Item(string path)
        {
            // Only the first header is used, so for the mbox this is message 0; other messages
            // need Headers(path)[i].
            return new MessageMailItem(Headers(path).First());
        }

        public static string NewFolder()
        {
            return Zaltenor.Toys.TempFolder.CreateFolder();
        }

        private static string Make(string name, Action<string> write)
        {
            // Folder is already set here because it is initialized first.
            string path = Path.Combine(Folder, name);
            write(path);
            return path;
        }

        internal static MimeMessage Mime(string subject)
        {
            // The fixed date, sender and recipient keep headers comparable across tests; callers
            // set the body themselves.
            var mime = new MimeMessage { Subject = subject, Date = new DateTimeOffset(2020, 3, 3, 10, 15, 0, TimeSpan.Zero) };
            mime.From.Add(new MailboxAddress("Alice Example", "alice@example.com"));
            mime.To.Add(new MailboxAddress("Bob Example", "bob@example.com"));
            return mime;
        }

        private static Sender Sender()
        {
            return new Sender("alice@example.com", "Alice Example");
        }
    }
}
