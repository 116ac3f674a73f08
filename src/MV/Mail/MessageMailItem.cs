using System;
using System.Collections.Generic;
using System.Text;
using Zaltenor.Mail;
using System.IO;
using Zaltenor.MailDex.Lib.Messaging;
using MimeKit;
using log4net;
using System.Web;
using Attachment=Zaltenor.MailDex.Lib.Messaging.Attachment;
using MimeKit.Utils;
using Zaltenor.MailDex.Lib.PST.LTP.Structs;
using Zaltenor.MailDex.Lib.PST.Messaging;
using System.Linq;
using Zaltenor.MailDex.Lib.Util;


namespace Zaltenor.MV.Mail
{
    /// <summary>
    /// Exposes one stored Message as an IMailItem. The message is read from its source on first use
    /// and then kept.
    /// </summary>
    public class MessageMailItem: IMailItem
    {

        #region ctors
        /// <summary>
        /// When the header's Tag is not a Message, _msg stays null and Msg reads the message by
        /// SourcePath and EntryId on first access.
        /// </summary>
        public MessageMailItem(MailHeader header)
        {
            _header = header;
            _msg = header.Tag as Message;
            
        }
        
        /// <summary>
        /// The header is built from the file extension, so filePath must end in a MailFileFormat
        /// name, or Wrap throws.
        /// </summary>
        public MessageMailItem(Message msg, string filePath)
        {
            _header = MessageToMailHeader.Wrap(msg, filePath);
            _msg = msg;
        }

        #endregion

        #region fields

        private MailHeader _header;
		Zaltenor.MailDex.Lib.Messaging.Message _msg;

		private string _bodyAsPlainText;

		#endregion

        public static ILog Log4 = LogManager.GetLogger(typeof(MessageMailItem));

        #region props

        public Zaltenor.MailDex.Lib.Messaging.Message Msg
        {
            get
            {
                // The object cast forces a reference test, so no == overload on Message is
                // involved.
                if ((object)_msg == null)
                {
                    // do not need to acquire reader since it is already availble and stored in header tag, 
                    // so here we get only cached object! i.e. no acquire reader here!!!
                    _msg = MailReaderManager.Instance.ReadMessage(_header.SourcePath, _header.EntryId);
                }
                return _msg;
            }
        }

        public int AttachmentCount
        {
			get
			{
				if (Msg.Attachments != null)
					return Msg.Attachments.Count;
				else
					return 0;
			}


            // Assigned values are ignored; the count always comes from the message.
            set
            { 
            }

        }

        public string Body
        {
            get
            {
				// An unspecified format returns HTMLBody, while a known HTML format returns
				// HTMLBodyDocument.
				if (Msg.BodyFormat == MailDex.Lib.PST.Messaging.BodyFormat.Text)
					return Msg.Body;
				else if (Msg.BodyFormat == MailDex.Lib.PST.Messaging.BodyFormat.HTML)
					return Msg.HTMLBodyDocument;
				else if (Msg.BodyFormat == MailDex.Lib.PST.Messaging.BodyFormat.RTF)
					return Msg.RtfBody;
				else
					return Msg.HTMLBody;
            }
        }

		public string BodyAsPlainText
		{
			get
			{
				// Converted once per instance and cached, because HTML and RTF conversion are
				// costly.
				if (_bodyAsPlainText == null)
				{
					_bodyAsPlainText = MessageBodyToPlainText(Msg);
				}
				return _bodyAsPlainText;
			}
		}

		static private string MessageBodyToPlainText(Zaltenor.MailDex.Lib.Messaging.Message msg)
		{
			// HTML wins when the format is HTML, or unspecified with a non-empty HTML document.
			// Otherwise RTF is used, and otherwise the plain body, or an empty string when that is
			// null.
			if (msg.BodyFormat == BodyFormat.HTML	|| 
				(msg.BodyFormat == BodyFormat.Unspecified && !string.IsNullOrEmpty(msg.HTMLBodyDocument)))
			{
				Zaltenor.Mail.Classes.HtmlToTxtConverter conv = new Zaltenor.Mail.Classes.HtmlToTxtConverter();
				return conv.Convert(msg.HTMLBodyDocument);
			}
			else if (msg.BodyFormat == BodyFormat.RTF)
			{
				return MarkupConverter.RTFToTextConverter.Convert( msg.RtfBody );
			}

			return (msg.Body != null) ? msg.Body : String.Empty;
		}

