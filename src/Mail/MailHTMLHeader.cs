/*
 * Renders the header block shown above a mail as HTML. Generate first collects named values into a
 * NameValueCollection: colours and line style from a MailHTMLConfiguration, rows for subject,
 * sender, times and recipients, extra rows for appointments, tasks and contacts, and an optional
 * attachments row. It then picks a screen or print template by message class and fills it through
 * FieldReplacer. Plain values are escaped by EscapeString, while values already built as HTML go
 * to _GenerateRow with escaping off. The Save overloads write the result as UTF-8, and an optional
 * deadline turns slow attachment processing into a TimeoutException.
 */
#region Using directives

using System;
using System.Collections.Specialized;
using System.IO;
using System.Text;

using Zaltenor.MV.Mail;
using Zaltenor.Toys;
using Zaltenor.MailDex.Lib.Messaging.Calendar;
using Zaltenor.MailDex.Lib.Messaging.Contacts;
using Zaltenor.MailDex.Lib.Messaging.Tasks;

#endregion

namespace Zaltenor.Mail
{
    /// <summary>
    /// These strings are compared with == (ordinal, case-sensitive) against
    /// MailHeader.MessageClass. Any other class, including null, gets the general template and no
    /// extra fields.
    /// </summary>
    public static class MessageClass

    {
        public static readonly string IPMNote = "IPM.Note";
        public static readonly string IPMContact = "IPM.Contact";
        public static readonly string IPMTask = "IPM.Task";
        public static readonly string IPMAppointment = "IPM.Appointment";
    }

    /// <summary>
    /// Contains common procedures and variables for standard HTML header
    /// of any common mail message.
    /// </summary>
    public static class MailHTMLHeader
    {
        /// <summary>
        /// File name used by the first Save overload inside a fresh temp folder; it is static and
        /// writable, so changing it affects every later call.
        /// </summary>
        public static string DefaultHtmlFileName = "HtmlHeader.html";
        /// <summary>
        /// Makes instance of new mail HTML header
        /// </summary>
        /// <param name="item">Mail to create file from</param>
        /// <param name="config">Mail HTML configuration</param>			
        /// <returns>Path to the HTML header</returns>
        public static string Save(IMailItem item, MailHTMLConfiguration config, string dateFormat, bool showLocalTime)
        {
            // Each call creates a new temporary folder. The path written and returned is the one
            // Folders.GetUniquePathWithIndex gives back.
            string path = Path.Combine(TempFolder.CreateFolder(), DefaultHtmlFileName);
            path = Folders.GetUniquePathWithIndex(path);
            Save(item, config, path, dateFormat, showLocalTime);
            return path;
        } // function Save


        /// <summary>
        /// Makes mail HTML header to a file
        /// </summary>
        /// <param name="item">Mail item</param>
        /// <param name="config">HTML configuration</param>
        /// <param name="path">To save to</param>
        public static void Save(IMailItem item, MailHTMLConfiguration config, string path, string dateFormat, bool showLocalTime)
        {
            try
            {
                // The HTML is generated before File.Create, so a failure or timeout in Generate
                // leaves any existing file at path untouched.
                string content = Generate(item, config, dateFormat, showLocalTime);
                using (FileStream f = File.Create(path))
                {
                    // Encoding.UTF8 makes the writer emit a byte-order mark before the content.
                    using (StreamWriter w = new StreamWriter(f, Encoding.UTF8))
                    {
                        w.Write(content);
                        w.Flush();
                    }
                }
            }
            catch (IOException e)
            {
                // Only IOException is wrapped, with the path in the message. Other exceptions,
                // such as the TimeoutException from Generate, reach the caller unchanged.
                throw new ErrorException("Unable to save file " + path, e);
            }
        }


