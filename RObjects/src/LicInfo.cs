using System;
using System.Collections.Generic;

namespace RObjects
{
    /// <summary>
    /// Serializable, so the list is copied by value to the receiver.
    /// </summary>
    [Serializable()]
    public class LicInfo
    {
        public LicInfo()
        {
        }

        public String swid;
        public string code;
        public string name;
        public string user;
        public int numberofclients;
        public Boolean timelimited;
        public String expires;
        public int daysleft;
        /// <summary>
        /// Starts empty rather than null.
        /// </summary>
        public List<AttributeInfo> attributes = new List<AttributeInfo>();
    }
}
