/*
 * Gathers two independent lists, mail headers and file paths, so both travel together as one
 * selection. Adds append without checking for duplicates, and IsEmpty is true only when both lists
 * are empty.
 */
using System.Collections.Generic;


namespace Zaltenor.Mail {
    public class ComplexMailCollection {
        private List<MailHeader> _inf = new List<MailHeader>();
        private List<string> _files = new List<string>();

        public bool IsEmpty {
            get { return _inf.Count == 0 && _files.Count == 0; }
        }

        /// <summary>
        /// Returns the live list rather than a copy, so callers that add or remove through it
        /// change this collection.
        /// </summary>
        public ICollection<string> PathList {
            get { return _files; }
        }

        public ICollection<MailHeader> HeaderList {
            get { return _inf; }
        }

        public void AddPath(string path) {
            _files.Add(path);
        }

        public void AddPath(ICollection<string> paths) {
            foreach (string item in paths) {
                AddPath(item);
            }
        }


        public void AddInfo(MailHeader info) {
            _inf.Add(info);
        }

        public void AddInfo(ICollection<MailHeader> infos) {
            foreach (MailHeader item in infos) {
                AddInfo(item);
            }
        }


        /// <summary>
        /// Appends to the target without clearing it. Passing this same instance throws, because
        /// adding grows the list being enumerated.
        /// </summary>
        public void CopyTo(ComplexMailCollection list) {
            list.AddInfo(HeaderList);
            list.AddPath(PathList);
        }

        public void CopyTo(ICollection<MailHeader> list) {
            foreach (MailHeader item in HeaderList) {
                list.Add(item);
            }
        }

        public void CopyTo(ICollection<string> list) {
            foreach (string item in PathList) {
                list.Add(item);
            }
        }

        public void Clear() {
            _files.Clear();
            _inf.Clear();
        }
    }
}
