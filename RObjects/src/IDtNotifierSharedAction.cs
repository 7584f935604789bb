namespace RObjects
{
    /// <summary>
    /// The host implements this to receive messages forwarded by DtNotifierCache.
    /// </summary>
    public interface IDtNotifierSharedAction
    {
        void RemoteMessage(string message);
    }
}
