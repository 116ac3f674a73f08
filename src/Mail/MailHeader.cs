/*
 * Holds the summary of one mail message without the message itself: size, subject, addresses, send
 * and delivery times, attachment flag, paths and formats. It converts to and from a single XML
 * element whose attributes are the fields that are set, and the Pack and Unpack methods move one
 * or several headers as XML text. Every attribute value passes through Fix, so control characters
 * other than tab, LF and CR become underscores. Times are stored in UTC, and the plain time
 * properties convert to local time on read and to UTC on write. MailHeaderLazy runs a one-time
 * load step before a property is first used, and Lazy<T> builds the shared control-character Regex
 * on demand.
 */
#region Using directives

using System;
using System.Xml;
using System.IO;
using System.Collections.Generic;
using System.Collections;
using System.Text.RegularExpressions;
using System.Text;
using System.Runtime.Remoting;
using Zaltenor.Toys;
using Zaltenor.MailDex.Lib.Messaging;
using Zaltenor.MailDex.Lib;

#endregion


namespace Zaltenor.Mail
{
    #region Lazy class

    /// <summary>
    /// Defers building a value until Value is first read. Creation runs under padlock, with the
    /// flag checked again inside the lock, so a reader that waited on the lock does not build the
    /// value a second time. If createValue throws, the flag stays false and the next read tries
    /// again.
    /// </summary>
    public sealed class Lazy<T>
    {
        private readonly object padlock = new object();

        private readonly Func<T> createValue;
        private bool isValueCreated;
        private T value;

        public T Value
        {
            get
            {
                if (!isValueCreated)
                {
                    lock (padlock)
                    {
                        if (!isValueCreated)
                        {
                            value = createValue();
                            isValueCreated = true;
                        }
                    }
                }

                return value;
            }
        }

        /// <summary>
        /// Reports whether Value has been built; reading this property never builds the value.
        /// </summary>
        public bool IsValueCreated
        {
            get
            {
                lock (padlock)
                {
                    return isValueCreated;
                }
            }
        }

        public Lazy(Func<T> createValue)
        {
            if (createValue == null)
            {
                throw new ArgumentNullException("createValue");
            }

            this.createValue = createValue;
        }

        /// <summary>
        /// Forces creation of the value and throws NullReferenceException when the created value is
        /// null.
        /// </summary>
        public override string ToString()
        {
            return Value.ToString();
        }
    }
    #endregion

    /// <summary>
    /// Содержит информацию о e-mail сообщении.
    /// Не загружает само сообщение.
    /// </summary>
    public class MailHeader : MailLink
    {
        /// <summary>
        /// Caller-owned object; nothing in this class reads it, and it is not written to XML.
        /// </summary>
        public object Tag { set; get; }

        /// <summary>Идентификатор (помощник) для кэширования (если требуется).</summary>
        public virtual int CacheId
        {
            get { return this._cache_id; }
            set { this._cache_id = value; }
        }
        /// <summary>
        /// -1 marks an unset id, because SaveToXML writes CacheId only when it is zero or more.
        /// </summary>
        private int _cache_id = -1;

        /// <summary>Формат даты и времени для представления в виде строки в xml более подойдет такой вариант представления даты и времени. </summary>
        public static string DataStringFormat = "d MM yyyy";

        /// <summary>Формат даты и времени для представления в виде строки в xml более подойдет такой вариант представления даты и времени. </summary>
        public static string TimeStringFormat = "HH mm ss";

        /// <summary>Для определения есть ли время или нет (нула или NA).</summary>
        public static int MinValidTimeYear = 1900;

        /// <summary>Просто не (null) время. </summary>
        public static DateTime NullTime = DateTime.MinValue;

        /// <summary>Размер письма. byte.  </summary>
        public virtual long Size
        {
            get { return _size; }
            set { _size = value; }
        }

        /// <summary>Размер письма. KB.  </summary>
        public virtual decimal SizeKB
        {
            get
            {
                
                if (!this._sizeKB.HasValue)
                {
                    // Computed once from Size on the first read, dividing by 1000 rather than
                    // 1024, so 2500 bytes gives 2.5. The result is cached, so a later change to
                    // Size does not alter it, while the setter replaces the cached value outright.
                    this._sizeKB = this._size > 0 ? (decimal)this._size / 1000 : 0;
                }
                return this._sizeKB.Value; 
            
            }
            set { this._sizeKB = value; }
        }

        /// <summary>
        /// Тема письма.
        /// </summary>
        public virtual string Subject
        {
            get { return _subject; }
            set { _subject = value; }
        }