        /// <summary>
        /// Fills a template with named values in a fixed order: style values, then header fields,
        /// then the optional attachments row. Without a deadline the limit is DateTime.MaxValue, so
        /// the timeout check never fires.
        /// </summary>
        public static string Generate(IMailItem item, MailHTMLConfiguration config, string dateFormat, bool showLocalTime = true,
            DateTime? maxExportTimeOptional = null)
        {
            DateTime maxExportTime = maxExportTimeOptional.HasValue ? maxExportTimeOptional.Value : DateTime.MaxValue;

            // StringBuilder to construct the header from
            StringBuilder sb = new StringBuilder();

            // the config is ok, let's make the values' mapping
            NameValueCollection values = new NameValueCollection();
            PrepareValuesForElements(config, values);
            PrepareValuesForHeader(item, config, values, dateFormat, showLocalTime);
            // add optional attachments row now - it may require some time to process
            if (config.IncludeAttachments)
                values.Add("att", _GenerateAttachments(item, config, maxExportTime));

            // When the deadline passes during _GenerateAttachments, that method returns an empty
            // string, and this check then throws instead of returning a header. It also throws
            // when IncludeAttachments is off but the earlier steps ran past the deadline.
            if (DateTime.Now > maxExportTime)
            {
                throw new TimeoutException("Generate mail header timeout");
            }


            // get template corresponding to config
            string template = null;

            // Appointment, task and contact classes each have a screen and a print template, and
            // PrintableConf selects the print one. Every other class uses the general header
            // template.
            if (item.Header.MessageClass == MessageClass.IPMAppointment)
            {
                template = config.PrintableConf ?
                    Properties.Resources.AppointmentHeaderTemplatePrint : Properties.Resources.AppointmentHeaderTemplate;
            }
            else if (item.Header.MessageClass == MessageClass.IPMTask)
            {
                template = config.PrintableConf ?
                    Properties.Resources.TaskHeaderTemplatePrint : Properties.Resources.TaskHeaderTemplate;
            }
            else if (item.Header.MessageClass == MessageClass.IPMContact)
            {
                template = config.PrintableConf ?
                    Properties.Resources.ContactHeaderTemplatePrint : Properties.Resources.ContactHeaderTemplate;
            }
            else
            {
                template = config.PrintableConf ?
                    Properties.Resources.HeaderTemplatePrint : Properties.Resources.HeaderTemplate;
            }

            // FieldReplacer.Process receives the template and the collected values, keyed by names
            // such as bg_color, subject, from, to and att.
            return FieldReplacer.Process(template, values);
        } // function Generate


        /// <summary>
        /// Copies the configuration's colours, line colour, line style and link colour into the
        /// values. BottomLine becomes line_width 1px, otherwise 0px, so line_width always has a
        /// value.
        /// </summary>
        public static void PrepareValuesForElements(MailHTMLConfiguration config, NameValueCollection target)
        {
            target.Add("bg_color", config.BackgroundColor);
            target.Add("field_name_color", config.FieldNameColor);
            target.Add("field_value_color", config.FieldValueColor);
            target.Add("body_color", config.BodyColor);
            target.Add("line_color", config.LineColor);
            target.Add("line_style", config.LineStyle);
            target.Add("link_color", config.LinkColor);
            if (config.BottomLine)
                target.Add("line_width", "1px");
            else
                target.Add("line_width", "0px");
        }


