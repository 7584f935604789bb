using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using RObjects;
using Xunit;

namespace Licenses.Tests
{
	public class RObjectsTests
	{
		/// <summary>
		/// Records what reaches the host side, so the test can assert on it.
		/// </summary>
		private class ServiceHost : IServiceSharedAction
		{
			public List<LicInfo> Licences;
			public List<string> Messages = new List<string>();
			public void LicenseResult(List<LicInfo> validLics) { Licences = validLics; }
			public void RemoteMessage(string message) { Messages.Add(message); }
		}

		private class NotifierHost : IDtNotifierSharedAction
		{
			public List<string> Messages = new List<string>();
			public void RemoteMessage(string message) { Messages.Add(message); }
		}

		[Fact]
		public void Licences_and_messages_sent_through_the_channel_reach_the_attached_host()
		{
			ServiceHost service = new ServiceHost();
			NotifierHost notifier = new NotifierHost();
			// Both actions are attached before any call is made through the channel.
			Cache.Attach(service);
			DtNotifierCache.Attach(notifier);
			Hashtable properties = new Hashtable();
			// Port 0 lets the system pick a free port. The actual URL is read back with
			// GetUrlsForUri.
			properties["port"] = 0;
			properties["bindTo"] = "127.0.0.1";
			TcpChannel channel = new TcpChannel(properties, null, null);
			ChannelServices.RegisterChannel(channel, false);
			try
			{
				RemotingConfiguration.RegisterWellKnownServiceType(typeof(RemoteActionObject), "RemoteActionObject", WellKnownObjectMode.Singleton);
				RemotingConfiguration.RegisterWellKnownServiceType(typeof(DtNotifierActionObject), "DtNotifierActionObject", WellKnownObjectMode.Singleton);
				RemoteActionObject remote = (RemoteActionObject)Activator.GetObject(typeof(RemoteActionObject), channel.GetUrlsForUri("RemoteActionObject")[0]);
				DtNotifierActionObject remoteNotifier = (DtNotifierActionObject)Activator.GetObject(typeof(DtNotifierActionObject), channel.GetUrlsForUri("DtNotifierActionObject")[0]);

				LicInfo licence = new LicInfo();
				licence.swid = "PRODA";
				licence.name = "Product A";
				remote.SetLicenseResult(new List<LicInfo> { licence });
				remote.SetMessage("to the service");
				remoteNotifier.SetMessage("to the notifier");

				Assert.Equal("PRODA", Assert.Single(service.Licences).swid);
				// The list crosses the channel by value, so the host gets a copy. This shows the
				// call did not stay in-process.
				Assert.NotSame(licence, service.Licences[0]);
				Assert.Equal(new[] { "to the service" }, service.Messages);
				Assert.Equal(new[] { "to the notifier" }, notifier.Messages);
			}
			finally
			{
				// Unregistering in finally releases the port and the channel even when an
				// assertion fails.
				ChannelServices.UnregisterChannel(channel);
			}
		}
	}
}
