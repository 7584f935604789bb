using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using RObjects;

namespace RObjectsExample
{
    /// <summary>
    /// Hosts RemoteActionObject and DtNotifierActionObject on a TCP channel bound to 127.0.0.1,
    /// then calls them through that channel as a remote caller does:
    /// RObjectsExample.exe "message" [SWID ...]
    /// </summary>
    static class Program
    {
        /// <summary>
        /// Receives what callers send through RemoteActionObject, by way of the action attached
        /// with Cache.Attach.
        /// </summary>
        private class ServiceAction : IServiceSharedAction
        {
            public void LicenseResult(List<LicInfo> validLics)
            {
                Console.WriteLine("Host received {0} licence(s)", validLics.Count);
                foreach (LicInfo lic in validLics)
                {
                    Console.WriteLine("  swid {0}, name {1}", lic.swid, lic.name);
                }
            }

            public void RemoteMessage(string message)
            {
                Console.WriteLine("Host received message: {0}", message);
            }
        }

        private class NotifierAction : IDtNotifierSharedAction
        {
            public void RemoteMessage(string message)
            {
                Console.WriteLine("Notifier received message: {0}", message);
            }
        }

        static void Main(string[] args)
        {
            // The "Port" app setting, or 8085 when it is absent. The host and the caller below
            // both use this one value.
            string port = ConfigurationManager.AppSettings["Port"] ?? "8085";

            // The host: attach the actions, then offer both objects on the channel.
            Cache.Attach(new ServiceAction());
            DtNotifierCache.Attach(new NotifierAction());
            Hashtable properties = new Hashtable();
            properties["port"] = port;
            // Bound to the loopback address, so only this machine can connect.
            properties["bindTo"] = "127.0.0.1";
            ChannelServices.RegisterChannel(new TcpChannel(properties, null, null), false);
            // Singleton: one server instance serves every caller. The URI names here must match
            // the ones appended to the client URL below.
            RemotingConfiguration.RegisterWellKnownServiceType(typeof(RemoteActionObject), "RemoteActionObject", WellKnownObjectMode.Singleton);
            RemotingConfiguration.RegisterWellKnownServiceType(typeof(DtNotifierActionObject), "DtNotifierActionObject", WellKnownObjectMode.Singleton);

            // The remote caller: proxies to both objects, then one LicInfo for each SWID given.
            string url = "tcp://127.0.0.1:" + port + "/";
            // GetObject only builds a proxy. The connection is made on the first call through it.
            RemoteActionObject remote = (RemoteActionObject)Activator.GetObject(typeof(RemoteActionObject), url + "RemoteActionObject");
            DtNotifierActionObject notifier = (DtNotifierActionObject)Activator.GetObject(typeof(DtNotifierActionObject), url + "DtNotifierActionObject");
            // With no arguments, an empty message and an empty licence list are still sent.
            string message = args.Length > 0 ? args[0] : "";
            List<LicInfo> licences = new List<LicInfo>();
            // Starts at 1 because args[0] is the message. For example, "hi" A B sends two LicInfo
            // with swids A and B.
            for (int i = 1; i < args.Length; i++)
            {
                LicInfo lic = new LicInfo();
                lic.swid = args[i];
                lic.name = "Licence " + args[i];
                licences.Add(lic);
            }
            remote.SetLicenseResult(licences);
            remote.SetMessage(message);
            notifier.SetMessage(message);
        }
    }
}