        /// <summary>
        /// Отправитель.
        /// </summary>
        public virtual MailAddress From
        {
            get { return _from; }
            set { _from = value; }
        }

        /// <summary>
        /// Получатель(и).
        /// </summary>
        public virtual MailAddresses To
        {
            get { return _to; }
            set { _to = value; }
        }

        /// <summary>
        /// Получатели в копии.
        /// </summary>
        public virtual MailAddresses CC
        {
            get { return _cc; }
            set { _cc = value; }
        }

        /// <summary>
        /// Получатели в "слепой" копии.
        /// </summary>
        public virtual MailAddresses BCC
        {
            get { return _bcc; }
            set { _bcc = value; }
        }

        /// <summary>
        /// Предоставляется ли DeliveryTime.
        /// </summary>
        public virtual bool HasDeliveryTime
        {
            // A time counts as present only when its stored UTC year is after MinValidTimeYear
            // (1900). The default NullTime, DateTime.MinValue, is year 1 and so reads as absent,
            // and so does any time in 1900 itself.
            get { return this._delivery_time.Year > MinValidTimeYear; }
        }

        /// <summary>
        /// Дата ДОСТАВКИ письма в локальном времени.
        /// </summary>
        /// <remarks>Внутри класса все данные представлены в GMT.<br/>
        /// Это свойство конвертирует время из GMT в локальное. 
        /// </remarks>
        public virtual DateTime DeliveryTime
        {
            // The getter converts the stored UTC time to local time. The setter converts to UTC
            // and, as DateTime.ToUniversalTime does, treats a value of unspecified kind as local.
            get { return this._delivery_time.ToLocalTime(); }
            set { this._delivery_time = value.ToUniversalTime(); }
        }

        /// <summary>
        /// Дата доставки письма в UTC.
        /// </summary>
        public virtual DateTime DeliveryTimeUTC
        {
            // The UTC accessors store and return the value unchanged, so a value set here must
            // already be in UTC.
            get { return this._delivery_time; }
            set { this._delivery_time = value; }
        }

        /// <summary>
        /// Предоставляется ли SubmitTime.
        /// </summary>
        public virtual bool HasSubmitTime
        {
            get { return this._submit_time.Year > MinValidTimeYear; }
        }

        /// <summary>
        /// Дата ОТПРАВКИ письма в локальном времени.
        /// </summary>
        public virtual DateTime SubmitTime
        {
            // Same conversion as DeliveryTime, applied to the send time.
            get { return this._submit_time.ToLocalTime(); }
            set { this._submit_time = value.ToUniversalTime(); }
        }

        /// <summary>
        /// Дата отправки письма в GMT.
        /// </summary>
        public virtual DateTime SubmitTimeUTC
        {
            get { return this._submit_time; }
            set { this._submit_time = value; }
        }

        /// <summary>
        /// Both times start at NullTime and are kept in UTC, whichever property set them.
        /// </summary>
        private DateTime _delivery_time = NullTime;
        private DateTime _submit_time = NullTime;


        private long _size;

        private string _subject;

        private MailAddress _from;

        private MailAddresses _to;

        private MailAddresses _cc;

        private MailAddresses _bcc;

        private bool _has_att;

        private string _int_path;

        /// <summary>
        /// Есть ли вложения.
        /// </summary>
        public virtual bool HasAttachments
        {
            get { return this._has_att; }
            set { this._has_att = value; }
        }

        public virtual string InternalPath
        {
            get { return this._int_path; }
            set { this._int_path = value; }
        }

        /// <summary>
        /// The HTML header code compares this with the IPM.* strings; it is not part of the XML
        /// form.
        /// </summary>
        public virtual string MessageClass { get; set; }

        /// <summary>
        /// The dictionary is created on first access, so this property never returns null. Its
        /// entries are not written to XML.
        /// </summary>
        public IDictionary<string, string> ExtraProperties
        {
            get
            {
                if (this._dictionary == null)
                {
                    this._dictionary = new System.Collections.Generic.Dictionary<string,string>();
                }
                return this._dictionary;
            }
        }

        Dictionary<string, string> _dictionary;

        decimal? _sizeKB;


        #region Methods

