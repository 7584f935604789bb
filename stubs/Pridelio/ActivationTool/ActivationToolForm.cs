// Stand-in for the vendor's activation tool, which talks to a licence server and cannot be had.
// It shows no window. It lists and removes the licence files in the folder that the setting
// LicenseFolder names, and refuses every process that needs the server with error 1.500
// (cannot connect to server), so that no licence is ever granted.
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using Pridelio.Shared;

namespace Pridelio.ActivationTool
{
	public class ActivationToolForm : Form
	{
		private const int serverErrorCode = 1;
		private const int cannotConnectSubCode = 500;

		private readonly IApplicationSharedAction app;
		private readonly NameValueCollection settings;

		private ActivationToolForm(IApplicationSharedAction app, NameValueCollection settings)
		{
			this.app = app;
			this.settings = settings;
		}

		public static ActivationToolForm CreateActivationToolInstance(IApplicationSharedAction app, NameValueCollection settings)
		{
			return new ActivationToolForm(app, settings);
		}

		/// <summary>
		/// The application shows the tool only to collect its callbacks: no window appears, and
		/// the first validation runs.
		/// </summary>
		protected override void SetVisibleCore(bool value)
		{
			if (value)
				ReportValidation(LicenseProcessType.Validation);
		}

		public void PerformGenericValidation()
		{
			ReportValidation(LicenseProcessType.GenericValidation);
		}

		public void StartUninstallationProcess(string[] swids, string language)
		{
			foreach (string file in LicenseFiles(swids))
				File.Delete(file);
			ReportValidation(LicenseProcessType.Uninstallation);
		}

		public void StartActivationProcess(string[] swids, string language)
		{
			RefuseWithoutServer(LicenseProcessType.Activation);
		}

		public void StartBindingProcess(string[] swids, string language)
		{
			RefuseWithoutServer(LicenseProcessType.AccountRetrieval);
		}

		public void StartCancellationProcess(string[] swids, string language)
		{
			RefuseWithoutServer(LicenseProcessType.Cancellation);
		}

		public void StartUpdateLicensesProcess()
		{
			RefuseWithoutServer(LicenseProcessType.UpdateLicenses);
		}

		private void ReportValidation(LicenseProcessType processType)
		{
			app.LicenseValidationResult(new ValidationResult { Result = true, ProcessType = processType, Licenses = LicenseFiles(app.GetSWIDs()) });
		}

		private void RefuseWithoutServer(LicenseProcessType processType)
		{
			app.LicenseValidationResult(new ValidationResult { Result = false, ProcessType = processType, ErrorCode = serverErrorCode, ErrorSubCode = cannotConnectSubCode });
		}

		/// <summary>
		/// The licence files (*.lic) whose swid element is one of the given IDs. A relative
		/// LicenseFolder is taken from the application's folder.
		/// </summary>
		private List<string> LicenseFiles(string[] swids)
		{
			string folder = Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), settings["LicenseFolder"] ?? "");
			if (!Directory.Exists(folder))
				return new List<string>();
			return Directory.GetFiles(folder, "*.lic").Where(file => swids.Contains(ReadSwid(file))).ToList();
		}

		private static string ReadSwid(string licenseFile)
		{
			XmlDocument xmlDoc = new XmlDocument();
			xmlDoc.XmlResolver = null;
			xmlDoc.Load(licenseFile);
			XmlNodeList nodeList = xmlDoc.GetElementsByTagName("swid");
			return nodeList.Count > 0 ? nodeList[0].InnerText : null;
		}
	}
}
