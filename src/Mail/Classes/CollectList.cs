using System;
using System.Collections.Generic;
using System.Collections;

namespace Zaltenor.Mail.Classes
{
    /// <summary>
    /// Gathers files and single entries to load, grouped by source path. Count is the number of
    /// e-mails known in advance, not the number of paths.
    /// </summary>
    public class CollectList : IEnumerable<CollectPath>
    {
        #region Constants
        /// <summary>Amount of emails that could be in the PST file</summary>
        /// <remarks>Empty entryId means 'all' to be loaded</remarks>
        public const Int64 EmailInPST = 0;
        #endregion
        #region Constructor
        /// <summary>Constructor</summary>
        public CollectList()
            : base()
        {
        }
        #endregion
        #region Public Procedures
        /// <summary>
        /// Paths are not checked for duplicates, so adding the same path twice gives two items. A
        /// container adds 0 because its size is unknown. For example, one PST and two EML files
        /// give Count 2.
        /// </summary>
        public void Add(string path)
        {
            _col.Add(new CollectPath(path));
            /* it doesn't know exactly how many emails in PST file
             * so it adds 0
             * because 0 means that ProgressLoading class will compare all found emails with use Emails
             * in LoadMany procedure
             */
            if (Helper.IsMailContainer(path))
                _count += CollectList.EmailInPST;
            else
                ++_count;
        }
        /// <summary>Provides links for loading permorformance</summary>
        public void Add(MailLink link)
        {
            // Links with the same source path merge into one CollectPath. The match uses
            // case-sensitive string equality. A path that already loads the whole file keeps
            // doing so.
            CollectPath collectPath = this.FindPath(link.SourcePath);
            if (collectPath == null)
                _col.Add(new CollectPath(link.SourcePath, link.EntryId));
            else if (!collectPath.LoadAll)
                collectPath.AddEntry(link.EntryId);
            /* it doesn't know exactly how many emails in PST file
             * so it adds 0
             * because 0 means that ProgressLoading class will compare all found emails with use Emails
             * in LoadMany procedure
             */
            if (link.SourceFormat != MailFileFormat.PST)
            {
                ++_count;
                return;
            }
            if (!string.IsNullOrEmpty(link.EntryId))
            {
                ++_count;
                return;
            }
            _count += CollectList.EmailInPST;
        }
        /// <summary>Clears content</summary>
        public void Clear()
        {
            _col.Clear();
            _count = 0;
        }
        /// <summary>Count of emails for loading</summary>
        public Int64 Count
        {
            get
            {
                return _count;
            }
        }
        /// <summary>
        /// Returns the first item whose Path is exactly equal, or null.
        /// </summary>
        public CollectPath FindPath(string path)
        {
            CollectPath collectPath = null;
            foreach (CollectPath p in _col)
                if (p.Path == path)
                {
                    collectPath = p;
                    break;
                }
            return collectPath;
        }
        public IEnumerator<CollectPath> GetEnumerator()
        {
            return _col.GetEnumerator();
        }
        IEnumerator IEnumerable.GetEnumerator()
        {
            return _col.GetEnumerator();
        }
        #endregion
        #region Internal variables
        private Int64 _count;
        #endregion
        #region Internal Properties
        private List<CollectPath> _col = new List<CollectPath>();
        #endregion
    }

    /// <summary>
    /// A source path plus an optional entry list. A null list means the whole file is loaded.
    /// </summary>
    public class CollectPath
    {
        #region Constructor
        public CollectPath(string path)
            : base()
        {
            _path = path;
        }
        public CollectPath(string path, string entry)
            : base()
        {
            _path = path;
            // An empty entry leaves the list null, so LoadAll is true.
            if (!string.IsNullOrEmpty(entry))
                this.AddEntry(entry);
        }
        #endregion
        public string Path
        {
            get
            {
                return _path;
            }
        }
        public string[] Entries
        {
            get
            {
                // Returns a copy, or null when LoadAll is set.
                return _entries != null ? _entries.ToArray() : null;
            }
        }
        public bool LoadAll
        {
            get
            {
                return _entries == null;
            }
        }
        public void AddEntry(string entry)
        {
            // An empty entry discards all earlier entries and switches to LoadAll. A later
            // non-empty entry starts a new list, and LoadAll becomes false again.
            if (string.IsNullOrEmpty(entry))
                _entries = null;
            else
            {
                if (_entries == null)
                    _entries = new List<string>();
                _entries.Add(entry);
            }
        }
        private string _path;
        private List<string> _entries;
    }
}
