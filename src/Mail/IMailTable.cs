using System.Collections;
using System.Collections.Generic;

namespace Zaltenor.Mail
{
    /// <summary>
    /// A collection of mail headers, typed and untyped.
    /// </summary>
    public interface IMailTable : ICollection<MailHeader>, ICollection
    {
    }
}
