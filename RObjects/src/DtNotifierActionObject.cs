using System;

namespace RObjects
{
    /// <summary>
    /// Passed by reference, so SetMessage runs in the process that hosts it.
    /// </summary>
    public class DtNotifierActionObject : MarshalByRefObject
    {
        public DtNotifierActionObject()
        {
        }

        public void SetMessage(String message)
        {
            DtNotifierCache.GetInstance().MessageData = message;
        }
    }
}
