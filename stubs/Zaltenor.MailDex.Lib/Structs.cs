// Stand-in for the maker's Zaltenor.MailDex.Lib: the MAPI values that the stand-in's messages carry.

namespace Zaltenor.MailDex.Lib.PST.Messaging
{
    /// <summary>How an attachment is held: Inline is a part shown in the body, found by its content id.</summary>
    public enum AttachMethod
    {
        ByValue,
        EmbeddedMessage,
        OLE,
        Inline
    }

    public enum BodyFormat
    {
        Unspecified,
        Text,
        HTML,
        RTF
    }
}

namespace Zaltenor.MailDex.Lib.PST.LTP.Structs
{
    /// <summary>
    /// The MAPI property tags (id and type) that the stand-in puts into Properties.
    /// </summary>
    public enum PropertyID
    {
        PR_MESSAGE_CLASS = 0x001A001F,
        PR_SUBJECT = 0x0037001F,
        PR_CLIENT_SUBMIT_TIME = 0x00390040,
        PR_RECIPIENT_TYPE = 0x0C150003,
        PR_SENDER_NAME = 0x0C1A001F,
        PR_SENDER_ADDRTYPE = 0x0C1E001F,
        PR_SENDER_EMAIL_ADDRESS = 0x0C1F001F,
        PR_DISPLAY_BCC = 0x0E02001F,
        PR_DISPLAY_CC = 0x0E03001F,
        PR_DISPLAY_TO = 0x0E04001F,
        PR_MESSAGE_DELIVERY_TIME = 0x0E060040,
        PR_MESSAGE_FLAGS = 0x0E070003,
        PR_MESSAGE_SIZE = 0x0E080003,
        PR_HASATTACH = 0x0E1B000B,
        PR_ATTACH_SIZE = 0x0E200003,
        PR_DISPLAY_NAME = 0x3001001F,
        PR_ADDRTYPE = 0x3002001F,
        PR_EMAIL_ADDRESS = 0x3003001F,
        PR_ATTACH_METHOD = 0x37050003,
        PR_ATTACH_LONG_FILENAME = 0x3707001F,
        PR_ATTACH_CONTENT_ID = 0x3712001F,
        PR_SMTP_ADDRESS = 0x39FE001F
    }
}