        public BodyType BodyType
        {
            get
            {
				// Unspecified maps to HTML, the same as in Body.
				if (Msg.BodyFormat == MailDex.Lib.PST.Messaging.BodyFormat.Text)
					return BodyType.Text;
				else if (Msg.BodyFormat == MailDex.Lib.PST.Messaging.BodyFormat.HTML)
					return BodyType.HTML;
				else if (Msg.BodyFormat == MailDex.Lib.PST.Messaging.BodyFormat.RTF)
					return BodyType.RTF;
				else
					return BodyType.HTML;
            }
        }
        
        public MailHeader Header
        {
            get
            {
                // Filling Tag goes through Msg, so reading the header can load the message.
                if (_header.Tag == null)
                    _header.Tag = Msg;
                
                return _header;
            }
            set
            {
                _header = value;
            }
        }

        public object ItemObject
        {
            get
            {
                throw new NotSupportedException();
            }
        }

        public MailProperty[] Properties
        {
            get
            {
				// Returns null rather than an empty array when there are no top-level properties,
				// even if recipients or attachments exist.
				if (Msg.Properties == null || Msg.Properties.Count <= 0)
					return null;

				List<MailProperty> ret = new List<MailProperty>();
				foreach (PropertyID propId in Msg.Properties.Keys)
				{
					object val = Msg.Properties[propId];
					// Plain properties with null values are skipped. Named properties below are
					// added whatever their value.
					if (val == null)
						continue;

					ret.Add(new MailProperty
					{
						MAPITag = (int)propId,
						ParentId = 0,
						Name = propId.ToString(),
						Id = (int)propId,
						Value = getValuesAsStr(val)
					});
				}

                if (Msg.NamedProperties != null)
                {
                    foreach (string name in Msg.NamedProperties.Keys)
                    {
                        System.Tuple<Zaltenor.MailDex.Lib.PST.LTP.Structs.PropertyID, object> propValue = Msg.NamedProperties[name];

						ret.Add(new MailProperty
						{
							MAPITag = (int)propValue.Item1,
							ParentId = 0,
							Name = name,
							Id = (int)propValue.Item1,
							Value = getValuesAsStr(propValue.Item2)
						});
                    }
                }

				// Each call numbers its children on from the rows an earlier call added with the same
				// tag, so entries from Recipients, BCC and CC get Ids of their own.
				if (Msg.Recipients != null)
					processChildProperties(Msg.Recipients, 0x0C000000, "Recipient", ref ret);
				if (Msg.BCC != null)
					processChildProperties(Msg.BCC, 0x0C000000, "Recipient", ref ret);
				if (Msg.CC != null)
					processChildProperties(Msg.CC, 0x0C000000, "Recipient", ref ret);
				
				if (Msg.Attachments != null)
					processChildProperties(Msg.Attachments, 0x37000000, "Attachment", ref ret);

				return ret.ToArray();
            }
        }
		
		/// <summary>
		/// For each child this adds a parent row with a null Value and Id mapiTag + index (counted on
		/// from the parent rows already in the list with that tag), then one
		/// row per non-null property whose ParentId points at that row. For example, the third
		/// attachment with properties gets Id 0x37000002.
		/// </summary>
		private void processChildProperties(IEnumerable<MessagingObject> childCollection, int mapiTag, string name,
			ref List<MailProperty> mailProperties)
		{
			if (childCollection == null)
				return;

			// The index goes on after the parent rows that an earlier call added with this tag.
			int counter = mailProperties.Count(p => p.ParentId == 0 && p.MAPITag == mapiTag && p.Name == name);
			foreach(MessagingObject child in childCollection)
			{
				// Children without properties are skipped before counter++, so they use no index.
				if (child.Properties == null)
					continue;

				mailProperties.Add(new MailProperty
				{
					MAPITag = mapiTag,
					ParentId = 0,
					Name = name,
					Id = mapiTag + counter,
					Value = null
				});

				foreach (PropertyID attachPropId in child.Properties.Keys)
				{
					object val = child.Properties[attachPropId];
					if (val == null)
						continue;
					mailProperties.Add(new MailProperty
					{
						MAPITag = (int)attachPropId,
						ParentId = mapiTag + counter,
						Name = attachPropId.ToString(),
						Id = (int)attachPropId,
						Value = getValuesAsStr(val)
					});
				}

				counter++;
			}
		}
		
