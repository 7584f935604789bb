using System;

namespace RObjects
{
    /// <summary>
    /// Must stay serializable, since every LicInfo carries a list of these.
    /// </summary>
    [Serializable()]
    public class AttributeInfo
    {
        public AttributeInfo()
        {
        }
        public String name;
        public String value;
    }
}
