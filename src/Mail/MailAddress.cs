/*
 * Holds a name, an address and a type. It formats them for display and packs them into a
 * "name,address,type" string that UnpackFromString reverses.
 */
using System;

namespace Zaltenor.Mail
{
    public class MailAddress
    {
        private string _name;
        private string _address;
        private MailAddressType _type;

        public MailAddress()
        {
            _name = null;
            _address = null;
            _type = MailAddressType.SMTP;
        }

        public MailAddress(string name, string address, MailAddressType type)
        {
            _name = name;
            _address = address;
            _type = type;
        }

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public string Address
        {
            get { return _address; }
            set { _address = value; }
        }

        public MailAddressType Type
        {
            get { return _type; }
            set { _type = value; }
        }

        // used by UI: exipiting code expects this display pattern, don't add any delimiters there!!!
        public override string ToString()
        {
            string retVal;

            // A missing name, or a name equal to the address, shows only the address, which may be
            // null. Otherwise the name is shown, with " <address>" appended only for a non-empty
            // SMTP address, e.g. ("Ann", "a1", SMTP) gives "Ann <a1>".
            if (string.IsNullOrEmpty(_name) || string.Compare(_name, _address) == 0)
                retVal = _address;
            else
            {
                retVal = _name;
                if (MailAddressType.SMTP == this.Type && !string.IsNullOrEmpty(_address))
                    retVal += " <" + _address + ">";
            }
            return retVal;
        }

        public static string PackToString(string name, string address, MailAddressType type)
        {
            // Only an SMTP type keeps its address; any other type writes an empty middle field,
            // e.g. "Ann" typed EX packs to "Ann,,EX" and unpacks with an empty address.
            if (MailAddressType.SMTP == type && !string.IsNullOrEmpty(address))
                return name + "," + address + "," + type.ToString();
            else
                return name + ",," + type.ToString();
        }

        public string PackToString()
        {
            return PackToString(this.Name, this.Address, this.Type);
        }

        public static MailAddress UnpackFromString(string address)
        {
            MailAddress retVal;

            string[] split = address.Split(new char[] { ',' });
            // Exactly three fields are required; any other count, including one raised by a comma
            // inside the name, gives null.
            if (split.Length != 3)
                retVal = null;
            else
            {
                MailAddressType type = MailAddressType.SMTP;
                try
                {
                    // A type name that does not parse is ignored, and the type stays SMTP.
                    type = (MailAddressType)Enum.Parse(typeof(MailAddressType), split[2]);
                }
                catch { }

                retVal = new MailAddress(split[0], split[1], type);
            }

            return retVal;
        }
    }
}