		/// <summary>
		/// DateTime arrays are joined with ", ". Byte arrays become upper-case hex without dashes,
		/// so { 0x0A, 0xFF } gives "0AFF".
		/// </summary>
		private string getValuesAsStr(object value)
		{
			if (value == null)
				return null;

			if(value != null && value is DateTime[])
			{
				return String.Join(", ", (DateTime[])value);
			}
			else if (value.GetType() == typeof(Byte[]))
			{
				var byteArray = value as Byte[];
				return BitConverter.ToString(byteArray).Replace("-", string.Empty);
			}
			else
				return value.ToString();

        }

        public string TransportHeader
        {
            get
            {
                return this.Msg.TransportMessageHeaders;
            }
        }

        public bool IsUnread
        {
            get
            {
                return !Msg.Read;
            }
        }
        #endregion

        #region public methods

        /// <summary>
        /// Shallow copy: the clone shares the header and message objects with this item.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }

        public void CopyTo(string path)
        {
            // When the extensions match after lower-casing, the whole source file is copied and an
            // existing destination is overwritten.
            string srcExt = Path.GetExtension(_header.SourcePath).ToLower().Trim();
            string dstExt = Path.GetExtension(path).ToLower().Trim();

            // if our source and destination mailFIle types are the same, then we can just copy
            // out the old file
            if (srcExt == dstExt)
			{
                File.Copy(_header.SourcePath, path, true);
			}
			else
			{
                // else we have to do the full seraliazation to the new mail file type
				if(this._msg != null)
				    MailReaderManager.Instance.SaveMessage(_header.SourcePath, _msg, path);
				else
					MailReaderManager.Instance.SaveMessage(_header.SourcePath, this.Header.EntryId, path);
			}
                    
        }

        public void CopyTo(System.IO.Stream outStream, string destExtentsion)
        {
            // destExtentsion is compared as given with the lower-cased source extension, including
            // the dot, so callers must pass a form like ".eml".
            string srcExt = Path.GetExtension(_header.SourcePath).ToLower().Trim();

            // if our source and destination mailFIle types are the same, then we can just copy
            // out the old file
            if (srcExt == destExtentsion)
            {
                FileInfo fi = new FileInfo(_header.SourcePath);
                using (FileStream inFile = fi.OpenRead())
                {
                    inFile.CopyTo(outStream);
                }
            }
            else
            {
                // else we have to do the full seraliazation to the new mail file type
                if (_msg != null)
                    MailReaderManager.Instance.SaveMessage(_header.SourcePath, _msg, outStream);
                else
                    MailReaderManager.Instance.SaveMessage(_header.SourcePath, this.Header.EntryId, outStream);
            }

        }

        public void Dispose()
        {
        }

        public void ExportBodyHTML(string path)
        {
            // A null body is written as an empty document after HTML formatting.
            string body = this.Body;
            if (body == null)
                body = String.Empty;

			body = Zaltenor.Mail.HTMLHelper.GetBodyFormattedHTML(this, body, path, null);

			StreamWriter sw;
			using (FileStream fs = File.Create(path))
            {
				sw = new StreamWriter(fs);
				sw.Write(body);
				sw.Flush();
				sw.Close();
            }
        }
        
        public string GetAttachmentCID(int index)
        {
            // The index is not range-checked; the Attachments list must exist and hold it.
            return (Msg.Attachments[index].ContentID);
        }

        public string GetAttachmentFileName(int index)
        {
            return (Msg.Attachments[index].SafeAttachmentFileName);
        }

        public string GetAttachmentName(int index)
        {
            string dn = Msg.Attachments[index].DisplayName;
            return (dn != null) ? dn : String.Empty;
        }

