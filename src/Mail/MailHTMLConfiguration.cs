#region Using directives


#endregion


namespace Zaltenor.Mail
{
    /// <summary>
    /// Contains mail HTML configuration
    /// </summary>
    public class MailHTMLConfiguration
    {
        /// <summary>
        /// Instatiate new instance of this configuration
        /// </summary>
        public MailHTMLConfiguration()
        {
        }


        /// <summary>
        /// Enables clicking addresses to send mail to them
        /// </summary>
        public bool AddressesLinks;

        /// <summary>
        /// Specifies whether to include atachments tyle in mail HTML header
        /// </summary>
        public bool IncludeAttachments;

        /// <summary>
        /// Enables attachments icons to make user happier
        /// </summary>
        public bool AttachmentIcons;

        /// <summary>
        /// Enables clicking attachments in the SMTP header
        /// </summary>
        public bool AttachmentLinks;

        /// <summary>
        /// Make zero-length fields appear as empty fields
        /// </summary>
        public bool IncludeEmptyFields;

        /// <summary>
        /// Place blue bottom line
        /// </summary>
        public bool BottomLine;


        /// <summary>
        /// RGB background color => #RRGGBB
        /// </summary>
        public string BackgroundColor;
        /// <summary>
        /// RGB body color => #RRGGBB
        /// </summary>
        public string BodyColor;

        /// <summary>
        /// RGB subject color => #RRGGBB
        /// </summary>
        public string SubjectColor;

        /// <summary>
        /// RGB from color => #RRGGBB
        /// </summary>
        public string FromColor;

        /// <summary>
        /// RGB field name color => #RRGGBB
        /// </summary>
        public string FieldNameColor;

        /// <summary>
        /// RGB field value color => #RRGGBB
        /// </summary>
        public string FieldValueColor;

        /// <summary>
        /// RGB attachment color => #RRGGBB
        /// </summary>
        public string AttachmentTextColor;

        /// <summary>
        /// Link color
        /// </summary>
        public string LinkColor;

        /// <summary>
        /// RGB line color => #RRGGBB
        /// </summary>
        public string LineColor;

        /// <summary>
        /// Line style
        /// </summary>
        public string LineStyle;


        /// <summary>
        /// Whether configuration is for printing or for visisble area.
        /// </summary>
        public bool PrintableConf;

        /// <summary>
        /// Configuration for visible documents header.
        /// </summary>
        public static MailHTMLConfiguration Visible = new MailHTMLConfiguration
        {
            AddressesLinks = true,
            IncludeAttachments = true,
            AttachmentIcons = true,
            AttachmentLinks = true,
            IncludeEmptyFields = false,
            BottomLine = true,
            BackgroundColor = "white",
            BodyColor = "white",
            SubjectColor = "black",
            FromColor = "black",
            FieldNameColor = "#4971A6",
            FieldValueColor = "black",
            AttachmentTextColor = "black",
            LineColor = "#557EB4",
            LineStyle = "solid",
            LinkColor = "navy",
            PrintableConf = false
        };

        /// <summary>
        /// Configuration for printable documents header.
        /// </summary>
        public static MailHTMLConfiguration Printable = new MailHTMLConfiguration
        {
            AddressesLinks = false,
            IncludeAttachments = true,
            AttachmentIcons = false,
            AttachmentLinks = false,
            IncludeEmptyFields = false,
            BottomLine = true,
            BackgroundColor = "white",
            BodyColor = "#FFFFFF",
            SubjectColor = "black",
            FromColor = "black",
            FieldNameColor = "black",
            FieldValueColor = "black",
            AttachmentTextColor = "black",
            LineColor = "#A0A0A0",
            LineStyle = "solid",
            LinkColor = "black",
            PrintableConf = true
        };
    }
}
