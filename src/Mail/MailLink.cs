using System;
using System.Text;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace Zaltenor.Mail
{
    /// <summary>
    /// Ссылка на письмо.
    /// Отличие от MailHeader : MailHeader содержит информацию о письме, а MailLink содержит только ссылку на письмо а не само письмо.
    /// </summary>
    public class MailLink
    {
        /// <summary>
        /// Holds the link's address in a mailbox: source file, entry id in that file, and formats.
        /// </summary>
        private MailFileFormat _format;
        private MailFileFormat _subformat;
        private int _nid;

        /// <summary>
        /// Ctor
        /// </summary>
        public MailLink() { }

        public MailLink(string path)
        {
            this._src_path = path;
            // Format comes from the extension; a path with no known extension gives
            // MailFileFormat.Unknown.
            this._format = Helper.GetFileTypeByExtension(path);
        }

        public MailLink(string path, string entryId)
        {
            this._src_path = path;
            this._entry_id = entryId;
            this._format = Helper.GetFileTypeByExtension(path);
        }

        public MailLink(string path, MailFileFormat format)
        {
            this._src_path = path;
            this._format = format;
        }

        public MailLink(string path, string entryId, MailFileFormat format)
        {
            this._src_path = path;
            this._entry_id = entryId;
            this._format = format;
        }

        public string EntryId
        {
            get { return this._entry_id; }
            set { this._entry_id = value; }
        }
        /// <summary>
        /// Starts as an empty string, not null, so SaveToXML can write it without a null check.
        /// </summary>
        string _entry_id = string.Empty;

        /// <summary>
        /// Ид письма.
        /// </summary>
        public int Nid
        {
            get { return _nid; }
            set { this._nid = value; }
        }

        /// <summary>
        /// Путь к файлу-источнику (mailbox).
        /// </summary>
        public string SourcePath
        {
            get { return this._src_path; }
            set { this._src_path = value; }
        }
        string _src_path = string.Empty;

        /// <summary>
        /// Виртуальное имя файла по которому оно было найдено в сборнике.
        /// </summary>
        public string Filename
        {
            get { return System.IO.Path.GetFileName(_src_path); }
        }

        /// <summary>
        /// Формат письма.
        /// </summary>
        public MailFileFormat SourceFormat
        {
            get { return this._format; }
            set { this._format = value; }
        }

        /// <summary>
        /// Формат письма.
        /// </summary>
        public MailFileFormat SourceSubFormat
        {
            get { return this._subformat; }
            set { this._subformat = value; }
        }

        /// <summary>
        /// Генерирует имя для сохранения на диске.
        /// </summary>
        public string FileNameForSaving
        {
            get
            {
                return Helper.PrepareMailFilename(this);
            }
        }

        /// <summary>
        /// Load from xml file.
        /// </summary>
        /// <param name="reader"></param>
        public virtual void LoadFromXML(XmlReader reader)
        {
            // The reader is moved to the first MailLink element if it is not already on one; its
            // attributes are read in place and the reader is not advanced past it.
            if (reader.Name != "MailLink")
                reader.ReadToFollowing("MailLink");

            this.SourcePath = reader.GetAttribute("SourcePath");
            this.EntryId = reader.GetAttribute("EntryId");
            string strNid = reader.GetAttribute("Nid");
            int n = 0;
            // A missing or non-numeric Nid leaves the current value (0 for a new link).
            if (int.TryParse(strNid, out n))
                this.Nid = n;

            // Both format attributes are required: Enum.Parse throws when the attribute is absent.
            this.SourceFormat =
                (MailFileFormat)Enum.Parse(typeof(MailFileFormat), reader.GetAttribute("SourceFormat"));
            this.SourceSubFormat =
                (MailFileFormat)Enum.Parse(typeof(MailFileFormat), reader.GetAttribute("SourceSubFormat"));
        }

        /// <summary>
        /// Save to  xml file.
        /// </summary>
        /// <param name="writer"></param>
        public virtual void SaveToXML(XmlWriter writer)
        {
            writer.WriteStartElement("MailLink");
            writer.WriteAttributeString("SourcePath", this.SourcePath);
            writer.WriteAttributeString("EntryId", this.EntryId);
            writer.WriteAttributeString("SourceFormat", this.SourceFormat.ToString());
            writer.WriteAttributeString("SourceSubFormat", this.SourceSubFormat.ToString());
            writer.WriteAttributeString("Nid", this.Nid.ToString());
            writer.WriteEndElement();
        }

        /// <summary>
        /// Shared by every pack method. Auto conformance lets several root elements be written into
        /// one string.
        /// </summary>
        internal static XmlWriterSettings _xmlWriteSettings = new XmlWriterSettings()
        {
            ConformanceLevel = (ConformanceLevel.Auto),
            OmitXmlDeclaration = true, //!!! Иначе в конец строки будет добавляться мусорное  "\0"   
            CheckCharacters = true,  //На случай наличия пустых символов. Чтобы итоговую строку можно было прочитать.
            Indent = true
        };

        /// <summary>
        /// Fragment conformance is needed to read the several root elements written by
        /// PackLinksToString.
        /// </summary>
        internal static XmlReaderSettings _xmlReadSettings = new XmlReaderSettings()
        {
            ConformanceLevel = (ConformanceLevel.Fragment),
        };

        /// <summary>
        /// Упаковывает объект MailLink в строку для возможности передачи во время Drag-and-drop.
        /// </summary>
        /// <returns></returns>
        public string PackLinkToString()
        {
            var sb = new StringBuilder();
            using (var writer = XmlWriter.Create(sb, _xmlWriteSettings))
            {
                this.SaveToXML(writer);
                writer.Flush();
            }
            return sb.ToString();
        }

        /// <summary>
        /// An empty array gives an empty string, which GenerateLinks then leaves out of the data
        /// object.
        /// </summary>
        public static string PackLinksToString(MailLink[] links)
        {
            var sb = new StringBuilder();
            using (var writer = XmlWriter.Create(sb, _xmlWriteSettings))
            {
                foreach (var h in links)
                    h.SaveToXML(writer);
                writer.Flush();
            }
            return sb.ToString();
        }

        /// <summary>
        /// Распаковывает объект MailLink из строки что была получена при вызове метода PackLinkToString.
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static MailLink UnpackLinkFromString(string s)
        {
            var strReader = new StringReader(s);
            var link = new MailLink();
            using (var xmlReader = XmlReader.Create(strReader, _xmlReadSettings))
            {
                link.LoadFromXML(xmlReader);
            }
            return link;
        }

        /// <summary>
        /// Read() moves one node at a time, so whitespace from the indented output also starts a
        /// LoadFromXML call; LoadFromXML then moves forward to the next MailLink.
        /// </summary>
        public static MailLink[] UnpackLinksFromString(string s)
        {
            var strReader = new StringReader(s);
            var arr = new List<MailLink>();

            using (var xmlReader = XmlReader.Create(strReader, _xmlReadSettings))
            {
                while (xmlReader.Read())
                {
                    var link = new MailLink();
                    link.LoadFromXML(xmlReader);
                    arr.Add(link);
                }
            }
            return arr.ToArray();
        }
    }
}