        /// <summary>
        /// Загрузить из XML.
        /// </summary>
        /// <param name="reader"></param>
        public override void LoadFromXML(XmlReader reader)
        {
            // The attributes are read on the element itself; the reader moves past it only after them.
            reader.MoveToContent();
            string val;

            // Every attribute is optional, and an absent one leaves its property unchanged. A
            // present but malformed number, boolean or enum name throws from Parse.
            if ((val = reader.GetAttribute("CacheId")) != null)
                this.CacheId = Int32.Parse(val);
            if ((val = reader.GetAttribute("Size")) != null)
                this.Size = Int64.Parse(val);
            if ((val = reader.GetAttribute("Subject")) != null)
                this.Subject = val;

            if ((val = reader.GetAttribute("From")) != null)
                this.From = MailAddress.UnpackFromString(val);
            if ((val = reader.GetAttribute("To")) != null)
                this.To = MailAddresses.UnpackFromString(val);
            if ((val = reader.GetAttribute("CC")) != null)
                this.CC = MailAddresses.UnpackFromString(val);
            if ((val = reader.GetAttribute("BCC")) != null)
                this.BCC = MailAddresses.UnpackFromString(val);

            // Times arrive as Windows file times (100-nanosecond ticks since 1601 UTC) and go
            // through the local-time setter, which keeps a UTC-kind value as it is.
            if ((val = reader.GetAttribute("DeliveryTime")) != null)
                this.DeliveryTime = DateTime.FromFileTimeUtc(Int64.Parse(val));

            if ((val = reader.GetAttribute("SubmitTime")) != null)
                this.SubmitTime = DateTime.FromFileTimeUtc(Int64.Parse(val));
            
            if ((val = reader.GetAttribute("EntryId")) != null)
                this.EntryId = val;
            if ((val = reader.GetAttribute("HasAttachments")) != null)
                this.HasAttachments = Boolean.Parse(val);

            if ((val = reader.GetAttribute("SourcePath")) != null)
                this.SourcePath = val;

            if ((val = reader.GetAttribute("InternalPath")) != null)
                this.InternalPath = val;

            // Enum.Parse accepts the names SaveToXML writes and is case-sensitive here.
            if ((val = reader.GetAttribute("SourceFormat")) != null)
                this.SourceFormat = (MailFileFormat) Enum.Parse(typeof (MailFileFormat), val);
            if ((val = reader.GetAttribute("SourceSubFormat")) != null)
                this.SourceSubFormat = (MailFileFormat) Enum.Parse(typeof(MailFileFormat), val);

            // Moves past the element: an empty one ends at its start tag, one with content at its end tag.
            reader.Skip();
        }

        /// <summary>
        /// Записать на диск в XML.
        /// </summary>
        /// <param name="writer">XmlWriter</param>
        public override void SaveToXML(XmlWriter writer)
        {
            writer.WriteStartElement("MailHeader");

            // Optional attributes are written only when set. HasAttachments, SourceFormat and
            // SourceSubFormat are always written, so a reloaded header gets explicit values for
            // them.
            if (this.CacheId >= 0)
                this._WriteXMLAttribute(writer, "CacheId", this.CacheId.ToString());
            if (this.Size >= 0)
                this._WriteXMLAttribute(writer, "Size", this.Size.ToString());

            if (!string.IsNullOrEmpty(this.Subject))
                this._WriteXMLAttribute(writer, "Subject", this.Subject);

            if (this.From != null)
                this._WriteXMLAttribute(writer, "From", this.From.PackToString());

            if (this.To != null)
                this._WriteXMLAttribute(writer, "To", this.To.PackToString());

            if (this.CC != null)
                this._WriteXMLAttribute(writer, "CC", this.CC.PackToString());

            if (this.BCC != null)
                this._WriteXMLAttribute(writer, "BCC", this.BCC.PackToString());

            // The year test keeps unset times out of the XML. ToFileTimeUtc turns the local value
            // back into the same UTC instant, matching FromFileTimeUtc in LoadFromXML.
            if (this.DeliveryTime.Year > MailHeader.MinValidTimeYear)
                this._WriteXMLAttribute(writer, "DeliveryTime", this.DeliveryTime.ToFileTimeUtc().ToString());

            if (this.SubmitTime.Year > MailHeader.MinValidTimeYear)
                this._WriteXMLAttribute(writer, "SubmitTime", this.SubmitTime.ToFileTimeUtc().ToString());

            if (!string.IsNullOrEmpty(this.EntryId))
                this._WriteXMLAttribute(writer, "EntryId", this.EntryId);

            this._WriteXMLAttribute(writer, "HasAttachments", this.HasAttachments.ToString());

            if (!string.IsNullOrEmpty(this.SourcePath))
                this._WriteXMLAttribute(writer, "SourcePath", this.SourcePath);

            if (!string.IsNullOrEmpty(this.InternalPath))
                this._WriteXMLAttribute(writer, "InternalPath", this.InternalPath);

            this._WriteXMLAttribute(writer, "SourceFormat", this.SourceFormat.ToString());
            this._WriteXMLAttribute(writer, "SourceSubFormat", this.SourceSubFormat.ToString());

            writer.WriteEndElement();
        }