        /// <summary>
        /// Adds the subject, from, time and address values and, for appointments, tasks and
        /// contacts, their extra fields, each under its own key.
        /// </summary>
        public static void PrepareValuesForHeader(IMailItem item, MailHTMLConfiguration config, NameValueCollection target, string dateFormat, bool showLocalTime)
        {
            // get our header
            MailHeader header = item.Header;

            // Print and screen templates take subject and from differently. The print form gets
            // whole label rows and drops an empty subject; the screen form gets bare escaped
            // values and shows the localized empty-subject text instead.
            if (config.PrintableConf)
            {
                if (!string.IsNullOrEmpty(header.Subject))
                {
                    target.Add("subject", _GenerateRow(Localizer.MailHeader_Subject, header.Subject));
                }
                // A null From makes _GenerateAddress return null, which appends nothing when
                // unescaped, so the row shows the label with an empty value.
                target.Add("from", _GenerateRow(Localizer.MailHeader_From, _GenerateAddress(header.From, config), false));
            }
            else
            {
                target.Add("subject", string.IsNullOrEmpty(header.Subject) ?
                    EscapeString(Localizer.MailHeader_EmptySubject) : EscapeString(header.Subject));
                target.Add("from", (header.From == null) ? string.Empty : _GenerateAddress(header.From, config));
            }

            // set these things apart
            if (header.HasSubmitTime)
            {
                // Each optional field follows one pattern: a value gives a full row; a missing one
                // gives a row with an empty value only when IncludeEmptyFields is set, and
                // otherwise an empty string so the key still exists. showLocalTime selects the
                // local or UTC property, and both come from the same stored UTC time.
                DateTime time = showLocalTime ? header.SubmitTime : header.SubmitTimeUTC;
                target.Add("sent_time", _GenerateRow(Localizer.MailHeader_SentTime, _GenerateTime(time, dateFormat)));
            }
            else if (config.IncludeEmptyFields)
                target.Add("sent_time", _GenerateRow(Localizer.MailHeader_SentTime, string.Empty));
            else
                target.Add("sent_time", string.Empty);

            // similarly with Delivery time
            if (header.HasDeliveryTime)
            {
                DateTime time = showLocalTime ? header.DeliveryTime : header.DeliveryTimeUTC;
                target.Add("delivery_time", _GenerateRow(Localizer.MailHeader_DeliveryTime, _GenerateTime(time, dateFormat)));
            }
            else if (config.IncludeEmptyFields)
                target.Add("delivery_time", _GenerateRow(Localizer.MailHeader_DeliveryTime, string.Empty));
            else
                target.Add("delivery_time", string.Empty);

            // To addresses
            if (header.To != null && !string.IsNullOrEmpty(header.To.ToString()))
            {
                // To, CC and BCC count as present only when the collection is non-null and its
                // ToString is non-empty. The address list is already HTML, so the row is built
                // with escaping off.
                target.Add("to", _GenerateRow(Localizer.MailHeader_To, _GenerateAddresses(header.To, config), false));
            }
            else if (config.IncludeEmptyFields)
                target.Add("to", _GenerateRow(Localizer.MailHeader_To, string.Empty));
            else
                target.Add("to", string.Empty);

            // CC addresses
            if (header.CC != null && !string.IsNullOrEmpty(header.CC.ToString()))
            {
                target.Add("cc", _GenerateRow(Localizer.MailHeader_Cc, _GenerateAddresses(header.CC, config), false));
            }
            else if (config.IncludeEmptyFields)
                target.Add("cc", _GenerateRow(Localizer.MailHeader_Cc, string.Empty));
            else
                target.Add("cc", string.Empty);

            // BCC addresses
            if (header.BCC != null && !string.IsNullOrEmpty(header.BCC.ToString()))
            {
                target.Add("bcc", _GenerateRow(Localizer.MailHeader_BCc, _GenerateAddresses(header.BCC, config), false));
            }
            else if (config.IncludeEmptyFields)
                target.Add("bcc", _GenerateRow(Localizer.MailHeader_BCc, string.Empty));
            else
                target.Add("bcc", string.Empty);

            // The appointment, task and contact branches need item to be a MessageMailItem; for
            // any other type the as-cast yields null and the Msg access throws.
            if (header.MessageClass == MessageClass.IPMAppointment)
            {
                var _appointment = (item as MessageMailItem).Msg.AsAppointment();
                // The organizer text joins Sender and From with the fixed English phrase "on
                // behalf of", whatever the localizer language.
                target.Add("organizer", _GenerateRow(Localizer.MailHeader_Organizer, _appointment.Sender + " on behalf of " + _appointment.From));
                target.Add("location", _GenerateRow(Localizer.MailHeader_Location, _appointment.Location));
                target.Add("start_time", _GenerateRow(Localizer.MailHeader_Start_Time, string.Format("{0} ({1})", _appointment.StartDate, _appointment.TimeZoneDescription)));
                target.Add("end_time", _GenerateRow(Localizer.MailHeader_End_Time, string.Format("{0} ({1})", _appointment.EndDate, _appointment.TimeZoneDescription)));
                target.Add("all_day_event", _GenerateRow(Localizer.MailHeader_All_Day_Event, _appointment.AllDayEvent.ToString()));
                target.Add("reminder", _GenerateRow(Localizer.MailHeader_Reminder, (_appointment.ReminderSet ? _appointment.ReminderTime.ToString() : "Not set")));
                target.Add("category", _GenerateRow(Localizer.MailHeader_Category, (_appointment.NameKeywords == null ? "Not set" : string.Join(", ", _appointment.NameKeywords))));
                // Recurrence uses RecurrencePatternString and falls back to RecurrencePattern when
                // it is null. A non-recurring item shows "Not set", as do an unset reminder and
                // null keywords.
                target.Add("recurrence", _GenerateRow(Localizer.MailHeader_Recurrence, (_appointment.Recurring ? string.Format("Occurs {0}", (_appointment.RecurrencePatternString == null ? _appointment.RecurrencePattern : _appointment.RecurrencePatternString)) : "Not set")));
            }
            else if (header.MessageClass == MessageClass.IPMTask)
            {
                var _task = (item as MessageMailItem).Msg.AsTask();
                target.Add("start_date", _GenerateRow(Localizer.MailHeader_Start_Date, _task.StartDate.ToString()));
                target.Add("due_date", _GenerateRow(Localizer.MailHeader_Due_Date, _task.DueDate.ToString()));
                target.Add("reminder", _GenerateRow(Localizer.MailHeader_Reminder, (_task.ReminderSet ? _task.ReminderTime.ToString() : "Not set")));
                target.Add("status", _GenerateRow(Localizer.MailHeader_Status, _task.Status.ToString()));
                target.Add("priority", _GenerateRow(Localizer.MailHeader_Priority, _task.Priority.ToString()));
                target.Add("category", _GenerateRow(Localizer.MailHeader_Category, (_task.Keywords == null ? "Not set" : string.Join(", ", _task.Keywords))));
                // PercentComplete is multiplied by 100, so a stored 0.25 shows as "25 %".
                target.Add("percent_complete", _GenerateRow(Localizer.MailHeader_Percent_Complete, string.Format("{0} %", _task.PercentComplete * 100)));
                target.Add("importance", _GenerateRow(Localizer.MailHeader_Importance, _task.Importance.ToString()));
                target.Add("complete", _GenerateRow(Localizer.MailHeader_Complete, _task.Complete.ToString()));
                target.Add("recurrence", _GenerateRow(Localizer.MailHeader_Recurrence, (_task.FRecurring ? string.Format("{0}", _task.RecurrencePattern) : "Not set")));
            }
            else if (item.Header.MessageClass == MessageClass.IPMContact)
            {
                var _contact = (item as MessageMailItem).Msg.AsContact();
                target.Add("reminder", _GenerateRow(Localizer.MailHeader_Reminder, (_contact.ReminderSet ? _contact.ReminderTime.ToString() : "Not set")));
                // Title and CompanyName are joined with ", " even when one is empty, so a contact
                // with no title but company X shows ", X".
                target.Add("title_location", _GenerateRow(Localizer.MailHeader_Title_Location, (_contact.Title + ", " + _contact.CompanyName)));
                target.Add("email_address", _GenerateRow(Localizer.MailHeader_Email_Address, _contact.Email1Address));
                target.Add("work_phone", _GenerateRow(Localizer.MailHeader_Work_Phone, _contact.BusinessTelephoneNumber));
                target.Add("work_phone2", _GenerateRow(Localizer.MailHeader_Work_Phone2, _contact.Business2TelephoneNumber));
                target.Add("work_fax", _GenerateRow(Localizer.MailHeader_Work_Fax, _contact.BusinessFaxNumber));
                target.Add("mobile", _GenerateRow(Localizer.MailHeader_Mobile, _contact.MobileTelephoneNumber));
                target.Add("home_phone", _GenerateRow(Localizer.MailHeader_Home_Phone, _contact.HomeTelephoneNumber));
                target.Add("home_phone2", _GenerateRow(Localizer.MailHeader_Home_Phone2, _contact.Home2TelephoneNumber));
                target.Add("other_phone", _GenerateRow(Localizer.MailHeader_Other_Phone, _contact.OtherTelephoneNumber));
                target.Add("im", _GenerateRow(Localizer.MailHeader_Im, _contact.InstantMessagingAddress));
                target.Add("company", _GenerateRow(Localizer.MailHeader_Company, _contact.CompanyName));
                target.Add("work_address", _GenerateRow(Localizer.MailHeader_Work_Address, _contact.WorkAddress));
                target.Add("home_address", _GenerateRow(Localizer.MailHeader_Home_Address, _contact.HomeAddress));
                target.Add("other_address", _GenerateRow(Localizer.MailHeader_Other_Address, _contact.OtherAddress));
                target.Add("birthday", _GenerateRow(Localizer.MailHeader_Birthday, _contact.BirthdayLocal.ToString()));
            }
        }

