/*
 * Turns a mail's HTML body into HTML that can be saved beside a document. HtmlAgilityPack parses
 * the body and FixMissingHead adds a head where one is needed. Each attachment that the body
 * references by content ID is then saved into a folder, and its reference is replaced with a link
 * to the saved file.
 */
#region Using directives

using System;
using System.IO;

using Zaltenor.MV.Mail;
using Zaltenor.Toys;
using Zaltenor.MailDex.Lib.Messaging.Calendar;
using Zaltenor.MailDex.Lib.Messaging.Contacts;
using Zaltenor.MailDex.Lib.Messaging.Tasks;
using System.Drawing.Imaging;
using System.Net.Mail;
using System.Text.RegularExpressions;

using HtmlAgilityPack;

#endregion


namespace Zaltenor.Mail
{
	public class HTMLHelper
	{ 
		/// <summary>
		/// Adds an empty head before the body only when no head exists and both an html element and
		/// a body are found; otherwise the document is left unchanged.
		/// </summary>
		public static void FixMissingHead(HtmlDocument doc)
		{ 
			HtmlNode head = doc.DocumentNode.SelectSingleNode("//head");
			if (head == null)
			{
				HtmlNode html = doc.DocumentNode.SelectSingleNode("//html");
				if (html != null)
				{
					HtmlNode body = html.SelectSingleNode("//body");
					if (body != null)
					{
						head = HtmlNode.CreateNode("<head></head>"); 
						html.InsertBefore(head, body);  
					}
				}
			}
		}

		public static string GetBodyFormattedHTML(IMailItem mailItem, string body, string documentPath, string attachmentsStorePath = null)
		{
			var doc = new HtmlDocument();

			if (!String.IsNullOrEmpty(body))
			{
				doc.LoadHtml(body);
				HTMLHelper.FixMissingHead(doc);
				body = doc.DocumentNode.OuterHtml;

				// Group 1 is the text to replace and group 2 the CID. For "cid:ID" these are
				// cid:ID and ID; for src="X" ng-cid="ID" they are X and ID.
				var patterns = new String[] { @"""(cid:([^""]+))""", @"src=""([^""]+)"" ng\-cid\=""([^""]+)""" };
				MatchCollection[] matchesList = new MatchCollection[] { Regex.Matches(body, patterns[0], RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.CultureInvariant),
				Regex.Matches(body, patterns[1], RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.CultureInvariant)};

				Zaltenor.Toys.Ref<Uri> documentBaseUri = new Zaltenor.Toys.Ref<Uri>();
				// The trailing backslash makes the Uri name a folder, so IsBaseOf and
				// MakeRelativeUri treat the document folder itself as the base.
				documentBaseUri.Value = new Uri(Path.GetDirectoryName(documentPath) + "\\");

				String relativeLink = null;
				// With no store path, files go to an atts subfolder and are linked as atts. The
				// document folder itself gives an empty prefix, a subfolder gives a relative one,
				// and any other place gives an absolute file URI.
				if (attachmentsStorePath == null)
				{
					relativeLink = "atts";
					attachmentsStorePath = Path.Combine(documentBaseUri.Value.LocalPath, relativeLink);
				}
				else
				{
					Uri attachmentsStorePathUri = new Uri(attachmentsStorePath);
					if (attachmentsStorePathUri == documentBaseUri.Value)
					{
						relativeLink = string.Empty;
					}
					else if (documentBaseUri.Value.IsBaseOf(attachmentsStorePathUri))
					{
						relativeLink = documentBaseUri.Value.MakeRelativeUri(attachmentsStorePathUri).ToString();
					}
					else
					{
						relativeLink = attachmentsStorePathUri.AbsoluteUri;
					}
				}

				foreach (MatchCollection matches in matchesList)
				{
					foreach (Match m in matches)
					{
						if (m.Success && m.Groups.Count > 2)
						{
							int attCount = mailItem.AttachmentCount;
							for (int i = 0; i < attCount; i++)
							{
								try
								{
									string partCID = mailItem.GetAttachmentCID(i);
									if (partCID != null && partCID.Equals(m.Groups[2].Value))
									{
										string filename = mailItem.GetAttachmentFileName(i);
										// A GUID suffix keeps names distinct: logo.png becomes
										// logo_ plus 32 hex digits plus .png, and is linked as
										// atts/logo_... once backslashes are turned into slashes.
										filename = Path.GetFileNameWithoutExtension(filename) + "_" + Guid.NewGuid().ToString("N") + Path.GetExtension(filename);
										string targetPath = Path.Combine(attachmentsStorePath, filename);
										DirectoryInfo targetFolder = new DirectoryInfo(attachmentsStorePath);

										if (!targetFolder.Exists)
										{
											targetFolder.Create();
										}

										mailItem.SaveAttachment(i, targetPath);

										string relativeFileLink = Path.Combine(relativeLink, filename);
										body = body.Replace(m.Groups[1].Value, relativeFileLink.Replace('\\', '/'));

									}
								}
								catch
								{
									throw;
								}
							}
						}
					}
				}
			} 
			else
			{
				body = "<html><head></head><body></body></html>";
			}

			return body;
		}
	}
}
