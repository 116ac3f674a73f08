using System;
using System.Collections.Generic;
using Zaltenor.Mail;
using Zaltenor.MV.Mail;

/// <summary>
/// Collects the headers of a mail file, prints a line per header (subject, from, sent time), writes
/// the first message's page and prints the page's path.
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        if (args.Length != 1)
        {
            Console.Error.WriteLine("usage: mono Example.exe MAILFILE");
            return 2;
        }

        const string dateFormat = "yyyy-MM-dd HH:mm";
        var headers = new List<MailHeader>();
        MailManagerReplacementHelper.CollectHeaders(new[] { args[0] }, headers);
        foreach (MailHeader header in headers)
            Console.WriteLine("{0} | {1} | {2}", header.Subject, header.From,
                header.HasSubmitTime ? header.SubmitTime.ToString(dateFormat) : string.Empty);

        if (headers.Count > 0)
            Console.WriteLine(MailHTMLFormatter.FormatMessage(new MessageMailItem(headers[0]), false, dateFormat, null));
        return 0;
    }
}