        public AttachmentType GetAttachmentType(int index)
        {
            // Every attach method other than ByValue, EmbeddedMessage and OLE is reported as
            // Embedded.
            if (Msg.Attachments[index].AttachMethod == MailDex.Lib.PST.Messaging.AttachMethod.ByValue)
                return AttachmentType.Data;
            else if (Msg.Attachments[index].AttachMethod == MailDex.Lib.PST.Messaging.AttachMethod.EmbeddedMessage)
                return AttachmentType.Message;
            else if (Msg.Attachments[index].AttachMethod == MailDex.Lib.PST.Messaging.AttachMethod.OLE)
				return AttachmentType.OLE;
			else
                return AttachmentType.Embedded;
        }

        public string GetFileName()
        {
            return _header.Filename;
        }

        
        public void Save(string path)
        {
            CopyTo(path);
        }

        public void Save(System.IO.Stream stream, string destExtentsion)
        {
            CopyTo(stream, destExtentsion);
        }

        public bool SaveAskIfExists(string path)
        {
			throw new NotSupportedException();
        }

        public void SaveAttachment(int index, string path)
        {
            using (FileStream fs = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.None))
                MailReaderManager.Instance.WriteAttachment(_header.SourcePath, Msg.Attachments[index], fs);
        }

        public bool SaveAttachmentAskIfExists(int index, string path)
        {
			throw new NotSupportedException();
        }

        public void SaveBody(string path)
        {
            // An HTML body is exported with its images; an RTF or plain text body is written as is.
            if (this.BodyType == Zaltenor.Mail.BodyType.HTML)
                ExportBodyHTML(path);
			else
			    saveBody(path, this.Body);
        }