        public static void PrepareAttachmentRow(IMailItem item, MailHTMLConfiguration config, NameValueCollection target)
        {
        }

        /// <summary>
        /// Replaces &amp; first so that the &amp;lt; and &amp;gt; produced next are not escaped
        /// again: a&lt;b &amp; c becomes a&amp;lt;b &amp;amp; c. Null stays null.
        /// </summary>
        public static string EscapeString(string src)
        {
            if (src == null)
                return null;

            // escape ampersands
            src = src.Replace("&", "&amp;");

            // escape brackets
            src = src.Replace("<", "&lt;");
            src = src.Replace(">", "&gt;");
            return src;
        }


        #region Private Fields

        /// <summary>
        /// Shared icon folder, created by TempFolder.CreateFolder on the first read of _IconFolder
        /// and then reused for the life of the process, so later calls find an extension's icon
        /// already present.
        /// </summary>
        internal static string _iconfolder = null;
        internal static string _IconFolder
        {
            get
            {
                if (_iconfolder == null)
                {
                    _iconfolder = TempFolder.CreateFolder();
                }

                return _iconfolder;
            }
        }
        #endregion


        #region Private Methods

        /// <summary>
        /// Public entry to _GenerateAttachments with the same arguments.
        /// </summary>
        public static string GenerateAttachments(IMailItem mail, MailHTMLConfiguration config,
            DateTime? maxExportTimeOptional = null)
        {
            return _GenerateAttachments(mail, config, maxExportTimeOptional);
        }

