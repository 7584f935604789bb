using System.Collections.Generic;

namespace RObjects
{
    public interface IServiceSharedAction
    {
        /// <summary>
        /// The list arrives unchecked and may be null or empty.
        /// </summary>
        void LicenseResult(List<LicInfo> validLics);
        void RemoteMessage(string message);
    }
}
