/*
 * Maps file paths to MailFileFormat values by extension and answers related questions: whether a
 * path is a mail file or a multi-message container, which dialog filter and extension belong to a
 * format, and what format and file name a message gets when saved. Paths that MailContainerPath
 * can parse are reduced to their file part before the extension is read. It also reads the
 * messages behind MailHeader objects, either through MailReaderManager or by opening each source
 * file once through the reader factory.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zaltenor.Mail;
using System.IO;
using Zaltenor.Toys;
using Zaltenor.MailDex.Lib.Util;

namespace Zaltenor.Mail
{
    /// <summary>
    /// Вспомогательный класс.
    /// </summary>
    public static class Helper
    {
        /// <summary>
        /// Extension constants are upper case without a dot, because every lookup compares them
        /// with an extension that has had its dot trimmed and been upper-cased.
        /// </summary>
        public static string PstExtension = "PST";
        public static string OstExtension = "OST";
        public static string MsgExtension = "MSG";
        public static string EmlExtension = "EML";
        public static string EmlxExtension = "EMLX";
        public static string OlmExtension = "OLM";
        public static string MboxExtension = "MBOX";
        public static string MboExtension = "MBO";
        public static string DatExtension = "DAT";
        public static string TnefExtension = "TNEF";

        /// <summary>Дальше только winmail.dat.</summary>
        public static string WINMAIL_DAT = "winmail.dat";

        public static string MhtExtension = "MHT";
        public static string MhtmlExtension = "MHTML";

        /// <summary>
        /// OST maps to PST, and MHT or MHTML map to EML, so this method never returns OST, MHT or
        /// MHTML.
        /// </summary>
        public static MailFileFormat GetFileTypeByExtension(string path)
        {
            string fileNameTmp;

            //Если путь - надфайловый, выделяем имя файла и далее работаем с ним
            if (MailContainerPath.TryParse(path, out MailContainerPath mailContainerPath))
            {
                fileNameTmp = mailContainerPath.FilePath;
            }
            //В противном случае работаем с расширением файла из полученного пути
            else
            {
                fileNameTmp = path;
            }


            // Example: "C:\mail\Box.Ost" gives "OST" and so PST; a path without an extension gives
            // an empty string and stays Unknown.
            var ext = Path.GetExtension(fileNameTmp).TrimStart('.').ToUpper();
            var format = MailFileFormat.Unknown;

            if (Helper.PstExtension == ext || Helper.OstExtension == ext)
                format = MailFileFormat.PST;
            else if (Helper.MsgExtension == ext)
                format = MailFileFormat.MSG;
            else if (Helper.MboxExtension == ext || Helper.MboExtension == ext)
                format = MailFileFormat.MBOX;
            else if (Helper.EmlExtension == ext || Helper.MhtExtension == ext || Helper.MhtmlExtension == ext)
                format = MailFileFormat.EML;
            else if (Helper.EmlxExtension == ext)
                format = MailFileFormat.EMLX;
            else if (Helper.OlmExtension == ext)
                format = MailFileFormat.OLM;
            else if (Helper.DatExtension == ext)
            {
                // A DAT extension alone is not enough. Only a file named winmail.dat, in any
                // letter case, counts as TNEF, because the name is lower-cased before it is
                // compared with the lower-case WINMAIL_DAT: "WINMAIL.DAT" gives TNEF and
                // "data.dat" stays Unknown.
                ext = System.IO.Path.GetFileName(fileNameTmp).ToLower();

                if (Helper.WINMAIL_DAT == ext)
                    format = MailFileFormat.TNEF;
            }

            return format;
        }

        public static bool IsMailFile(string filepath)
        {
            return IsMailFile(filepath, false);
        }

        /// <summary>
        /// Without check_file, only the extension is judged and the disk is not touched. With it,
        /// the file part must exist, since File.GetAttributes throws for a missing path, and a
        /// directory is rejected even when its name ends in a mail extension such as "Inbox.mbox".
        /// </summary>
        public static bool IsMailFile(string filepath, bool check_file)
        {
            if (!check_file)
                return MailFileFormat.Unknown != GetFileTypeByExtension(filepath);

            //Если путь - надфайловый, выделяем имя файла и далее работаем с ним
            string fileNameTmp;
            if (MailContainerPath.TryParse(filepath, out MailContainerPath mailContainerPath))
            {
                fileNameTmp = mailContainerPath.FilePath;
            }
            //В противном случае работаем с расширением файла из полученного пути
            else
            {
                fileNameTmp = filepath;
            }

            var attr = System.IO.File.GetAttributes(fileNameTmp);

            if (System.IO.FileAttributes.Directory == (attr & System.IO.FileAttributes.Directory))
                return false;

            return MailFileFormat.Unknown != GetFileTypeByExtension(fileNameTmp);
        }


        /// <summary>
        /// Получает имя контейнера писем из надфайлового пути
        /// </summary>
        /// <param name="fullContainerPath">Надфайловый путь</param>
        public static string GetMailContainerFilePath(string fullContainerPath)
        {
            // Returns the text before the first separator, or an empty string rather than null
            // when there is no separator. IsMailContainer relies on that empty result to fall back
            // to the whole path.
            var mailContainerFilePath = "";
            if (fullContainerPath.Contains(MailContainerPath.MailContainerPath_DoubleColon))
            {
                var doubleColonPosition = fullContainerPath.IndexOf(MailContainerPath.MailContainerPath_DoubleColon);
                mailContainerFilePath = fullContainerPath.Substring(0, doubleColonPosition);
            }

            return mailContainerFilePath;
        }

        /// <summary>
        /// Проверяет, является ли файл/папка контейнером для писем.
        /// </summary>
        /// <param name="filePath">Путь к файлу/папке.</param>
        /// <returns>TRUE - Является контейнером. Иначе, возвращает FALSE</returns>
        public static bool IsMailContainer(string filePath)
        {
            var mailContainerFilePath = GetMailContainerFilePath(filePath);
            // For a plain path the separator search finds nothing, so the full path itself is
            // judged by its extension.
            if(string.IsNullOrEmpty(mailContainerFilePath))
                mailContainerFilePath = filePath;
            return Helper.IsMailContainer(Helper.GetFileTypeByExtension(mailContainerFilePath));
        }

        /// <summary>
        /// Проверяет, является ли файл/папка контейнером для писем.
        /// </summary>
        /// <param name="format">Формат файла/папки.</param>
        /// <returns>TRUE - Является контейнером. Иначе, возвращает FALSE</returns>
        public static bool IsMailContainer(MailFileFormat format)
        {
            // Only the formats that hold many messages count; single-message formats such as MSG,
            // EML, EMLX and TNEF return false.
            return (
                        format == MailFileFormat.PST ||
                        format == MailFileFormat.OST ||
                        format == MailFileFormat.OLM ||
                        format == MailFileFormat.MBOX
                    );
        }

        /// <summary>
        /// Any unrecognised extension, including none at all, is treated as EML, so this method
        /// never returns Unknown.
        /// </summary>
        public static MailFileFormat GetFileType(string path)
        {
            MailFileFormat ft = Helper.GetFileTypeByExtension(path);
            if (MailFileFormat.Unknown == ft)
                ft = MailFileFormat.EML;
            return ft;
        }

        /// <summary>
        /// Filter strings use the FileDialog.Filter layout of description|pattern pairs; the EMLX
        /// filter adds a second pair for EML files.
        /// </summary>
        public static string PstFileFilter = @"Pst file (*.pst;*.ost)|*.pst;*.ost";
        public static string MsgFileFilter = "Msg file (*.msg)|*.msg";
        public static string EmlFileFilter = "Eml file (*.eml)|*.eml";
        public static string EmlxFileFilter = "Emlx file (*.emlx)|*.emlx|Eml file (*.eml)|*.eml";
        public static string MboxFileFilter = "Mbox file (*.mbox)|*.mbox";
        public static string OLMFileFilter = "Olm file (*.olm)|*.olm";

        /// <summary>
        /// Returns null for formats that have no case here, such as OST, TNEF or Unknown.
        /// </summary>
        public static string GetFileFilterByFormat(MailFileFormat format)
        {
            string filter = null;
            switch (format)
            {
                case MailFileFormat.PST:
                    filter = PstFileFilter;
                    break;

                case MailFileFormat.MSG:
                    filter = MsgFileFilter;
                    break;

                case MailFileFormat.OLM:
                    filter = OLMFileFilter;
                    break;

                case MailFileFormat.EML:
                    filter = EmlFileFilter;
                    break;

                case MailFileFormat.EMLX:
                    filter = EmlxFileFilter;
                    break;

                case MailFileFormat.MBOX:
                    filter = MboxFileFilter;
                    break;

                default:
                    filter = null;
                    break;
            }

            return filter;
        }

        /// <summary>
        /// Returns the bare upper-case extension with no dot, or null for formats without a case
        /// here, such as OLM and EMLX.
        /// </summary>
        public static string GetFileExtByFormat(MailFileFormat format)
        {
            string ext = null;
            switch (format)
            {
                case MailFileFormat.PST:
                    ext = PstExtension;
                    break;

                case MailFileFormat.MSG:
                    ext = MsgExtension;
                    break;

                case MailFileFormat.EML:
                    ext = EmlExtension;
                    break;

                case MailFileFormat.MBOX:
                    ext = MboxExtension;
                    break;

                default:
                    ext = null;
                    break;
            }

            return ext;
        }

        /// <summary>
        /// Messages from PST, OST and OLM containers are saved as MSG files; every other format is
        /// saved as itself.
        /// </summary>
        public static MailFileFormat GetFormatForSaving(MailFileFormat format)
        {
            if (format == MailFileFormat.PST ||
                format == MailFileFormat.OST ||
                format == MailFileFormat.OLM)
                return MailFileFormat.MSG;

            return format;
        }

        /// <summary>
        /// Example: a link that is not a MailHeader, with SourcePath "D:\mail\archive.pst" and
        /// EntryId "42", gives "archive_42.MSG"; a MailHeader from the same file uses its subject
        /// instead.
        /// </summary>
        public static string PrepareMailFilename(MailLink link)
        {
            string s = "";
            string ext = Path.GetExtension(link.SourcePath).ToLower().Trim('.').Trim();
            // A path containing "thunderbird" in any case and having no extension goes to the
            // first branch, so it gets an MSG name just like the PST formats.
            bool mbox_without_extension = link.SourcePath.ToLower().Contains("thunderbird") && String.IsNullOrEmpty(ext);
            if ((link.SourceFormat == MailFileFormat.PST
               || link.SourceFormat == MailFileFormat.OST
               || link.SourceFormat == MailFileFormat.OLM) || mbox_without_extension )
            {   //Формируем имя файла только для PST(OST, OLM) или MBOX (EML, MHT).

                if (link is MailHeader)
                {
                    // The subject is cut to its first 50 characters before invalid file name
                    // characters become '_', so on Windows "Re: a/b" becomes "Re_ a_b.MSG".
                    s = (link as MailHeader).Subject ?? "no_subject";
                    if (s.Length > 50)
                        s = s.Substring(0, 50);
                    s = Helper.ReplaceSymbols(s, System.IO.Path.GetInvalidFileNameChars(), '_'); //Имя файла не должно содержать следующие символы.
                    s += "." + Helper.MsgExtension;
                }
                else
                {
                    s = System.IO.Path.GetFileNameWithoutExtension(link.SourcePath);
                    s += "_" + link.EntryId;
                    s += "." + Helper.MsgExtension;
                }
            }
            else if (link.SourceFormat == MailFileFormat.MBOX)  
            {   //Формируем имя файла только для PST(OST, OLM) или MBOX (EML, MHT).
                if (link is MailHeader)
                {
                    // Unlike the first branch, a missing subject becomes an empty string here,
                    // leaving only the extension.
                    s = (link as MailHeader).Subject ?? String.Empty;
                    if (s.Length > 50)
                        s = s.Substring(0, 50);
                    s = Helper.ReplaceSymbols(s, System.IO.Path.GetInvalidFileNameChars(), '_'); //Имя файла не должно содержать следующие символы.
                    s += "." + Helper.EmlExtension;
                }
                else
                {
                    s = System.IO.Path.GetFileNameWithoutExtension(link.SourcePath);
                    s += "_" + link.EntryId;
                    s += "." + Helper.EmlExtension;
                }
            }
            else
            {
                // Other formats, such as MSG or EML files, keep the source file's own name
                // together with its extension.
                s = System.IO.Path.GetFileName(link.SourcePath);
            }

            return s;
        }

        /// <summary>
        /// Returns the given text unchanged.
        /// </summary>
        public static string WrapString(string text)
        {
            return text;
        }
        /// <summary>
        /// Метод осуществляет подмену запрещённых символов на указанный
        /// </summary>
        /// <param name="source">Строка для замены запрещённых символов.</param>
        /// <param name="invalidChars">Набор запрещённых символов.</param>
        /// <param name="charToReplace">На какой символ заменить, если какой-то из символов из groupInvalidChars найден в строке.</param>
        /// <returns></returns>
        public static string ReplaceSymbols(string source, char[] invalidChars, char charToReplace)
        {
            // Matches are searched for in the unchanged source while replacements go into this
            // copy, and i steps past each match so the next search begins after it; "a/b:c" with
            // '/' and ':' becomes "a_b_c".
            char[] chars = source.ToCharArray();

            int i = 0;
            bool is_some_char_found = false;
            while ((i = source.IndexOfAny(invalidChars, i)) != -1)
            {
                chars[i] = charToReplace;
                i++;
                is_some_char_found = true;
            }
            // When nothing matched, the original string instance is returned and no new string is
            // allocated.
            if (is_some_char_found)
                source = new string(chars);

            return source;
        }

        /// <summary>
        /// Проверяет, читается ли письмо MailItem как MHT.
        /// </summary>
        /// <remarks>
        /// Получает внутренний формат сообщения из поля SourceSubFormat.
        ///</remarks>
        public static bool IsMHT(IMailItem mailItem)
        {
            return IsMHT(mailItem.Header);
        }

        /// <summary>
        /// Проверяет, читается ли заголовок как MHT.
        /// </summary>
        /// <remarks>
        /// Получает внутренний формат сообщения из поля SourceSubFormat.
        ///</remarks>
        public static bool IsMHT(MailHeader header)
        {
            // A null header counts as not MHT.
            if (header == null) return false;
            return Helper.IsMHT(header.SourceFormat, header.SourcePath);
        }

        /// <summary>
        /// True only when the format is EML and the path's extension is MHT or MHTML; an MHT
        /// extension paired with any other format gives false.
        /// </summary>
        public static bool IsMHT(MailFileFormat sourceFormat, string sourcePath)
        {
            var msgFormat = _ExtractSubFormat(sourceFormat, sourcePath);
            if (sourceFormat == MailFileFormat.EML)
            {
                if (msgFormat == MailFileFormat.MHT || msgFormat == MailFileFormat.MHTML)
                {
                    return true;
                }
            }
            return false;
        }
        
        /// <summary>
        /// Judges only the extension of fname: OST, MHT and MHTML are recognised, and anything else
        /// gives Unknown.
        /// </summary>
        private static MailFileFormat _ExtractSubFormat(MailFileFormat format, string fname)
        {
            var subFormat = MailFileFormat.Unknown;
            var ext = System.IO.Path.GetExtension(fname).TrimStart('.').ToUpper();

            if (Helper.OstExtension == ext)
                subFormat = MailFileFormat.OST;
            else if (Helper.MhtExtension == ext)
                subFormat = MailFileFormat.MHT;
            else if (Helper.MhtmlExtension == ext)
                subFormat = MailFileFormat.MHTML;


            return subFormat;
        }

        /// <summary>
        /// Reads one message through the shared MailReaderManager instance by source path and entry
        /// id, and wraps it together with that same path.
        /// </summary>
        public static IMailItem GetMailFromHeader(MailHeader mailHeader)
        {
            return new Zaltenor.MV.Mail.MessageMailItem(MailReaderManager.Instance.ReadMessage(mailHeader.SourcePath, mailHeader.EntryId), mailHeader.SourcePath);
        }


        /// <summary>
        /// Opens one reader per distinct source path and reads all the requested entries from it
        /// before disposing it. The result is therefore grouped by file, in order of first
        /// appearance: headers A#1, B#1, A#2 yield A#1, A#2, B#1. A header listed twice is read
        /// twice.
        /// </summary>
        public static ICollection<IMailItem> GetMailCollectionFromHeaders(List<MailHeader> mailHeaders)
        {
            var ret = new List<IMailItem>();

            foreach (var file in mailHeaders.Select(x => x.SourcePath).Distinct().ToList())
            {
                using (var reader = Zaltenor.MailDex.Lib.Readers.ReaderFactory.GetReader(file))
                {
                    foreach (var mailHeaderItem in mailHeaders.Where(x => x.SourcePath == file).ToList())
                    {
                        var msg = new Zaltenor.MV.Mail.MessageMailItem(reader.ReadMessage(mailHeaderItem.EntryId), file);
                        ret.Add(msg);
                    }
                }
            }

            return ret;
        }
    }
}