        /// <summary>
        /// Concatenates the entries of the attachments in index order, each followed by the
        /// &amp;nbsp; spacing, and wraps them in one unescaped Attachments row. If there are no
        /// entries, it returns an empty string.
        /// </summary>
        internal static string _GenerateAttachments(IMailItem mail, MailHTMLConfiguration config,
            DateTime? maxExportTimeOptional = null)
        {
            DateTime maxExportTime = maxExportTimeOptional.HasValue ? maxExportTimeOptional.Value : DateTime.MaxValue;
            string result = string.Empty;
            StringBuilder resultBuilder = new StringBuilder();
            for (int i = 0, attCount = mail.AttachmentCount; i < attCount; ++i)
            {
                // The deadline is checked before each attachment. Once it has passed, everything
                // built so far is dropped and an empty string is returned, which Generate then
                // turns into a TimeoutException.
                if (DateTime.Now > maxExportTime)
                {
                    return string.Empty;
                }

                result = _GenerateAttachment(mail, i, config);
                if (!string.IsNullOrEmpty(result))
                {
                    resultBuilder.Append(result);
                    resultBuilder.Append(" &nbsp;&nbsp;&nbsp; ");
                }
            }

            result = resultBuilder.ToString();
            if (String.IsNullOrEmpty(result))
            {
                result = String.Empty;
            }
            else
            {
                result = _GenerateRow(Localizer.MailHeader_Attachments, result, false);
            }

            return result;
        } // function _GenerateAttachments