        /// <summary>
        /// Упаковывает объект MailHeader в строку для возможности передачи во время Drag-and-drop.
        /// </summary>
        /// <returns></returns>
        public string PackHeaderToString()
        {
            var sb = new StringBuilder();
            // Flush is needed so that buffered output reaches the StringBuilder before ToString is
            // called.
            var writer = XmlWriter.Create(sb, _xmlWriteSettings);
            this.SaveToXML(writer);
            writer.Flush();
            return sb.ToString();
        }

        /// <summary>
        /// Writes each header as its own MailHeader element, one after another with no enclosing
        /// element; UnpackHeadersFromString reads that sequence back.
        /// </summary>
        public static string PackHeadersToString(MailHeader[] headers)
        {
            var sb = new StringBuilder();
            var writer = XmlWriter.Create(sb, _xmlWriteSettings);

            foreach (var h in headers)
                h.SaveToXML(writer);

            writer.Flush();
            return sb.ToString();
        }

        /// <summary>
        /// Распаковывает объект MailHeader из строки что была получена при вызове метода PackHeaderToString.
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static MailHeader UnpackHeaderFromString(string s, string dateFormat)
        {
            // Reads the first MailHeader element of s into a new plain MailHeader, never a
            // MailHeaderLazy.
            var reader = XmlReader.Create(new StringReader(s), _xmlReadSettings);
            var header = new MailHeader();
            header.LoadFromXML(reader);
            return header;
        }

        public static MailHeader[] UnpackHeadersFromString(string s, string dateFormat)
        {
            var reader = XmlReader.Create(new StringReader(s), _xmlReadSettings);
            var arr = new List<MailHeader>();
            // Each LoadFromXML call moves to the next element and skips past it, so the loop reads
            // one header per pass until the reader reaches the end.
            while (!reader.EOF)
            {
                var header = new MailHeader();
                header.LoadFromXML(reader);
                arr.Add(header);
            }
            return arr.ToArray();
        }

        /// <summary>
        /// Built on the first call to Fix and shared by all later calls; it matches any single
        /// character from U+0000 to U+001F.
        /// </summary>
        static Lazy<Regex> ControlChars = new Lazy<Regex>(() => { return new Regex(@"[\x00-\x1F]", RegexOptions.Compiled); });

        /// <summary>
        /// Keeps tab, LF and CR, which XML 1.0 allows, and turns every other control character into
        /// an underscore: A, U+0007, B, tab, C becomes A_B, tab, C.
        /// </summary>
        static string FixData_Replace(Match match)
        {
            if (match.Value.Equals("\t") ||
                match.Value.Equals("\n") ||
                match.Value.Equals("\r"))
                return match.Value;
            return "_";
        }

        /// <summary>
        /// Returns null for null data. Otherwise it takes data.ToString() and replaces control
        /// characters using replacer or, when none is given, FixData_Replace.
        /// </summary>
        public static string Fix(object data, MatchEvaluator replacer = null)
        {
            if (data == null)
            {
                return null;
            }

            string text;
            if (replacer != null)
            {
                // Заменяем управляющие символы, если нужно
                text = ControlChars.Value.Replace(data.ToString(), replacer);
            }
            else
            {
                text = ControlChars.Value.Replace(data.ToString(), FixData_Replace);
            }

            return text;
        }

        /// <summary>
        /// Запись XmlAttribute. 
        /// Перед записью управляющие символы в значении заменяются.
        /// </summary>
        /// <param name="writer"></param>
        /// <param name="attr_name"></param>
        /// <param name="attr_value"></param>
        private void _WriteXMLAttribute(XmlWriter writer, string attr_name, string attr_value)
        {
            // XmlWriter with its default character checking throws on control characters such as
            // U+0001 in a subject. With this step the value is saved with underscores instead, so
            // the original characters are not kept.
            attr_value = Fix(attr_value);
            writer.WriteAttributeString(attr_name, attr_value);
        }

        #endregion
    }

    /// <summary>
    /// Each overridden property calls CheckLoaded before delegating to MailHeader, so a one-time
    /// DoLoad step runs before the first read or write of those properties. Members not overridden
    /// here do not trigger it.
    /// </summary>
    public class MailHeaderLazy : MailHeader
    {
        /// <summary>
        /// Set by CheckLoaded, by LoadFromXML or through IsLoaded.
        /// </summary>
        private bool _loaded;

