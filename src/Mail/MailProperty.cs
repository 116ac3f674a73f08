/*
 * Plain data record of one mail property: an integer MAPI tag, its own id, a parent id, and a
 * string name and value. The parameterless constructor starts with tag 0, both ids at -1 and empty
 * strings.
 */
#region Using directives


#endregion


namespace Zaltenor.Mail
{
    public class MailProperty
    {
        public int MAPITag;
        public int Id;
        public int ParentId;
        public string Name;
        public string Value;

        public MailProperty()
        {
            MAPITag = 0;
            Id = -1;
            ParentId = -1;
            Name = string.Empty;
            Value = string.Empty;
        }

        public MailProperty(int id, int parentId, int mapiTag, string name, string value)
        {
            MAPITag = mapiTag;
            Id = id;
            ParentId = parentId;
            Name = name;
            Value = value;
        }

    }


}