        /// <summary>
        /// Builds the HTML for one attachment, or an empty string when the attachment is OLE or is
        /// not to be listed.
        /// </summary>
        internal static string _GenerateAttachment(IMailItem mail, int attindex, MailHTMLConfiguration config)
        {
            StringBuilder result = new StringBuilder();

            // get these
            string name = mail.GetAttachmentName(attindex);
            string filename = mail.GetAttachmentFileName(attindex);
            string icon = null;

            // if not OLE
            AttachmentType type = mail.GetAttachmentType(attindex);
            if (type != AttachmentType.OLE)
            {
                // so we want to show the attachment?
                bool show = true;

                // if type is embedded
                // and the sub-format is MHT or MHTML
                //  and body type is HTML,
                // try to check whether the attachment isn't in the HTML body
                // as embedded, inline picture
                try
                {
                    // An MHT or MHTML source hides every non-OLE attachment, whatever its type.
                    // Any exception while checking is swallowed and leaves show true, so the
                    // attachment is listed.
                    if (mail.Header.SourceSubFormat == MailFileFormat.MHT ||
                         mail.Header.SourceSubFormat == MailFileFormat.MHTML)
                        show = false;
                    else if (type == AttachmentType.Embedded)
                    {
                        if (mail.BodyType == BodyType.HTML && !string.IsNullOrEmpty(mail.Body))
                        {
                            // get content ID ("cid:" link)
                            string cid = mail.GetAttachmentCID(attindex);
                            if (!string.IsNullOrEmpty(cid))
                                if (mail.Body.Contains(cid))
                                    show = false;
                        }
                    }
                    else
                        Console.WriteLine("Not mht, no body.");
                }
                catch
                {
                }

                if (show)
                {
                    // if we are to make it a link, write start of the attribute
                    if (config.AttachmentLinks)
                        result.Append("<a href=\"attachment://" + attindex + "\">");

                    // watchout for nulls
                    if (filename == null)
                        filename = string.Empty;

                    // write icon
                    if (config.AttachmentIcons)
                    {
                        // The icon appears only when _GetAssocIconFile returns a path; a null
                        // result drops both the image and its spacing.
                        if ((icon = _GetAssocIconFile(filename)) != null)
                        {
                            result.Append(
                                "<img align=\"middle\" src=\"file://" + icon + "\" border=\"0\">");
                            result.Append("&nbsp;");
                        }
                    } // if (config.AttachmentIcons)

                    // write the text
                    if (!string.IsNullOrEmpty(name))
                        result.Append(EscapeString(name));
                    else
                        result.Append(EscapeString(filename));

                    // flush
                    if (config.AttachmentLinks)
                        result.Append("</a>");
                } // if (show)
            }


            // return
            return result.ToString();
        } // function _GenerateAttachment


        /// <summary>
        /// Generates time string
        /// </summary>
        /// <param name="time">DateTime</param>
        /// <returns>Time string</returns>
        internal static string _GenerateTime(DateTime time, string dateFormat)
        {
            // dateFormat goes straight to DateTime.ToString, so a null or empty format gives the
            // general G form of the current culture.
            return time.ToString(dateFormat);
        }


        /// <summary>
        /// Joins the rendered addresses with "; ", inserted before every address but the first; an
        /// empty collection gives an empty string.
        /// </summary>
        internal static string _GenerateAddresses(MailAddresses addrs, MailHTMLConfiguration config)
        {
            // StringBuilder to construct the string of addresses in
            StringBuilder sb = new StringBuilder();
            foreach (MailAddress addr in addrs)
            {
                if (sb.Length != 0)
                    sb.Append("; ");
                sb.Append(_GenerateAddress(addr, config));
            }

            // return generated string
            return sb.ToString();
        } // function _GenerateAddresses



