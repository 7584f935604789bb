using System;
using System.Collections.Generic;

namespace RObjects
{
    public class RemoteActionObject : MarshalByRefObject
    {
        public RemoteActionObject()
        {
        }

        /// <summary>
        /// Throws if Cache.Attach has not been called yet.
        /// </summary>
        public void SetLicenseResult(List<LicInfo> validLics)
        {
            Cache.GetInstance().ResultData = validLics;
        }

        public void SetMessage(String message)
        {
            Cache.GetInstance().MessageData = message;
        }
    }
}
