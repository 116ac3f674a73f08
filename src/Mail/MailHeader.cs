#region Using directives

using System;
using System.Xml;
using System.Runtime.Remoting;
using Zaltenor.Toys;
using Zaltenor.MailDex.Lib.Messaging;
using Zaltenor.MailDex.Lib;

#endregion


namespace Zaltenor.Mail
{
    #region Lazy class

    /// <summary>
    /// The factory runs on the first read of Value, under a lock so that concurrent first readers
    /// call it once. If the factory throws, nothing is cached and the next read calls it again.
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
                // Once the value exists, reads skip the lock. The second check inside the lock
                // stops a thread that waited on the lock from creating the value again.
                if (!isValueCreated)
                {
                    lock (padlock)
                    {
                        if (!isValueCreated)
                        {
                            value = createValue();
                            // The flag is set only after the assignment, so a reader that sees it
                            // true also gets the value.
                            isValueCreated = true;
                        }
                    }
                }

                return value;
            }
        }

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
        /// This forces creation of the value, and it throws if the created value is null.
        /// </summary>
        public override string ToString()
        {
            return Value.ToString();
        }
    }
    #endregion

    /// <summary>
    /// Every overridden property calls CheckLoaded before reading or writing the base value, so
    /// loading happens once, on the first access of any of them.
    /// </summary>
    public class MailHeaderLazy : MailHeader
    {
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
        /// Setting this to true makes later property access skip loading. Setting it to false makes
        /// the next access load again.
        /// </summary>
        internal bool IsLoaded
        {
            get { return _loaded; }
            set { _loaded = value; }
        }

        #endregion


        #region Private Methods

        /// <summary>
        /// IsLoaded is set only after DoLoad returns. If DoLoad throws, the flag stays false and
        /// the next property access tries again.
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
        /// Values read from XML count as loaded, so later property access does not call DoLoad over
        /// them.
        /// </summary>
        public override void LoadFromXML(XmlReader reader)
        {
            base.LoadFromXML(reader);
            IsLoaded = true;
        }

        public override void SaveToXML(XmlWriter writer)
        {
            // Loading first means the XML is written from loaded values, not from the defaults.
            CheckLoaded();
            base.SaveToXML(writer);
        }

        #endregion

    }

}
