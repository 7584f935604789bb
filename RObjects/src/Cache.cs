using System;
using System.Collections.Generic;

namespace RObjects
{
    public class Cache
    {
        private static Cache thisInstance;
        public static IServiceSharedAction svcAction;

        private Cache() { }

        /// <summary>
        /// Must run before any remote call reaches ResultData or MessageData. Otherwise the setters
        /// throw NullReferenceException.
        /// </summary>
        public static void Attach(IServiceSharedAction serviceAction)
        {
            svcAction = serviceAction;
        }
        public static Cache GetInstance()
        {
            if (thisInstance == null)
            {
                thisInstance = new Cache();
            }
            return thisInstance;
        }

        /// <summary>
        /// Write-only: nothing is stored, and each value goes straight to the attached action.
        /// </summary>
        public List<LicInfo> ResultData
        {
            set
            {
                svcAction.LicenseResult(value);
            }
        }

        public String MessageData
        {
            set
            {
                svcAction.RemoteMessage(value);
            }
        }            
    }
}