        #region Constructor

        public MailHeaderLazy()
            : base()
        {
        }

        #endregion

        #region Public Properties

        public override int CacheId
        {
            get
            {
                CheckLoaded();
                return base.CacheId;
            }
            set
            {
                CheckLoaded();
                base.CacheId = value;
            }
        }

        public override long Size
        {
            get
            {
                CheckLoaded();
                return base.Size;
            }
            set
            {
                CheckLoaded();
                base.Size = value;
            }
        }

        public override String Subject
        {
            get
            {
                CheckLoaded();
                return base.Subject;
            }
            set
            {
                CheckLoaded();
                base.Subject = value;
            }
        }

        public override MailAddress From
        {
            get
            {
                CheckLoaded();
                return base.From;
            }
            set
            {
                CheckLoaded();
                base.From = value;
            }
        }

        public override MailAddresses To
        {
            get
            {
                CheckLoaded();
                return base.To;
            }
            set
            {
                CheckLoaded();
                base.To = value;
            }
        }

        public override MailAddresses CC
        {
            get
            {
                CheckLoaded();
                return base.CC;
            }
            set
            {
                CheckLoaded();
                base.CC = value;
            }
        }

        public override MailAddresses BCC
        {
            get
            {
                CheckLoaded();
                return base.BCC;
            }
            set
            {
                CheckLoaded();
                base.BCC = value;
            }
        }

        public override bool HasDeliveryTime
        {
            get
            {
                CheckLoaded();
                return base.HasDeliveryTime;
            }
        }

        public override DateTime DeliveryTime
        {
            get
            {
                CheckLoaded();
                return base.DeliveryTime;
            }
            set
            {
                CheckLoaded();
                base.DeliveryTime = value;
            }
        }

        public override DateTime DeliveryTimeUTC
        {
            get
            {
                CheckLoaded();
                return base.DeliveryTimeUTC;
            }
            set
            {
                CheckLoaded();
                base.DeliveryTimeUTC = value;
            }
        }

        public override bool HasSubmitTime
        {
            get
            {
                CheckLoaded();
                return base.HasSubmitTime;
            }
        }

        public override DateTime SubmitTime
        {
            get
            {
                CheckLoaded();
                return base.SubmitTime;
            }
            set
            {
                CheckLoaded();
                base.SubmitTime = value;
            }
        }

        public override DateTime SubmitTimeUTC
        {
            get
            {
                CheckLoaded();
                return base.SubmitTimeUTC;
            }
            set
            {
                CheckLoaded();
                base.SubmitTimeUTC = value;
            }
        }

        public override bool HasAttachments
        {
            get
            {
                CheckLoaded();
                return base.HasAttachments;
            }
            set
            {
                CheckLoaded();
                base.HasAttachments = value;
            }
        }

        public override String InternalPath
        {
            get
            {
                CheckLoaded();
                return base.InternalPath;
            }
            set
            {
                CheckLoaded();
                base.InternalPath = value;
            }
        }

        #endregion

        #region protected Properties

        /// <summary>
        /// Internal, so code in the same assembly can mark the header loaded and skip DoLoad, or
        /// clear the flag so the next access runs it again.
        /// </summary>
        internal bool IsLoaded
        {
            get { return _loaded; }
            set { _loaded = value; }
        }

        #endregion


        #region Private Methods

        /// <summary>
        /// Runs DoLoad only while IsLoaded is false and then sets the flag, so DoLoad runs again on
        /// a later access only if it threw.
        /// </summary>
        private void CheckLoaded()
        {
            if (!IsLoaded)
            {
                DoLoad();

                IsLoaded = true;
            }
        }

        private void CheckLoadedS()
        {
        }

        private void DoLoad()
        {  
        }

        /// <summary>
        /// The base LoadFromXML assigns through the overridden setters, so the first of them runs
        /// CheckLoaded and DoLoad before the XML values are stored. The flag is set afterwards as
        /// well, for the case where no attribute was present.
        /// </summary>
        public override void LoadFromXML(XmlReader reader)
        {
            base.LoadFromXML(reader);
            IsLoaded = true;
        }

        /// <summary>
        /// CheckLoaded runs before any attribute is written, so the saved XML reflects the loaded
        /// state.
        /// </summary>
        public override void SaveToXML(XmlWriter writer)
        {
            CheckLoaded();
            base.SaveToXML(writer);
        }

        #endregion

    }

}
