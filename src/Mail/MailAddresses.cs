/*
 * A list of MailAddress that joins its entries into display text, name lists, address lists, and a
 * "|"-separated cache string that UnpackFromString splits back.
 */
using System;
using System.Collections.Generic;

namespace Zaltenor.Mail
{
    public class MailAddresses: List<MailAddress>
    {
        public override string ToString()
        {
            string retVal = "";
            foreach (MailAddress address in this)
            {
                // The separator depends on retVal being non-empty, not on position, so entries
                // whose text is empty and come before the first non-empty one leave no trace.
                if (!string.IsNullOrEmpty(retVal))
                    retVal += "; ";
                retVal += address.ToString();
            }

            return retVal;
        }

        public string PackNamesToString(string delimiter = "+")
        {
            string retVal = "";
            foreach (MailAddress address in this)
            {
                if (!string.IsNullOrEmpty(retVal))
                    retVal += delimiter;
                retVal += address.Name;
            }

            return retVal;
        }

        public string PackAddressesToString(string delimiter = "+")
        {
            string retVal = "";
            foreach (MailAddress address in this)
            {
                if (!string.IsNullOrEmpty(retVal))
                    retVal += delimiter;
                // Non-SMTP or empty addresses add no text, but the delimiter is still added once
                // text exists, e.g. SMTP "a", then EX, then SMTP "b" gives "a++b".
                if (MailAddressType.SMTP == address.Type && !string.IsNullOrEmpty(address.Address))
                    retVal += address.Address;
            }

            return retVal;
        }

        // used by cache
        public string PackToString()
        {
            string retVal = "";
            foreach (MailAddress address in this)
            {
                if (!string.IsNullOrEmpty(retVal))
                    retVal += "|";
                retVal += address.PackToString();
            }

            return retVal;
        }

        // used by cache
        public static MailAddresses UnpackFromString(string addresses)
        {
            MailAddresses retVal = new MailAddresses();

            // Each "|" piece is unpacked on its own, and pieces without three comma fields are
            // dropped, so an empty string gives an empty list.
            string[] arr = addresses.Split(new char[] { '|' });
            foreach (string addr in arr)
            {
                MailAddress mailAddress = MailAddress.UnpackFromString(addr);
                if (mailAddress != null)
                    retVal.Add(mailAddress);
            }

            return retVal;
        }
    }
}
