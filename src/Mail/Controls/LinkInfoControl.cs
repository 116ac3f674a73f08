/*
 * Shows where a mail link points: its source path, entry id, file format and file size on disk.
 * Setting Link fills the value labels through _Deploy, or blanks them through _Clear when set to
 * null. Caption texts come from Localizer and are set again on each LocalizerContext EventUpdate
 * until Dispose removes the handler.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.IO;

namespace Zaltenor.Mail.Controls
{
    public class LinkInfoControl : UserControl
    {
        /// <summary>
        /// Backs Link; writing it directly skips the label refresh.
        /// </summary>
        internal MailLink _link;
        private IContainer components;
        private Label labelPath;
        private Label labelPathInfo;
        private Label labelEntryIdInfo;
        private Label labelEntryId;
        private Label labelFormatInfo;
        private Label labelFormat;
        private Label labelFileSizeInfo;
        private Label labelFileSize;
        #region Constructor
        public LinkInfoControl()
            : base()
        {
            this.InitializeComponent();
            this._Localize();
            // The handler goes on a static event, so that event keeps a reference to this control
            // until Dispose removes it.
            Zaltenor.Toys.LocalizerContext.EventUpdate += new EventHandler(_LocalizerContext_EventUpdate);
        }
        #endregion
        #region Public Properties
        public MailLink Link
        {
            get
            {
                return _link;
            }
            set
            {
                _link = value;
                if (_link != null)
                    _Deploy();
                else
                    _Clear();
            }
        }
        #endregion
        #region Internal Procedures
        internal void _Localize()
        {
            this.labelPath.Text = Localizer.Control_LinkInfo_Path;
            this.labelEntryId.Text = Localizer.Control_LinkInfo_EntryId;
            this.labelFormat.Text = Localizer.Control_LinkInfo_Format;
            this.labelFileSize.Text = Localizer.Control_LinkInfo_FileSize;
        }
        internal void _Deploy()
        {
            this.labelPathInfo.Text = this.Link.SourcePath;
            this.labelEntryIdInfo.Text = this.Link.EntryId;
            // An .mht extension in any letter case overrides SourceFormat: for a path ending in
            // Mail.MHT, GetExtension gives .MHT, which is lowered to .mht, so the label reads MHT.
            if (Path.GetExtension(this.Link.SourcePath).ToLower() == ".mht")
                this.labelFormatInfo.Text = MailFileFormat.MHT.ToString();
            else
                this.labelFormatInfo.Text = this.Link.SourceFormat.ToString();
            // The size comes from opening the file; any exception, such as a missing or locked
            // file, empties the label instead of escaping _Deploy.
            try
            {
                // N00 gives group separators and no decimals, so 1234567 shows as 1,234,567 under
                // an en-US culture, followed by the localized bytes word; the using block closes
                // the file straight away.
                using (FileStream fileStream = File.OpenRead(this.Link.SourcePath))
                    this.labelFileSizeInfo.Text = fileStream.Length.ToString("N00") + " " + Zaltenor.Toys.Localizer.Bytes;
            }
            catch
            {
                this.labelFileSizeInfo.Text = string.Empty;
            }
        }
        internal void _Clear()
        {
            this.labelPathInfo.Text = string.Empty;
            this.labelEntryIdInfo.Text = string.Empty;
            this.labelFormatInfo.Text = string.Empty;
            this.labelFileSizeInfo.Text = string.Empty;
        }
        #endregion
        #region Internal Events
        internal void _LocalizerContext_EventUpdate(object sender, EventArgs e)
        {
            this._Localize();
        }
        #endregion
        #region Component Designer
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();
            // Unsubscribes only when disposing is true.
            if (disposing)
                Zaltenor.Toys.LocalizerContext.EventUpdate -= new EventHandler(_LocalizerContext_EventUpdate);
            base.Dispose(disposing);
        }
        /// <summary>
        /// Four rows laid out like the header control: captions at x 3, and values at x 109
        /// anchored to stretch with the width.
        /// </summary>
        private void InitializeComponent()
        {
            this.labelPath = new Label();
            this.labelPathInfo = new Label();
            this.labelEntryIdInfo = new Label();
            this.labelEntryId = new Label();
            this.labelFormatInfo = new Label();
            this.labelFormat = new Label();
            this.labelFileSizeInfo = new Label();
            this.labelFileSize = new Label();
            this.SuspendLayout();
            // 
            // labelPath
            // 
            this.labelPath.Location = new Point(3, 0);
            this.labelPath.Name = "labelPath";
            this.labelPath.Size = new Size(100, 18);
            this.labelPath.TabIndex = 0;
            this.labelPath.Text = "_Path:";
            this.labelPath.TextAlign = ContentAlignment.MiddleRight;
            // 
            // labelPathInfo
            // 
            this.labelPathInfo.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.labelPathInfo.AutoEllipsis = true;
            this.labelPathInfo.Location = new Point(109, 3);
            this.labelPathInfo.Name = "labelPathInfo";
            this.labelPathInfo.Size = new Size(265, 13);
            this.labelPathInfo.TabIndex = 1;
            this.labelPathInfo.Text = "_PathInfo";
            // 
            // labelEntryIdInfo
            // 
            this.labelEntryIdInfo.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.labelEntryIdInfo.AutoEllipsis = true;
            this.labelEntryIdInfo.Location = new Point(109, 23);
            this.labelEntryIdInfo.Name = "labelEntryIdInfo";
            this.labelEntryIdInfo.Size = new Size(265, 13);
            this.labelEntryIdInfo.TabIndex = 3;
            this.labelEntryIdInfo.Text = "_EntryIdInfo";
            // 
            // labelEntryId
            // 
            this.labelEntryId.Location = new Point(3, 23);
            this.labelEntryId.Name = "labelEntryId";
            this.labelEntryId.Size = new Size(100, 13);
            this.labelEntryId.TabIndex = 2;
            this.labelEntryId.Text = "_EntryId:";
            this.labelEntryId.TextAlign = ContentAlignment.MiddleRight;
            // 
            // labelFormatInfo
            // 
            this.labelFormatInfo.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.labelFormatInfo.AutoEllipsis = true;
            this.labelFormatInfo.Location = new Point(109, 43);
            this.labelFormatInfo.Name = "labelFormatInfo";
            this.labelFormatInfo.Size = new Size(265, 13);
            this.labelFormatInfo.TabIndex = 5;
            this.labelFormatInfo.Text = "_FormatInfo";
            // 
            // labelFormat
            // 
            this.labelFormat.Location = new Point(3, 43);
            this.labelFormat.Name = "labelFormat";
            this.labelFormat.Size = new Size(100, 13);
            this.labelFormat.TabIndex = 4;
            this.labelFormat.Text = "_Format:";
            this.labelFormat.TextAlign = ContentAlignment.MiddleRight;
            // 
            // labelFileSizeInfo
            // 
            this.labelFileSizeInfo.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.labelFileSizeInfo.AutoEllipsis = true;
            this.labelFileSizeInfo.Location = new Point(109, 65);
            this.labelFileSizeInfo.Name = "labelFileSizeInfo";
            this.labelFileSizeInfo.Size = new Size(265, 13);
            this.labelFileSizeInfo.TabIndex = 7;
            this.labelFileSizeInfo.Text = "_FileSizeInfo";
            // 
            // labelFileSize
            // 
            this.labelFileSize.Location = new Point(3, 65);
            this.labelFileSize.Name = "labelFileSize";
            this.labelFileSize.Size = new Size(100, 13);
            this.labelFileSize.TabIndex = 6;
            this.labelFileSize.Text = "_FileSize:";
            this.labelFileSize.TextAlign = ContentAlignment.MiddleRight;
            // 
            // LinkInfoControl
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.Transparent;
            this.Controls.Add(this.labelFileSizeInfo);
            this.Controls.Add(this.labelFileSize);
            this.Controls.Add(this.labelFormatInfo);
            this.Controls.Add(this.labelFormat);
            this.Controls.Add(this.labelEntryIdInfo);
            this.Controls.Add(this.labelEntryId);
            this.Controls.Add(this.labelPathInfo);
            this.Controls.Add(this.labelPath);
            this.MinimumSize = new Size(228, 84);
            this.Name = "LinkInfoControl";
            this.Size = new Size(377, 84);
            this.ResumeLayout(false);
        }
        #endregion
    }
}
