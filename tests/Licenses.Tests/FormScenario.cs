using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

// The form scenarios share this folder's config and licence files.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Licenses.Tests
{
	/// <summary>
	/// FormLicenses reads Licenses.resx and the activation tool's config beside the running exe,
	/// which under the test host is the host in the SDK's folder. So each form scenario runs in
	/// this assembly, started with mono from its output folder (as Licenses.exe is from its own),
	/// with a HOME and a machine registry of its own.
	/// </summary>
	static class FormScenario
	{
		public static readonly string Folder = AppDomain.CurrentDomain.BaseDirectory;
		public static readonly string LicenseFolder = Path.Combine(Folder, "licenses");

		[STAThread]
		static int Main(string[] args)
		{
			try
			{
				typeof(FormLicensesTests).GetMethod(args[0], BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
				return 0;
			}
			catch (TargetInvocationException e)
			{
				Console.Error.WriteLine(e.InnerException);
				return 1;
			}
		}

		public static void Run(string scenario)
		{
			string home = Path.Combine(Path.GetTempPath(), "licenses-tests-" + Guid.NewGuid().ToString("N"));
			// Not Assembly.Location: the runner may run a shadow copy.
			string exe = new Uri(typeof(FormScenario).Assembly.CodeBase).LocalPath;
			ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + exe + "\" " + scenario);
			start.UseShellExecute = false;
			start.RedirectStandardError = true;
			start.WorkingDirectory = Folder;
			start.EnvironmentVariables["HOME"] = home;
			start.EnvironmentVariables["MONO_REGISTRY_PATH"] = Path.Combine(home, "machine-registry");
			try
			{
				using (Process process = Process.Start(start))
				{
					var errors = process.StandardError.ReadToEndAsync();
					bool exited = process.WaitForExit(60000);
					if (!exited)
						process.Kill();
					Assert.True(exited && process.ExitCode == 0, scenario + (exited ? " failed: " : " did not end: ") + errors.Result);
				}
			}
			finally
			{
				if (Directory.Exists(home))
					Directory.Delete(home, true);
			}
		}

		/// <summary>
		/// Sets the appSettings of Licenses (this exe's config) and of the activation tool, and
		/// empties the licence folder.
		/// </summary>
		public static void Configure(string swids, string toolSwids = "", string domain = "", string script = "")
		{
			Set(ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None), "SWIDS", swids, "SWIDSDomain", domain, "ScriptOnUpdate", script);
			ExeConfigurationFileMap toolConfig = new ExeConfigurationFileMap();
			toolConfig.ExeConfigFilename = Path.Combine(Folder, "Pridelio.ActivationTool.exe.config");
			Set(ConfigurationManager.OpenMappedExeConfiguration(toolConfig, ConfigurationUserLevel.None), "SWIDS", toolSwids);
			ConfigurationManager.RefreshSection("appSettings");
			if (Directory.Exists(LicenseFolder))
				Directory.Delete(LicenseFolder, true);
			Directory.CreateDirectory(LicenseFolder);
		}

		private static void Set(Configuration config, params string[] keysAndValues)
		{
			for (int i = 0; i < keysAndValues.Length; i += 2)
			{
				config.AppSettings.Settings.Remove(keysAndValues[i]);
				config.AppSettings.Settings.Add(keysAndValues[i], keysAndValues[i + 1]);
			}
			config.Save();
		}

		public static void WriteLicence(string id, string swid, string name, string user, int clients = 1, DateTime? expires = null)
		{
			File.WriteAllText(Path.Combine(LicenseFolder, id + ".lic"), string.Format(
				"<license><swid>{0}</swid><code>C-{1}</code><name>{2}</name><user>{3}</user><numberofclients>{4}</numberofclients><timelimited>{5}</timelimited><expires>{6:yyyy-MM-dd}</expires><attributes/></license>",
				swid, id, name, user, clients, expires.HasValue ? "true" : "false", expires));
		}

		public static FormLicenses Show(params string[] args)
		{
			FormLicenses form = new FormLicenses(args);
			form.Show();
			return form;
		}

		public static T Find<T>(Form form, string name) where T : Control
		{
			return (T)form.Controls.Find(name, true)[0];
		}

		public static void Click(Form form, string button)
		{
			Find<Button>(form, button).PerformClick();
		}

		public static ToolStripItem StatusText(Form form)
		{
			return Find<StatusStrip>(form, "statusStrip").Items[0];
		}

		public static ToolStripItem StatusIcon(Form form)
		{
			return Find<StatusStrip>(form, "statusStrip").Items[1];
		}

		/// <summary>Each row of the licence list as its cells joined by '|'.</summary>
		public static string[] Rows(Form form)
		{
			return Find<ListView>(form, "lvLicenses").Items.Cast<ListViewItem>()
				.Select(item => string.Join("|", item.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(cell => cell.Text)))
				.ToArray();
		}

		public static string ToolTipOf(Form form, string control)
		{
			ToolTip toolTip = (ToolTip)typeof(FormLicenses).GetField("toolTip1", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
			return toolTip.GetToolTip(Find<Control>(form, control));
		}
	}
}