		private void saveBody(string path, string body)
		{
			FileStream fs;
			using (fs = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.None))
			{
				StreamWriter sw = new StreamWriter(fs);
				sw.Write(body);
				sw.Flush();
				sw.Close();
			}
		}

        public bool SaveBodyAskIfExists(string path)
        {
			throw new NotSupportedException();
        }

        public void SaveToEML(string path)
        {
			// we can getaway with just copying native .EML MBOX or MHT sources
			if (_header.SourceFormat == MailFileFormat.MBOX ||
				_header.SourceFormat == MailFileFormat.MHT ||
				_header.SourceFormat == MailFileFormat.EML)
				this.CopyTo(path);
			else
			{
				// else we need to synthesize the MIME message before writing it to file
				MimeMessage mimeMsg = ToMimeMessage();
				mimeMsg.WriteTo(path);
			}
        }

		/// <summary>
		/// Builds a MIME message from the stored fields. Only Msg.Recipients is read; each entry's
		/// RecipientType decides To, Cc or Bcc.
		/// </summary>
		private MimeMessage ToMimeMessage()
		{
			MimeMessage targetMsg = new MimeMessage();

			targetMsg.Subject = Msg.Subject != null ? Msg.Subject : String.Empty;
			targetMsg.Date = Msg.SubmittedTime;
			// The delivery time goes in as the date of a Received header (RFC 5322); DateTime.MinValue
			// marks a missing delivery time and adds no header.
			if (Msg.DeliveryTime != DateTime.MinValue)
				targetMsg.Headers.Add(HeaderId.Received, "; " + DateUtils.FormatDate(Msg.DeliveryTime));

			string address = (Msg.FromEmailAddressType == "SMTP") ? Msg.FromEmailAddress : Msg.FromSMTPAddress;
			if (address == null) address = String.Empty;
			// Spaces in the sender address are replaced with underscores before MimeKit sees it.
			targetMsg.From.Add(new MailboxAddress(Msg.FromName, address.Replace(' ', '_')));


			// iterate thru the recipients, and add them to the MimieMessage
				if (Msg.Recipients != null && Msg.Recipients.Count > 0)
					addRecipientsToMIMEMsg(targetMsg, Msg.Recipients);


			var builder = new BodyBuilder();
			builder.TextBody = Msg.Body;
			builder.HtmlBody = Msg.HTMLBody;

			// gather the attachments and drop them in
			if (Msg.HasAttachments)
			{
				// If every attachment is skipped, the multipart holds only the body.
				var multipart = new Multipart("mixed");
				// The body goes first, so readers show it as the message and the files after it.
				multipart.Add(builder.ToMessageBody());
				foreach (Attachment attach in Msg.Attachments)
				{
					try
					{
						// skip over embedded objects (images and attachedments we don't know how
						// to save them
						if (attach.AttachMethod != MailDex.Lib.PST.Messaging.AttachMethod.EmbeddedMessage &&
							attach.AttachMethod != MailDex.Lib.PST.Messaging.AttachMethod.OLE)
						{
							// Each attachment is fully buffered in memory before it is added.
							MemoryStream ms = new MemoryStream();
							MailReaderManager.Instance.WriteAttachment(_header.SourcePath, attach, ms);

							ms.Flush();
							// Rewind so MimeContent reads the attachment from its start.
							ms.Position = 0;
							// The content type is taken from the file name's extension.
							MimeKit.MimePart mp = new MimeKit.MimePart(MimeMapping.GetMimeMapping(attach.SafeAttachmentFileName));
							mp.Content = new MimeContent(ms, ContentEncoding.Default);
							mp.ContentDisposition = new ContentDisposition("attachment");
							mp.ContentTransferEncoding = ContentEncoding.Base64;
							mp.FileName = Path.GetFileName(attach.AttachLongFilename);
							multipart.Add(mp);
						}
					}
					catch (Exception e)
					{
						Log4.Error("Unable to process attachment.", e);
						// Any attachment failure is logged and rethrown, so the whole conversion
						// fails.
						throw; 
					}

				} // end foreach attach
				targetMsg.Body = multipart;
			} 


			else // no attachments
				targetMsg.Body = builder.ToMessageBody();

			return targetMsg;
		}

		void addRecipientsToMIMEMsg(MimeMessage target, List<MailDex.Lib.Messaging.Recipient> rcpts)
		{
			foreach (Recipient rcpt in rcpts)
			{
				// in MSG format it means SMTP, and in EML format it is generally "" (I think),
				string emailAddr = (rcpt.AddressType == "SMTP") ? rcpt.EmailAddress :
															      rcpt.SmtpAddress ?? rcpt.EmailAddress;
				
				if (emailAddr == null) emailAddr = String.Empty;

				// it has worked in the past but this version of the MailkIt lib seems to give exceptions on some domains
				// so we'll be more parinoid about this, yay.
				MailboxAddress mbAddr = null;
				try
				{
					mbAddr = new MailboxAddress(rcpt.DisplayName, emailAddr);
				}
				catch
				{
					// When the address is rejected, the recipient is kept by display name only, or
					// dropped if it has none.
					if (String.IsNullOrEmpty(rcpt.DisplayName))
						continue;
					mbAddr = new MailboxAddress(rcpt.DisplayName, String.Empty);
				}
				
				// Recipients of any other type are dropped.
				if (rcpt.RecipientType == RecipientType.TO) // mapi TO
					target.To.Add(mbAddr);
				else if (rcpt.RecipientType == RecipientType.CC) // mapi CC
					target.Cc.Add(mbAddr);
				else if (rcpt.RecipientType == RecipientType.BCC) // mapi BCC
					target.Bcc.Add(mbAddr);
			}
		}

        #endregion

        #region overides
        #region eq
        public override bool Equals(object obj)
        {
            MessageMailItem itm = obj as MessageMailItem;

            if (itm == null)
                return false;

            if ((object)this == (object)itm)
                return true;

            // Items are equal when the hash of ToString matches: packed header, body and
            // attachment count. Distinct items with the same text, or a hash collision, compare
            // equal, and the check loads the message.
            return itm.GetHashCode() == this.GetHashCode();
        }

        public static bool operator ==
            (MessageMailItem item1, MessageMailItem item2)
        {
            if ((object)item1 == (object)item2)
                return true;

            if ((object)item1 == null)
                return false;

            if ((object)item2 == null)
                return false;

            // Null handling is done above; the rest is delegated to Equals.
            return item2.Equals(item1);
        }

        public static bool operator !=
            (MessageMailItem item1, MessageMailItem item2)
        {
            return !(item2 == item1);
        }

        #endregion


        public override string ToString()
        {
            return this.Header.PackHeaderToString() + 
                this.Body +
                this.AttachmentCount;
        }

        public override int GetHashCode()
        {
            // Builds the full string, including the body, on every call.
            return ToString().GetHashCode();
        }

        #endregion


    }
}
