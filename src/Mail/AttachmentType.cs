/*
 * Names four attachment kinds: embedded, data, message and OLE.
 */
namespace Zaltenor.Mail
{
    public enum AttachmentType
    {
        Embedded,
        Data,
        Message,
        OLE
    }
}
