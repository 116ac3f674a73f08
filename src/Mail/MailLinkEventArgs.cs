/*
 * Event argument types that carry either one MailLink, or an array of links plus a Recursive flag,
 * to handlers.
 */
using Zaltenor.Mail;

namespace Zaltenor.Mail
{
    public class MailLinkEventArgs : System.EventArgs
    {
        internal MailLink _link;

        public MailLinkEventArgs(MailLink link)
        {
            this._link = link;
        }

        public MailLink Link
        {
            get { return _link; }
        }
    }

    public class MultiMailLinkEventArgs : System.EventArgs
    {
        internal MailLink[] _links;

        internal bool _recursive;

        /// <summary>
        /// A single link is wrapped in a one-element array, so Links is an array for both
        /// constructors; Recursive defaults to false.
        /// </summary>
        public MultiMailLinkEventArgs(MailLink link, bool recursive = false)
        {
            this._links = new MailLink[] { link };
            this._recursive = recursive;
        }

        public MultiMailLinkEventArgs(MailLink[] links, bool recursive = false)
        {
            // Stores the caller's array reference itself, so later changes to that array show
            // through Links.
            this._links = links;
            this._recursive = recursive;
        }

        public MailLink[] Links
        {
            get { return this._links; }
        }

        public bool Recursive
        {
            get { return this._recursive; }
        }

    }
}
