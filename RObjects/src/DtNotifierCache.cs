using System;

namespace RObjects
{
    public class DtNotifierCache
    {
        private static DtNotifierCache thisInstance;
        public static IDtNotifierSharedAction svcAction;

        private DtNotifierCache() { }

        /// <summary>
        /// Call before any message arrives. A later call replaces the earlier action.
        /// </summary>
        public static void Attach(IDtNotifierSharedAction serviceAction)
        {
            svcAction = serviceAction;
        }
        public static DtNotifierCache GetInstance()
        {
            if (thisInstance == null)
            {
                thisInstance = new DtNotifierCache();
            }
            return thisInstance;
        }          

        /// <summary>
        /// Nothing is kept. Each value, even null, is forwarded at once.
        /// </summary>
        public String MessageData
        {
            set
            {
                svcAction.RemoteMessage(value);
            }
        }
    }
}
