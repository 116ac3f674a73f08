/*
 * Moves mail references through Windows Forms drag-and-drop data objects in three forms: packed
 * MailLink XML under LinkDropFormat, packed MailHeader XML under HeaderDropFormat, and a file drop
 * list of source paths. The Generate methods write these formats onto an IDataObject on the drag
 * side. The Parse methods read them back on the drop side, using MailLink and MailHeader to pack
 * and unpack the strings. File drops are filtered by Helper.IsMailFile using the extension alone.
 */
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Zaltenor.Mail;
using System.Xml;

namespace Zaltenor.Mail
{
    /// <summary>
    /// Вспомогательный класс.
    /// </summary>
    public static class DragAndDrop
    {
        /// <summary>
        /// Custom data format name under which GenerateHeaders and Generate place packed headers
        /// and from which ParseHeaders reads them, so both sides must use the same string.
        /// </summary>
        public static string HeaderDropFormat = "Zaltenor.Mail.Header";

        /// <summary>
        /// Format name for packed MailLink XML, written by GenerateLinks and Generate and checked
        /// first by ParseLinks.
        /// </summary>
        public static string LinkDropFormat = "Zaltenor.Mail.Link";

        public static MailLink[] ParseLinks(IDataObject data, string dateFormat)
        {
            return DragAndDrop.ParseLinks(data, true, dateFormat);
        }

        /// <summary>
        /// Prefers the link format. The header format is read only when no link data is present and
        /// try_get_headers is true, and the headers serve as links because MailHeader is a
        /// MailLink. Returns null when neither format is on the object.
        /// </summary>
        public static MailLink[] ParseLinks(IDataObject data, bool try_get_headers, string dateFormat)
        {
            MailLink[] links = null;
            if (data.GetDataPresent(DragAndDrop.LinkDropFormat))
            {
                string s = data.GetData(DragAndDrop.LinkDropFormat) as string;
                links = MailLink.UnpackLinksFromString(s);
            }
            else if (try_get_headers && data.GetDataPresent(DragAndDrop.HeaderDropFormat))
            {
                string s = data.GetData(DragAndDrop.HeaderDropFormat) as string;
                links = MailHeader.UnpackHeadersFromString(s, dateFormat);
            }

            return links;
        }

        /// <summary>
        /// Returns null when the header format is absent; link data alone is never turned into
        /// headers here.
        /// </summary>
        public static MailHeader[] ParseHeaders(IDataObject data, string dateFormat)
        {
            MailHeader[] headers = null;
            if (data.GetDataPresent(DragAndDrop.HeaderDropFormat))
            {
                string s = data.GetData(DragAndDrop.HeaderDropFormat) as string;
                headers = MailHeader.UnpackHeadersFromString(s, dateFormat);
            }

            return headers;
        }

        /// <summary>
        /// Returns null when the object carries no file drop list, and an empty array when none of
        /// the dropped paths has a recognised mail extension. Files are not opened, because
        /// IsMailFile is called without the disk check.
        /// </summary>
        public static string[] ParseFiles(IDataObject data)
        {
            var dataObject = data as DataObject;
            string[] files = null;
            if (dataObject.ContainsFileDropList())
            {
                var flist = new List<string>();
                var dropList = dataObject.GetFileDropList();
                foreach (string f in dropList)
                {
                    if (Helper.IsMailFile(f))
                        flist.Add(f);
                }
                files = flist.ToArray();
            }
            return files;
        }

        public static void GenerateLinks(IDataObject data, MailLink link)
        {
            var arr = new MailLink[] { link };
            DragAndDrop.GenerateLinks(data, arr);
        }

        public static void GenerateLinks(IDataObject data, MailLink[] links)
        {
            string packed = MailLink.PackLinksToString(links);
            // An empty packed string, as from an empty array, leaves the data object without the
            // link format rather than setting an empty value.
            if (!string.IsNullOrEmpty(packed))
                data.SetData(DragAndDrop.LinkDropFormat, packed);
        }

        public static void GenerateHeaders(IDataObject data, MailHeader header)
        {
            var arr = new MailHeader[] { header };
            DragAndDrop.GenerateHeaders(data, arr);
        }

        public static void GenerateHeaders(IDataObject data, MailHeader[] headers)
        {
            string packed = MailHeader.PackHeadersToString(headers);
            if (!string.IsNullOrEmpty(packed))
                data.SetData(DragAndDrop.HeaderDropFormat, packed);
        }

        public static void GenerateFiles(IDataObject data, MailLink link)
        {
            var arr = new MailLink[] { link };
            DragAndDrop.GenerateFiles(data, arr);
        }

        public static void GenerateFiles(IDataObject data, MailLink[] links)
        {
            DragAndDrop.GenerateFiles(data, links, true);
        }

        /// <summary>
        /// Appends each link's SourcePath to any drop list already on the object and writes the
        /// combined list back. With check_unique, Contains also sees paths added earlier in the
        /// same loop: existing {a.pst} plus links a.pst#1 and a.pst#2 stays {a.pst}, while without
        /// it the list grows to three entries. All links into one container yield the container's
        /// path.
        /// </summary>
        public static void GenerateFiles(IDataObject data, MailLink[] links, bool check_unique)
        {
            var dataObj = data as DataObject;
            // Mono gives null rather than an empty list when the object holds no files yet.
            var sc = dataObj.GetFileDropList() ?? new System.Collections.Specialized.StringCollection();

            if (!check_unique)
            {
                foreach (MailLink link in links)
                    sc.Add(link.SourcePath);
            }
            else
            {
                foreach (MailLink link in links)
                    if (!sc.Contains(link.SourcePath))
                        sc.Add(link.SourcePath);
            }

            dataObj.SetFileDropList(sc);
        }

        /// <summary>
        /// Adds the file drop list before the link format, so one drag offers both the source files
        /// and the exact message references.
        /// </summary>
        public static void Generate(IDataObject data, MailLink[] links)
        {
            DragAndDrop.GenerateFiles(data, links, true);
            DragAndDrop.GenerateLinks(data, links);
        }

        public static void Generate(IDataObject data, MailHeader[] headers)
        {
            // Headers pass through the MailLink[] overload, which checks uniqueness, so repeated
            // source paths appear once in the drop list.
            DragAndDrop.GenerateFiles(data, headers);

            string packed_headers = MailHeader.PackHeadersToString(headers);

            if (!string.IsNullOrEmpty(packed_headers))
            {
                data.SetData(DragAndDrop.HeaderDropFormat, packed_headers);

                // The same headers are also given as plain text wrapped in one
                // Zaltenor.Mail.Headers root, so a text target receives a well-formed document.
                var sb = new System.Text.StringBuilder();
                var writer = System.Xml.XmlWriter.Create(sb);
                writer.WriteStartElement("Zaltenor.Mail.Headers");
                writer.WriteRaw(packed_headers);
                writer.WriteEndElement();
                writer.Flush();

                (data as DataObject).SetText(sb.ToString());

                // SetData with autoConvert false stores the stream under the literal "Text" format
                // name only, without offering it as other converted text formats.
                var dataObject = data as DataObject;
                // UTF-16, as the XML declaration says, so non-ASCII text such as a Cyrillic subject
                // is kept in this stream.
                var textStream = new MemoryStream(System.Text.Encoding.Unicode.GetBytes(sb.ToString()));

                dataObject.SetData("Text", false, textStream);
            }
        }
    }
}
