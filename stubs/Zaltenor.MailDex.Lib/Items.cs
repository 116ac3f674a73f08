// Stand-in for the maker's Zaltenor.MailDex.Lib: the fields of Outlook's appointments, tasks and
// contacts, filled from an MSG item by MsgFileReader. Times are local; a time the item does not
// give is DateTime.MinValue.

using System;

namespace Zaltenor.MailDex.Lib.Messaging.Calendar
{
    public class Appointment
    {
        public string Sender { get; internal set; }

        /// <summary>Whom the sender sent it for; the sender when nobody else.</summary>
        public string From { get; internal set; }

        public string Location { get; internal set; }
        public DateTime StartDate { get; internal set; }
        public DateTime EndDate { get; internal set; }
        public string TimeZoneDescription { get; internal set; }
        public bool AllDayEvent { get; internal set; }
        public bool ReminderSet { get; internal set; }
        public DateTime ReminderTime { get; internal set; }
        public string[] NameKeywords { get; internal set; }
        public bool Recurring { get; internal set; }
        public string RecurrencePattern { get; internal set; }
        public string RecurrencePatternString { get; internal set; }
    }
}

namespace Zaltenor.MailDex.Lib.Messaging.Tasks
{
    public class Task
    {
        public DateTime StartDate { get; internal set; }
        public DateTime DueDate { get; internal set; }
        public bool ReminderSet { get; internal set; }
        public DateTime ReminderTime { get; internal set; }
        public string Status { get; internal set; }
        public int Priority { get; internal set; }
        public string[] Keywords { get; internal set; }

        /// <summary>A fraction: 0.25 is a quarter done.</summary>
        public double PercentComplete { get; internal set; }

        public string Importance { get; internal set; }
        public bool Complete { get; internal set; }
        public bool FRecurring { get; internal set; }
        public string RecurrencePattern { get; internal set; }
    }
}

namespace Zaltenor.MailDex.Lib.Messaging.Contacts
{
    public class Contact
    {
        public bool ReminderSet { get; internal set; }
        public DateTime ReminderTime { get; internal set; }
        public string Title { get; internal set; }
        public string CompanyName { get; internal set; }
        public string Email1Address { get; internal set; }
        public string BusinessTelephoneNumber { get; internal set; }
        public string Business2TelephoneNumber { get; internal set; }
        public string BusinessFaxNumber { get; internal set; }
        public string MobileTelephoneNumber { get; internal set; }
        public string HomeTelephoneNumber { get; internal set; }
        public string Home2TelephoneNumber { get; internal set; }
        public string OtherTelephoneNumber { get; internal set; }
        public string InstantMessagingAddress { get; internal set; }
        public string WorkAddress { get; internal set; }
        public string HomeAddress { get; internal set; }
        public string OtherAddress { get; internal set; }
        public DateTime BirthdayLocal { get; internal set; }
    }
}
