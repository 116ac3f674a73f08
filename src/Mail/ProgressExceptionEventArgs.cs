/*
 * Event data pairing a path with an exception. Both are set by the constructor and exposed
 * read-only, while Canceled starts false and is the only member that can be changed afterwards.
 */
#region Using directives

using System;

#endregion


namespace Zaltenor.Mail
{

    public class ProgressExceptionEventArgs : EventArgs
    {
        #region Private Fields

        private string _path;
        private Exception _exception;
        private bool _canceled;

        #endregion


        #region Constructor

        public ProgressExceptionEventArgs(string path, Exception e)
        {
            _path = path;
            _exception = e;

        }

        #endregion

        #region Public Properties

        public string Path
        {
            get { return _path; }
        }

        public Exception Exception
        {
            get { return _exception; }
        }

        public bool Canceled
        {
            get { return _canceled; }
            set { _canceled = value; }
        }

        #endregion
    }

}