        /// <summary>
        /// Returns plain escaped text when links are off or the address part is empty, and a mailto
        /// anchor otherwise. The href uses WebUtility.HtmlEncode, which also encodes quotes, while
        /// the visible text uses EscapeString.
        /// </summary>
        internal static string _GenerateAddress(MailAddress addr, MailHTMLConfiguration config)
        {
            if (addr == null)
                return null;

            // what way to generate address string?
            if (!config.AddressesLinks || string.IsNullOrEmpty(addr.Address))
            {
                return (EscapeString(addr.ToString()));
            }
            else
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("<a href=\"mailto:");
                sb.Append(System.Net.WebUtility.HtmlEncode(addr.Address));
                sb.Append("\">");
                sb.Append(EscapeString(addr.ToString()));
                sb.Append("</a>");
                return (sb.ToString());
            }
        }


        /// <summary>
        /// Generate row for HTML header.
        /// </summary>
        /// <param name="left">Generates unescaped row with a given attribute.</param>
        /// <param name="right">The row data</param>
        /// <returns></returns>
        internal static string _GenerateRow(string left, string right)
        {
            // The two-argument form always escapes the value, for plain text. Callers pass false
            // to the three-argument form when the value is already HTML, such as address links or
            // the attachment list.
            return _GenerateRow(left, right, true);
        }


        /// <summary>
        /// Generate row for HTML header.
        /// </summary>
        /// <param name="left">Generates unescaped row with a given attribute.</param>
        /// <param name="right">The row data</param>
        /// <returns></returns>
        internal static string _GenerateRow(string left, string right, bool escape_value)
        {
            // Yields one two-cell table row, label then value. For example, label To and value a&b
            // give <tr><td><span ...>To:&nbsp;&nbsp;</span></td><td><span
            // ...>a&amp;b</span></td></tr>. The label is always escaped and must not be null,
            // because Replace runs on EscapeString's result.
            StringBuilder sb = new StringBuilder();
            if (!string.IsNullOrEmpty(Localizer.IE_Additional_Style_Entries))
            {
                // A non-empty Localizer.IE_Additional_Style_Entries is set as an inline style on
                // the label cell only.
                sb.Append("<tr><td style=\"" + Localizer.IE_Additional_Style_Entries + "\">");
            }
            else
            {
                sb.Append("<tr><td>");
            }

            // append start of the first <span> tag
            sb.Append("<span class=");
            // Each label span and each value span gets its own fixed class name, identical in
            // every row.
            sb.Append("\"MailHeader3_A8686091-E2FB-4979-AFEF-71C8ABDE77FB\"");
            sb.Append(">");

            // append escaped text from the left
            sb.Append(EscapeString(left).Replace(" ", "&nbsp;"));
            // Spaces in the label become &nbsp; so it does not wrap: "Sent time" turns into
            // "Sent&nbsp;time:&nbsp;&nbsp;".
            sb.Append(":&nbsp;&nbsp;");

            // append end of the first <span> tag
            sb.Append("</span></td>");

            // append start of the second <span> tag
            sb.Append("<td><span class=");
            sb.Append("\"MailHeader4_98F329BE-E7D1-46AE-A08C-B8679E86ECF9\"");
            sb.Append(">");

            // append data from the right
            sb.Append(escape_value ? EscapeString(right) : right);

            // append end of the second <span> tag
            sb.Append("</span></td></tr>");

            // return
            return sb.ToString();
        } // function _GenerateRow


        /// <summary>
        /// Maps a file name to a PNG named after its extension, without the dot, in the shared icon
        /// folder; report.PDF maps to PDF.png, and a name without an extension gives just .png. The
        /// icon is extracted only when that file does not exist yet, and any exception yields null,
        /// so the caller omits the image.
        /// </summary>
        internal static string _GetAssocIconFile(string filename)
        {
            string outputname = null;

            try
            {
                string ext = Path.GetExtension(filename);
                outputname = Path.Combine(_IconFolder, ext.TrimStart(new char[] { '.' }) + ".png");

                if (!File.Exists(outputname))
                    ExtractIcons.Save(ext, outputname, Properties.Resources.DefaultAttachmentIcon);
            }
            catch
            {
                outputname = null;
            }

            // return
            return outputname;
        } // function _GetAssocIconFile

        #endregion



    } // class MailHTMLHeader
} // namespace Zaltenor.Mail
