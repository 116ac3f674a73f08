namespace Zaltenor.Mail
{
    /// <summary>
    /// The names are packed into cache strings by MailAddress.PackToString.
    /// </summary>
    public enum MailAddressType
    {
        SMTP,
        EX
    }
}
