/*
 * Reads mail headers from the mail store, given as links or as path strings, adds them to a
 * collection the caller supplies, and returns how many were added. Both public overloads take a
 * shared busy flag, copy their inputs into a CollectList and pass it to _CollectHeaders. For each
 * entry, _CollectHeaders splits the path into a file part and a folder part. It then reads either
 * the listed entry IDs or every message in that folder.
 */
using System;
using System.Collections.Generic;
using Zaltenor.Mail;
using Zaltenor.Mail.Classes;
using Zaltenor.MailDex.Lib.PST.Messaging;
using Zaltenor.MailDex.Lib.Util;
using Zaltenor.Toys;
using Localizer = Zaltenor.Mail.Localizer;

namespace Zaltenor.MV.Mail
{
    public static class MailManagerReplacementHelper
    {
        /// <summary>
        /// A flag checked and set under a lock: a second call while one is running fails at once
        /// with a warning instead of waiting.
        /// </summary>
        private static bool _busy;
        private static readonly object _busyLock = new object();

        /// <summary>
        /// The busy flag is cleared in finally, so a failed read still lets later calls run.
        /// </summary>
        public static long CollectHeaders(IEnumerable<MailLink> links, ICollection<MailHeader> to)
        {
            long res = 0;
            lock (_busyLock)
            {
                // The exception is thrown before _busy is set, so the call that holds the flag
                // keeps it.
                if (_busy)
                    throw new WarningException(Localizer.MailManager_WarningBusy);
                _busy = true;
            }
            try
            {
                var paths = new CollectList();
                foreach (var link in links)
                {
                    paths.Add(link);
                }

                res = _CollectHeaders(paths, to);
            }
            finally
            {
                _busy = false;
            }

            return res;
        }

        public static long CollectHeaders(IEnumerable<string> paths, ICollection<MailHeader> to)
        {
            long res = 0;
            lock (_busyLock)
            {
                if (_busy)
                    throw new WarningException(Localizer.MailManager_WarningBusy);
                _busy = true;
            }
            try
            {
                var collectPaths = new CollectList();
                foreach (string path in paths)
                {
                    collectPaths.Add(path);
                }

                res = _CollectHeaders(collectPaths, to);
            }
            finally
            {
                _busy = false;
            }

            return res;
        }

        /// <summary>
        /// Splits at "::" and "|": "store.pst::/Inbox|x" gives start 9, end 17 and length 17 - 11 =
        /// 6, so the result is ("store.pst", "/Inbox"). A path without "::" is returned whole as
        /// the file part, with "/" as the folder.
        /// </summary>
        private static Tuple<string, string> MVCOMPathToFilePathAndMailFolderPath(string mvCOMPath)
        {
            int folderPathStart = mvCOMPath.IndexOf("::");
            int folderPathEnd = mvCOMPath.IndexOf("|");
            int folderPathLength = (folderPathEnd <= 0 ? mvCOMPath.Length : folderPathEnd) - (folderPathStart + 2);
            Tuple<string, string> res = new Tuple<string, string>(
                mvCOMPath.Substring(0, folderPathStart <= 0 ? mvCOMPath.Length : folderPathStart),
                folderPathStart <= 0 ? "/" : mvCOMPath.Substring(folderPathStart + 2, folderPathLength));
            return res;
        }

        private static long _CollectHeaders(CollectList clist, ICollection<MailHeader> to)
        {
            long res = 0;

            foreach (var entry in clist)
            {
                var info = MVCOMPathToFilePathAndMailFolderPath(entry.Path);
                // An entry with at least one entry ID reads just those messages; an entry with no
                // IDs reads the whole folder.
                if (entry.Entries != null && entry.Entries.GetLength(0) > 0)
                {
                    foreach (var entryId in entry.Entries)
                    {
                        var msg = MailReaderManager.Instance.ReadMessage(info.Item1, entryId);
                        // The header is wrapped with the entry's full path.
                        to.Add(MessageToMailHeader.Wrap(msg, entry.Path));
                        res++;
                    }
                }
                else
                {
                    // The folder is looked up by the folder part of the path, and all its messages
                    // are then read from the file part.
                    var folder = MailReaderManager.Instance.GetFolder(info.Item1, info.Item2);
                    foreach (var msg in MailReaderManager.Instance.ReadMessages(info.Item1, folder, true, false))
                    {
                        // Here the header is wrapped with the file part of the path.
                        to.Add(MessageToMailHeader.Wrap(msg, info.Item1));
                        res++;
                    }
                }
            }

            return res;
        }
    }
}
