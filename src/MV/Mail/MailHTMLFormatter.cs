/*
 * Renders a mail item as an HTML file and returns that file's path. For HTML bodies, the exported
 * body is read back, and the script, header template and a wrapping div are spliced into that
 * document. For other bodies, the page is assembled from embedded resource templates, with plain
 * text in a pre block or RTF converted through RtfPipe. Both paths fill the header placeholders
 * through replaceHeaderContent using values from MailHTMLHeader. Transport headers get a separate,
 * minimal page.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using Zaltenor.Mail;
using Zaltenor.Toys;
using System.Reflection;
using Zaltenor.MailDex.Lib.PST.Messaging;
using System.Collections.Specialized;
using Zaltenor.MailDex.Lib.Messaging;
using System.Web;
using RtfPipe;

namespace Zaltenor.MV.Mail
{
    public class MailHTMLFormatter
    {
        /// <summary>
        /// usePlainTextBody forces the text path even when the mail has an HTML or RTF body.
        /// </summary>
        public static string FormatMessage(IMailItem mail, bool usePlainTextBody, string dateFormat, string fontFamilyName, 
            bool showLocalTime = true)
        {
            string body = null;
            // The file name is always body.html; the folder comes from TempFolder.CreateFolder on
            // each call.
            var bodyFilePath = Path.Combine(TempFolder.CreateFolder(), "body.html");
            // if true, we want to show html.
            if (!usePlainTextBody && mail.BodyType == BodyType.HTML)
            {
                FormatHTMLEmail(mail, bodyFilePath, dateFormat, fontFamilyName, showLocalTime);
                return bodyFilePath;
            }
            
            // If we want text, or are unable to give back HTML
            if (usePlainTextBody || (mail.BodyType != BodyType.HTML && mail.BodyType != BodyType.RTF) )
            {
                //Format the plain text body.
                body = "<pre>" + HttpUtility.HtmlEncode(mail.BodyAsPlainText) + "</pre>";
            }
            else if (mail.BodyType == BodyType.RTF)
            {
                // An empty RTF body gives an empty HTML body instead of being passed to the
                // converter.
                body = string.IsNullOrEmpty(mail.Body) ? string.Empty : Rtf.ToHtml(mail.Body);
            }

            // When the message reports errors, the body built above is replaced by a fixed error
            // text.
            var msg = mail.Header.Tag as Message;
            if(msg.HasErrors)
            {
                body = "Error parsing message body.";
            }
                

            // Each Replace runs on the result of the one before it, so placeholders brought in by
            // a template part, such as {bodyContent} after {body} is filled, are replaced by later
            // calls.
            var strDoc = getTemplatePart("Zaltenor.Mail.Resources.HTMLTemplates.MailTemplate.html")
                .Replace("{mailScript}", getTemplatePart("Zaltenor.Mail.Resources.HTMLTemplates.MailScript.html"))
                    .Replace("{header}", getHeaderTemplate(mail.Header.MessageClass))
                    .Replace("{body}", getTemplatePart("Zaltenor.Mail.Resources.HTMLTemplates.MailBody.html")).Replace("{bodyContent}", body);
            strDoc = replaceHeaderContent(mail, strDoc, fontFamilyName, dateFormat, showLocalTime);

            // The subject is HTML-encoded before it becomes the page title.
            strDoc = strDoc.Replace("{title}", HttpUtility.HtmlEncode(mail.Header.Subject));

            // Write to file
            writeHTMLDocToFile(bodyFilePath, strDoc);
            return bodyFilePath;
        }

        public static string FormatTransportHeader(IMailItem mail)
        {
            // The pre block keeps the header's line breaks, and encoding stops header text from
            // being read as markup.
            var doc = "<html><body><pre>"+HttpUtility.HtmlEncode(mail.TransportHeader)+"</pre></body></html>";
            var bodyFilePath = Path.Combine(TempFolder.CreateFolder(), "body.html");
            // Write to file
            writeHTMLDocToFile(bodyFilePath, doc);
            return bodyFilePath;
        }

        /// <summary>
        /// The message class is matched by exact string equality; any other class gets the general
        /// mail header template.
        /// </summary>
        private static string getHeaderTemplate(string messageClass)
        {
            if (messageClass == MessageClass.IPMAppointment)
            {
                return getTemplatePart("Zaltenor.Mail.Resources.HTMLTemplates.AppointmentHeader.html");
            }
            else if (messageClass == MessageClass.IPMTask)
            {
                return getTemplatePart("Zaltenor.Mail.Resources.HTMLTemplates.TaskHeader.html");
            }
            else if (messageClass == MessageClass.IPMContact)
            {
                return getTemplatePart("Zaltenor.Mail.Resources.HTMLTemplates.ContactHeader.html");
            }
            else { return getTemplatePart("Zaltenor.Mail.Resources.HTMLTemplates.MailHeader.html"); }

        }

        private static void FormatHTMLEmail(IMailItem mail, string bodyFilePath, string dateFormat, string fontFamilyName,
            bool showLocalTime)
        {


            // The body is exported to the output path, read back, reworked, and then written over
            // the same file.
            mail.ExportBodyHTML(bodyFilePath);

            string resultDocument;
            using (var stream = new FileStream(bodyFilePath, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                var sr = new StreamReader(stream);
                resultDocument = sr.ReadToEnd();
                stream.Flush();
                sr.Close();
            }

            // An empty export is replaced by a minimal skeleton, so the head and body tags that
            // reformatHTMLDocument looks for exist.
            if (string.IsNullOrEmpty(resultDocument))
                resultDocument = "<html><head></head><body></body></html>";

            resultDocument = reformatHTMLDocument(resultDocument, mail.Header.MessageClass);
            resultDocument = replaceHeaderContent(mail, resultDocument, fontFamilyName, dateFormat, showLocalTime);

            // Write to file
            writeHTMLDocToFile(bodyFilePath, resultDocument);
        }

        /// <summary>
        /// FileMode.Create truncates an existing file, so the new document fully replaces earlier
        /// content.
        /// </summary>
        private static void writeHTMLDocToFile(string filePath, string document)
        {
            using (Stream stream = new FileStream(filePath, FileMode.Create, FileAccess.Write, FileShare.None))
            {
                var sw = new StreamWriter(stream);
                sw.Write(document);
                sw.Flush();
                sw.Close();
            }
        }

        private static string replaceHeaderContent(IMailItem mail, string document, string fontFamilyName, string dateFormat,
            bool showLocalTime)
        {
            var headerValues = new NameValueCollection();
            
            // Prepare header
            MailHTMLHeader.PrepareValuesForHeader(mail, MailHTMLConfiguration.Visible, headerValues, dateFormat, showLocalTime);
            MailHTMLHeader.PrepareValuesForElements(MailHTMLConfiguration.Visible, headerValues);
            if (MailHTMLConfiguration.Visible.IncludeAttachments)
                headerValues.Add("att", MailHTMLHeader.GenerateAttachments(mail, MailHTMLConfiguration.Visible));

            foreach (string headerKey in headerValues)
            {
                // Table row and cell tags are stripped from each value before insertion; a null
                // value gives a null new value, and string.Replace then removes the placeholder.
                document = document.Replace("{" + headerKey + "}", headerValues[headerKey]?.Replace("<tr>", "").Replace("</tr>", "").Replace("<td>", "").Replace("</td>", ""));
                document = document.Replace("@@@" + headerKey + "@@@", headerValues[headerKey]?.Replace("<tr>", "").Replace("</tr>", "").Replace("<td>", "").Replace("</td>", ""));
            }

            // Arial is used when no font family is given.
            document = document.Replace("@@@header_font_family@@@",
                    string.IsNullOrEmpty(fontFamilyName) ? "Arial" : fontFamilyName);

            return document;
        }

        private static string getTemplatePart(string resName)
        {
            string result = null;
            // The resource name must match the manifest name embedded in this assembly.
            using (var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resName))
            {
                using (var sr = new StreamReader(stream))
                {
                    result = sr.ReadToEnd();
                    stream.Flush();
                    sr.Close();
                }
            }

            return result;
        }

        /// <summary>
        /// Inserts the script just after the opening head tag, inserts the header template and an
        /// opening div with id body_e85qw just after the opening body tag, and inserts the closing
        /// div before the first closing body tag. Each insertion is skipped when its tag is not
        /// found.
        /// </summary>
        private static string reformatHTMLDocument(string htmlDocument, string messageClass)
        {
            var regBody = new Regex(@"\<body[^>]*>");
            var regHead = new Regex(@"\<head[^>]*>");
            var regBodyEnd = new Regex(@"\</body>");

            var script = getTemplatePart("Zaltenor.Mail.Resources.HTMLTemplates.MailScript.html");
            var header = getHeaderTemplate(messageClass);

            var matchHead = regHead.Match(htmlDocument);
            if (matchHead.Success)
            {
                var posHeadEnd = matchHead.Index + matchHead.Length;
                htmlDocument = htmlDocument.Insert(posHeadEnd, script);
            }

            // The match runs on the already modified document, so its index accounts for the
            // inserted script.
            var matchBody = regBody.Match(htmlDocument);
            if (matchBody.Success)
            {
                var posBodyEnd = matchBody.Index + matchBody.Length;
                htmlDocument = htmlDocument.Insert(posBodyEnd, header + "<div id='body_e85qw'>");
            }

            // Matched after the header insertion, so the closing div lands at the current position
            // of the closing body tag.
            var matchBodyEnd = regBodyEnd.Match(htmlDocument);
            if (matchBodyEnd.Success)
            {
                var posBodyStart = matchBodyEnd.Index;
                htmlDocument = htmlDocument.Insert(posBodyStart, "</div>");
            }

            return htmlDocument;
        }
    }
}
