namespace Zaltenor.Mail
{
    /// <summary>
    /// The names are stored in XML and parsed from upper-cased file extensions, so they are part
    /// of the stored format. Unknown comes first, so a new MailLink reads Unknown.
    /// </summary>
    public enum MailFileFormat
    {
        Unknown,
        PST,
        OST,
        MSG,
        EML,
        EMLX,
        OLM,
        MBOX,
        TNEF,
        MHT,
        MHTML
    }
}
