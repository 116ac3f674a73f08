/*
 * Holds user-visible texts of the mail code as public static fields with English defaults, grouped
 * by where they appear: header labels, dialogs, table column captions, viewer labels, errors and
 * load progress. The fields are not readonly, so a translation is applied by assigning new values.
 * Readers such as the overwrite prompt in AbstractMailItem and MailTable's column captions take
 * whatever value is current at the moment they read it.
 */
namespace Zaltenor.Mail {
	public static class Localizer {
		// headers
		static public string MailHeader_Subject = "Subject";
		static public string MailHeader_From = "From";
		static public string MailHeader_To = "To";
		static public string MailHeader_Cc = "Cc";
		static public string MailHeader_BCc = "BCc";
		static public string MailHeader_SentTime = "Sent time";
		/// <summary>
		/// Delivery time is worded for users as received time, the same wording
		/// MailTable_FieldDeliveryTime uses.
		/// </summary>
		static public string MailHeader_DeliveryTime = "Received time";
		static public string MailHeader_Attachments = "Attachments";
		/// <summary>
		/// Text shown in place of an empty subject.
		/// </summary>
		static public string MailHeader_EmptySubject = "<empty subject>";
		static public string MailHeader_Organizer = "Organizer";
		static public string MailHeader_Location = "Location";
		static public string MailHeader_Start_Time = "Start time";
		static public string MailHeader_End_Time = "End time";
		static public string MailHeader_All_Day_Event = "All day event";
		static public string MailHeader_Reminder = "Reminder";
		static public string MailHeader_Category = "Category";
		static public string MailHeader_Recurrence = "Recurrence";
		static public string MailHeader_Start_Date = "Start date";
		static public string MailHeader_Due_Date = "Due date";
		static public string MailHeader_Status = "Status";
		static public string MailHeader_Priority = "Priority";
		static public string MailHeader_Percent_Complete = "Percent Complete";
		static public string MailHeader_Importance = "Importance";
		static public string MailHeader_Complete = "Complete";
		static public string MailHeader_Title_Location = "Title, Location";
		static public string MailHeader_Email_Address = "Email address";
		static public string MailHeader_Work_Phone = "Work phone";
		static public string MailHeader_Work_Phone2 = "Work phone 2";
		static public string MailHeader_Work_Fax = "Work fax";
		static public string MailHeader_Mobile = "Mobile phone";
		static public string MailHeader_Home_Phone = "Home phone";
		static public string MailHeader_Home_Phone2 = "Home phone 2";
		static public string MailHeader_Other_Phone = "Other phone";
		static public string MailHeader_Im = "Instant messaging address";
		static public string MailHeader_Company = "Company";
		static public string MailHeader_Work_Address = "Work address";
		static public string MailHeader_Home_Address = "Home address";
		static public string MailHeader_Other_Address = "Other address";
		static public string MailHeader_Birthday = "Birthday";

		// dialog
		static public string Form_Question_FileOverwriteCaption = "Overwrite";
		/// <summary>
		/// Caption and text used together by all three AskIfExists helpers in AbstractMailItem. The
		/// question must stay answerable with Yes or No, since those are the only buttons the
		/// prompt offers.
		/// </summary>
		static public string Form_Question_FileOverwriteText = "File already exists in specified folder. Do you want to overwrite it?";
		static public string Error = "Error";
		static public string Ok = "OK";

		// table
		static public string MailTable_FieldSubject = "Subject";
		/// <summary>
		/// MailTable's _UpdateLocalization does not assign this caption; its SizeKB column takes
		/// MailTable_FieldSize_KB instead. MailTable copies these captions onto its columns when
		/// the table is built and again on each localizer update, so changing a field alone does
		/// not relabel an existing table until that update runs.
		/// </summary>
		static public string MailTable_FieldSize = "Size";
		static public string MailTable_FieldSize_KB = "Size KB";
		static public string MailTable_FieldFrom = "From";
		static public string MailTable_FieldTo = "To";
		static public string MailTable_FieldCC = "CC";
		static public string MailTable_FieldBCC = "BCC";
		static public string MailTable_FieldDeliveryTime = "Received time";
		static public string MailTable_FieldSubmitTime = "Submit time";
		static public string MailTable_FieldSourceFormat = "Source format";
		static public string MailTable_FieldSourcePath = "Source path";
		static public string MailTable_FieldInternalPath = "Internal path";
		static public string MailTable_FieldHasAttachments = "Has attachments";
		static public string MailTable_FieldFilename = "File";

		// control
		static public string Control_HeaderInfo_Subject = "Subject:";
		/// <summary>
		/// Unlike the header, table and reply captions, these viewer labels carry the trailing
		/// colon in the text itself.
		/// </summary>
		static public string Control_HeaderInfo_From = "From:";
		static public string Control_HeaderInfo_To = "To:";
		static public string Control_HeaderInfo_CC = "CC:";
		static public string Control_HeaderInfo_BCC = "BCC:";
		static public string Control_HeaderInfo_DeliveryTime = "Delivery time:";
		static public string Control_HeaderInfo_SubmitTime = "Submit time:";
		static public string Control_HeaderInfo_InternalPath = "Internal path:";
		static public string Control_LinkInfo_Path = "Path:";
		static public string Control_LinkInfo_EntryId = "Entry Id:";
		static public string Control_LinkInfo_Format = "Format:";
		static public string Control_LinkInfo_FileSize = "File size:";

		// specific
		static public string IE_Additional_Style_Entries = "";

        // errors
        static public string Error_CantSaveAttachment = "Unable to save attachment";
        static public string Error_CantSaveBody = "Unable to save mail body";
        static public string Error_CantSaveMail = "Unable to save message";
        static public string Error_CantSaveEMLMail = "Unable to save message to EML format";

        static public string MailReader_MailAccessViolation = "Unable to access the file. It may be locked by another application or corrupt.";

        // opening progress
        static public string MailManager_UnableToReadFile = "Unable to read file";
        /// <summary>
        /// Begins in lower case and ends with a full stop, so it reads correctly only after another
        /// text such as MailManager_UnableToReadFile. Translations should keep that shape.
        /// </summary>
        static public string MailManager_FileIsDamaged = "because the file is damaged.";
        /// <summary>
        /// Ends with a comma, so the sentence continues in a following text such as
        /// MailManager_ClickHere.
        /// </summary>
        static public string MailManager_RepairPST = "For information on repairing damaged PST or OST files with the Outlook ScanPst.exe utility and other software,";
        static public string MailManager_ClickHere = "click here";
        static public string MailManager_WarningBusy = "Mail load manager is busy, please try again later.";
        static public string MailManager_ProgressCaption = "Reading messages";

        static public string MailManager_PSTMayBeRepaired = "Pst and Ost files may be repaired with ScanPst.exe which is part of Microsoft Outlook.";

        // bar item
        static public string BarItemLoc_MailListSearchVisible_Desc = "Change visibility of mail list quick filter row.";

        // mail manager progress
        static public string MailManager_PrepareCaption = "Preparing to read messages";

        // reply header
        static public string Reply_Header_From = "From";
        /// <summary>
        /// Reply header labels carry no colon, unlike the Control_ labels above.
        /// </summary>
        static public string Reply_Header_To = "To";
        static public string Reply_Header_CC = "CC";
        static public string Reply_Header_BCC = "BCC";
        static public string Reply_Header_Sent = "Sent";
        static public string Reply_Header_Subject = "Subject";
    }
}
