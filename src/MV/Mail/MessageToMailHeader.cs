/*
 * Builds a MailHeader from a Message that has been read. It copies the id, subject, times, sizes,
 * folder path and message class, and turns the sender and each recipient list into MailAddress
 * entries. The source format comes from the file extension. The Message itself is kept in Tag so
 * later callers can reuse it without reading it again.
 */
using System;
using System.Collections.Generic;
using Zaltenor.Mail;
using Zaltenor.MailDex.Lib.Messaging;
using System.IO;

namespace Zaltenor.MV.Mail
{
    public static class MessageToMailHeader
    {
        public static MailHeader Wrap(Message msg, string filePath)
        {
            var mailHeader = new MailHeader();
            mailHeader.EntryId = msg.EntryID;
            mailHeader.Subject = msg.Subject;
            mailHeader.SubmitTime = msg.SubmittedTime;
            // HACK: we can't use MAPI specific property, not portable
            mailHeader.HasAttachments = msg.HasAttachments;
			// From is null only when both the name and the SMTP address are empty; otherwise it is
			// an SMTP-typed address, even if one of the two parts is empty.
			mailHeader.From = (string.IsNullOrEmpty(msg.FromName) && string.IsNullOrEmpty(msg.FromSMTPAddress)) ? 
				null : new MailAddress(msg.FromName, msg.FromSMTPAddress, MailAddressType.SMTP);

			mailHeader.To = GetMailAddressesFromFields(msg.To, msg.DisplayTo);
			mailHeader.CC = GetMailAddressesFromFields(msg.CC, msg.DisplayCc);
			mailHeader.BCC = GetMailAddressesFromFields(msg.BCC, msg.DisplayBcc);

            mailHeader.DeliveryTime = msg.DeliveryTime;
            // The extension without its dot, upper-cased, must name a MailFileFormat member, e.g.
            // "a.eml" gives "EML"; Enum.Parse throws for an unknown or missing extension.
            mailHeader.SourceFormat = (MailFileFormat)Enum.Parse(typeof(MailFileFormat),
                Path.GetExtension(filePath).Trim(new char[] { '.' }).ToUpper());

            mailHeader.SourcePath = filePath;
            mailHeader.Size = msg.Size;
            mailHeader.SizeKB = msg.SizeKB;
            mailHeader.Tag = msg; // we cache the most heavy read()

            // msg.Folder is dereferenced, so a message without a folder throws here.
            mailHeader.InternalPath = msg.Folder.Path;
            mailHeader.MessageClass = msg.MessageClass;

            return mailHeader;
        }

        private static MailAddresses GetMailAddressesFromFields(List<Recipient> recipients, 
			string displayAddress)
        {
			var addresses = new MailAddresses();
			
            if (recipients != null && recipients.Count > 0)
            {
                foreach (var recipient in recipients)
                {
                    // An "EX" recipient takes its SmtpAddress and is typed EX; any other address
                    // type keeps EmailAddress and is typed SMTP.
                    addresses.Add(new MailAddress(recipient.DisplayName, recipient.AddressType == "EX" ? recipient.SmtpAddress : recipient.EmailAddress,
						recipient.AddressType == "EX" ? MailAddressType.EX : MailAddressType.SMTP));
                       }
            }
			else if (!string.IsNullOrEmpty(displayAddress))
			{
				// some mail files may not actually contain data we need in the
				// 'recipient' field so we need to use the 'displayStr' return; an empty one adds none
				addresses.Add(new MailAddress
				{
					Name = displayAddress
				});
			}

			return addresses;
        }
    }
	
}
