/*
 * Shows a mail header as rows of caption labels beside value labels. Setting Header fills the
 * value labels through _Deploy, or blanks them through _Clear when the new value is null. Caption
 * texts come from Localizer in _Localize, which runs once in the constructor and again on every
 * LocalizerContext EventUpdate. InitializeComponent has to run before _Localize, since that method
 * writes to labels it creates. Dispose detaches the update handler.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;

namespace Zaltenor.Mail.Controls
{
    public class HeaderInfoControl : UserControl
    {
        /// <summary>
        /// Backs Header; assigning this field directly skips the label refresh that the setter
        /// performs.
        /// </summary>
        internal MailHeader _header;
        /// <summary>
        /// Format string handed to ToString of the delivery and submit times in _Deploy.
        /// </summary>
        private string dateFormat;
        private IContainer components;
        private Label labelSubject;
        private Label labelSubjectInfo;
        private Label labelFromInfo;
        private Label labelFrom;
        private Label labelToInfo;
        private Label labelTo;
        private Label labelCcInfo;
        private Label labelCc;
        private Label labelBCcInfo;
        private Label labelBCc;
        private Label labelDeliveryTimeInfo;
        private Label labelDeliveryTime;
        private Label labelSubmitTimeInfo;
        private Label labelSubmitTime;
        private Label labelInternalPathInfo;
        private Label labelInternalPath;
        #region Constructor
        public HeaderInfoControl(string dateFormat)
            : base()
        {
            this.dateFormat = dateFormat;
            this.InitializeComponent();
            this._Localize();
            // Keeps the captions in step with later language changes without recreating the
            // control.
            Zaltenor.Toys.LocalizerContext.EventUpdate += new EventHandler(_LocalizerContext_EventUpdate);
        }
        #endregion
        #region Public Properties
        public MailHeader Header
        {
            get
            {
                return _header;
            }
            set
            {
                _header = value;
                // A null header blanks every value label instead of leaving the previous message's
                // values on screen.
                if (_header != null)
                    _Deploy();
                else
                    _Clear();
            }
        }
        #endregion
        #region Internal Procedures
        internal void _Localize()
        {
            this.labelSubject.Text = Localizer.Control_HeaderInfo_Subject;
            this.labelFrom.Text = Localizer.Control_HeaderInfo_From;
            this.labelTo.Text = Localizer.Control_HeaderInfo_To;
            this.labelCc.Text = Localizer.Control_HeaderInfo_CC;
            this.labelBCc.Text = Localizer.Control_HeaderInfo_BCC;
            this.labelInternalPath.Text = Localizer.Control_HeaderInfo_InternalPath;
            this.labelDeliveryTime.Text = Localizer.Control_HeaderInfo_DeliveryTime;
            this.labelSubmitTime.Text = Localizer.Control_HeaderInfo_SubmitTime;
        }
        internal void _Deploy()
        {
            string subject = this.Header.Subject;
            // A null From, To, CC, BCC or InternalPath becomes an empty string before display.
            string from = this.Header.From != null ? this.Header.From.ToString() : string.Empty;
            string to = this.Header.To != null ? this.Header.To.ToString() : string.Empty;
            string cc = this.Header.CC != null ? this.Header.CC.ToString() : string.Empty;
            string bcc = this.Header.BCC != null ? this.Header.BCC.ToString() : string.Empty;
            string internalPath = this.Header.InternalPath != null ? this.Header.InternalPath : string.Empty;
            // A time is formatted only when its Has flag is set; otherwise its label is emptied,
            // so an unset time is never shown.
            if (this.Header.HasDeliveryTime)
                this.labelDeliveryTimeInfo.Text = this.Header.DeliveryTime.ToString(dateFormat);
            else
                this.labelDeliveryTimeInfo.Text = string.Empty;
            if (this.Header.HasSubmitTime)
                this.labelSubmitTimeInfo.Text = this.Header.SubmitTime.ToString(dateFormat);
            else
                this.labelSubmitTimeInfo.Text = string.Empty;
            // Only the value labels go through Helper.WrapString; captions are set as plain text.
            this.labelSubjectInfo.Text = Helper.WrapString(subject);
            this.labelFromInfo.Text = Helper.WrapString(from);
            this.labelToInfo.Text = Helper.WrapString(to);
            this.labelCcInfo.Text = Helper.WrapString(cc);
            this.labelBCcInfo.Text = Helper.WrapString(bcc);
            this.labelInternalPathInfo.Text = Helper.WrapString(internalPath);
        }
        /// <summary>
        /// Resets the eight value labels; caption labels keep their localized text.
        /// </summary>
        internal void _Clear()
        {
            this.labelSubjectInfo.Text = string.Empty;
            this.labelFromInfo.Text = string.Empty;
            this.labelToInfo.Text = string.Empty;
            this.labelCcInfo.Text = string.Empty;
            this.labelBCcInfo.Text = string.Empty;
            this.labelInternalPathInfo.Text = string.Empty;
            this.labelDeliveryTimeInfo.Text = string.Empty;
            this.labelSubmitTimeInfo.Text = string.Empty;
        }
        #endregion
        #region Internal Events
        internal void _LocalizerContext_EventUpdate(object sender, EventArgs e)
        {
            this._Localize();
        }
        /// <summary>
        /// Bolds the subject on Load; the new Font is built from the label's current font, so
        /// family and size carry over.
        /// </summary>
        private void HeaderInfoControl_Load(object sender, EventArgs e)
        {
            this.labelSubjectInfo.Font = new Font(this.labelSubjectInfo.Font, FontStyle.Bold);
        }
        #endregion
        #region Component Designer
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();
            // Runs only when disposing is true; the removal matches the constructor's subscription
            // because delegates compare equal by target and method.
            if (disposing)
                Zaltenor.Toys.LocalizerContext.EventUpdate -= new EventHandler(_LocalizerContext_EventUpdate);
            base.Dispose(disposing);
        }
        /// <summary>
        /// Captions sit at x 3, 100 px wide and right-aligned; values start at x 109 and are
        /// anchored left and right, so they stretch with the control. _Localize replaces the
        /// caption placeholders such as _Subject:, and _Deploy or _Clear overwrite the value
        /// placeholders.
        /// </summary>
        private void InitializeComponent()
        {
            this.labelSubject = new Label();
            this.labelSubjectInfo = new Label();
            this.labelFromInfo = new Label();
            this.labelFrom = new Label();
            this.labelToInfo = new Label();
            this.labelTo = new Label();
            this.labelCcInfo = new Label();
            this.labelCc = new Label();
            this.labelBCcInfo = new Label();
            this.labelBCc = new Label();
            this.labelDeliveryTimeInfo = new Label();
            this.labelDeliveryTime = new Label();
            this.labelSubmitTimeInfo = new Label();
            this.labelSubmitTime = new Label();
            this.labelInternalPathInfo = new Label();
            this.labelInternalPath = new Label();
            this.SuspendLayout();
            // 
            // labelSubject
            // 
            this.labelSubject.AutoEllipsis = true;
            this.labelSubject.Location = new Point(3, 0);
            this.labelSubject.Name = "labelSubject";
            this.labelSubject.Size = new Size(100, 18);
            this.labelSubject.TabIndex = 0;
            this.labelSubject.Text = "_Subject:";
            this.labelSubject.TextAlign = ContentAlignment.MiddleRight;
            // 
            // labelSubjectInfo
            // 
            this.labelSubjectInfo.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.labelSubjectInfo.AutoEllipsis = true;
            this.labelSubjectInfo.Location = new Point(109, 3);
            this.labelSubjectInfo.Name = "labelSubjectInfo";
            this.labelSubjectInfo.Size = new Size(272, 13);
            this.labelSubjectInfo.TabIndex = 1;
            this.labelSubjectInfo.Text = "_SubjectInfo";
            // 
            // labelFromInfo
            // 
            this.labelFromInfo.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.labelFromInfo.AutoEllipsis = true;
            this.labelFromInfo.Location = new Point(109, 23);
            this.labelFromInfo.Name = "labelFromInfo";
            this.labelFromInfo.Size = new Size(272, 13);
            this.labelFromInfo.TabIndex = 3;
            this.labelFromInfo.Text = "_FromInfo";
            // 
            // labelFrom
            // 
            this.labelFrom.AutoEllipsis = true;
            this.labelFrom.Location = new Point(3, 23);
            this.labelFrom.Name = "labelFrom";
            this.labelFrom.Size = new Size(100, 13);
            this.labelFrom.TabIndex = 2;
            this.labelFrom.Text = "_From:";
            this.labelFrom.TextAlign = ContentAlignment.MiddleRight;
            // 
            // labelToInfo
            // 
            this.labelToInfo.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.labelToInfo.AutoEllipsis = true;
            this.labelToInfo.Location = new Point(109, 43);
            this.labelToInfo.Name = "labelToInfo";
            this.labelToInfo.Size = new Size(272, 13);
            this.labelToInfo.TabIndex = 5;
            this.labelToInfo.Text = "_ToInfo";
            // 
            // labelTo
            // 
            this.labelTo.AutoEllipsis = true;
            this.labelTo.Location = new Point(3, 43);
            this.labelTo.Name = "labelTo";
            this.labelTo.Size = new Size(100, 13);
            this.labelTo.TabIndex = 4;
            this.labelTo.Text = "_To:";
            this.labelTo.TextAlign = ContentAlignment.MiddleRight;
            // 
            // labelCcInfo
            // 
            this.labelCcInfo.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.labelCcInfo.AutoEllipsis = true;
            this.labelCcInfo.Location = new Point(109, 65);
            this.labelCcInfo.Name = "labelCcInfo";
            this.labelCcInfo.Size = new Size(272, 13);
            this.labelCcInfo.TabIndex = 7;
            this.labelCcInfo.Text = "_CcInfo";
            // 
            // labelCc
            // 
            this.labelCc.AutoEllipsis = true;
            this.labelCc.Location = new Point(3, 65);
            this.labelCc.Name = "labelCc";
            this.labelCc.Size = new Size(100, 13);
            this.labelCc.TabIndex = 6;
            this.labelCc.Text = "_Cc:";
            this.labelCc.TextAlign = ContentAlignment.MiddleRight;
            // 
            // labelBCcInfo
            // 
            this.labelBCcInfo.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.labelBCcInfo.AutoEllipsis = true;
            this.labelBCcInfo.Location = new Point(109, 87);
            this.labelBCcInfo.Name = "labelBCcInfo";
            this.labelBCcInfo.Size = new Size(272, 13);
            this.labelBCcInfo.TabIndex = 9;
            this.labelBCcInfo.Text = "_BCcInfo";
            // 
            // labelBCc
            // 
            this.labelBCc.AutoEllipsis = true;
            this.labelBCc.Location = new Point(3, 87);
            this.labelBCc.Name = "labelBCc";
            this.labelBCc.Size = new Size(100, 13);
            this.labelBCc.TabIndex = 8;
            this.labelBCc.Text = "_BCc:";
            this.labelBCc.TextAlign = ContentAlignment.MiddleRight;
            // 
            // labelDeliveryTimeInfo
            // 
            this.labelDeliveryTimeInfo.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.labelDeliveryTimeInfo.AutoEllipsis = true;
            this.labelDeliveryTimeInfo.Location = new Point(109, 109);
            this.labelDeliveryTimeInfo.Name = "labelDeliveryTimeInfo";
            this.labelDeliveryTimeInfo.Size = new Size(272, 13);
            this.labelDeliveryTimeInfo.TabIndex = 11;
            this.labelDeliveryTimeInfo.Text = "_DeliveryTimeInfo";
            // 
            // labelDeliveryTime
            // 
            this.labelDeliveryTime.AutoEllipsis = true;
            this.labelDeliveryTime.Location = new Point(3, 109);
            this.labelDeliveryTime.Name = "labelDeliveryTime";
            this.labelDeliveryTime.Size = new Size(100, 13);
            this.labelDeliveryTime.TabIndex = 10;
            this.labelDeliveryTime.Text = "_DeliveryTime:";
            this.labelDeliveryTime.TextAlign = ContentAlignment.MiddleRight;
            // 
            // labelSubmitTimeInfo
            // 
            this.labelSubmitTimeInfo.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.labelSubmitTimeInfo.AutoEllipsis = true;
            this.labelSubmitTimeInfo.Location = new Point(109, 131);
            this.labelSubmitTimeInfo.Name = "labelSubmitTimeInfo";
            this.labelSubmitTimeInfo.Size = new Size(272, 13);
            this.labelSubmitTimeInfo.TabIndex = 13;
            this.labelSubmitTimeInfo.Text = "_SubmitTimeInfo";
            // 
            // labelSubmitTime
            // 
            this.labelSubmitTime.AutoEllipsis = true;
            this.labelSubmitTime.Location = new Point(3, 131);
            this.labelSubmitTime.Name = "labelSubmitTime";
            this.labelSubmitTime.Size = new Size(100, 13);
            this.labelSubmitTime.TabIndex = 12;
            this.labelSubmitTime.Text = "_SubmitTime:";
            this.labelSubmitTime.TextAlign = ContentAlignment.MiddleRight;
            // 
            // labelInternalPathInfo
            // 
            this.labelInternalPathInfo.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.labelInternalPathInfo.AutoEllipsis = true;
            this.labelInternalPathInfo.Location = new Point(109, 153);
            this.labelInternalPathInfo.Name = "labelInternalPathInfo";
            this.labelInternalPathInfo.Size = new Size(272, 13);
            this.labelInternalPathInfo.TabIndex = 15;
            this.labelInternalPathInfo.Text = "_InternalPathInfo";
            // 
            // labelInternalPath
            // 
            this.labelInternalPath.AutoEllipsis = true;
            this.labelInternalPath.Location = new Point(3, 153);
            this.labelInternalPath.Name = "labelInternalPath";
            this.labelInternalPath.Size = new Size(100, 13);
            this.labelInternalPath.TabIndex = 14;
            this.labelInternalPath.Text = "_InternalPath:";
            this.labelInternalPath.TextAlign = ContentAlignment.MiddleRight;
            // 
            // HeaderInfoControl
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.Transparent;
            this.Controls.Add(this.labelInternalPathInfo);
            this.Controls.Add(this.labelInternalPath);
            this.Controls.Add(this.labelSubmitTimeInfo);
            this.Controls.Add(this.labelSubmitTime);
            this.Controls.Add(this.labelDeliveryTimeInfo);
            this.Controls.Add(this.labelDeliveryTime);
            this.Controls.Add(this.labelBCcInfo);
            this.Controls.Add(this.labelBCc);
            this.Controls.Add(this.labelCcInfo);
            this.Controls.Add(this.labelCc);
            this.Controls.Add(this.labelToInfo);
            this.Controls.Add(this.labelTo);
            this.Controls.Add(this.labelFromInfo);
            this.Controls.Add(this.labelFrom);
            this.Controls.Add(this.labelSubjectInfo);
            this.Controls.Add(this.labelSubject);
            this.MinimumSize = new Size(228, 172);
            this.Name = "HeaderInfoControl";
            this.Size = new Size(384, 172);
            this.Load += new EventHandler(this.HeaderInfoControl_Load);
            this.ResumeLayout(false);
        }
        #endregion
    }
}
