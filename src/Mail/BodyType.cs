
/*
 * Names three body formats: plain text, HTML and RTF.
 */
namespace Zaltenor.Mail
{
    public enum BodyType
    {
        Text,
        HTML,
        RTF,
    }
}
