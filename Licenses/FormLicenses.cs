/*
 * Runs the licence manager window. It picks a localized resource file, loads settings from the
 * activation tool's config file into an ActivationToolForm, and hands it button actions along with
 * the software IDs and a language. When each action finishes, results come back through
 * LicenseValidationResult, which fills the licence list from the XML files read by readLicense.
 * Every action button disables the form until that callback enables it again. Removing licences
 * needs administrator rights: without them the window shows a shield on the button and restarts
 * itself elevated.
 */
using System;
using Pridelio.Shared;
using System.Collections.Specialized;
using System.Configuration;
using Pridelio.ActivationTool;
using System.Diagnostics;
using System.Windows.Forms;
using System.Xml;
using RObjects;
using System.ComponentModel;
using Microsoft.Win32;
using Pronounce;
using System.IO;
using System.Linq;
using System.Text;
using System.Security.Principal;
using System.Globalization;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Licenses
{
	/// <summary>
	/// The licence manager's window, which drives the activation tool.
	/// </summary>
	public class FormLicenses : System.Windows.Forms.Form, IApplicationSharedAction
	{
		/// <summary>
		/// Created in FormLicenses_Load and null before then. Every button handler calls into it,
		/// so actions are possible only after the form has loaded.
		/// </summary>
		private Pridelio.ActivationTool.ActivationToolForm activationToolForm;
		private const string activationToolModuleName = "Pridelio.ActivationTool.exe";
		private const string activationToolConfigName = "Pridelio.ActivationTool.exe.config";
		/// <summary>
		/// Its ExeConfigFilename is set in FormLicenses_Load. GetSWIDs and both link handlers open
		/// this mapping, so they depend on Load having run first.
		/// </summary>
		private ExeConfigurationFileMap activationToolConfig = new ExeConfigurationFileMap();

        // registry key
        private const string regKeyLicenses = @"SOFTWARE\Pridelio\Licenses";

        /// <summary>
        /// Path of a program that is started after a successful validation, activation, account
        /// retrieval or licence update. It is read from the app's own AppSettings key
        /// ScriptOnUpdate and stays null when that key is absent.
        /// </summary>
        string myScriptOnUpdate;

        // user registry settings
        private const string userPrefsKey = @"HKEY_CURRENT_USER\Software\Pridelio\Licenses";
        /// <summary>
        /// Registry value under userPrefsKey that keeps only the file name of the last resource
        /// file that was found. The directory is rebuilt from the executable path each time.
        /// </summary>
        private const string rvalGuiResx = "GuiResx";
        private const string defaultResx = "Licenses.resx";
        /// <summary>
        /// The asterisk is replaced by a culture name, so a culture of de gives Licenses.de.resx.
        /// </summary>
        private const string defaultResxFilter = "Licenses.*.resx";

        /// <summary>
        /// Supplies every visible string. The explicit defaults passed to loc.Text are used when a
        /// text id has no entry.
        /// </summary>
        private Pronounce.Localization loc;

		/// <summary>
		/// Chooses the resource file in a fixed order: an explicit culture= first argument, then
		/// the stored registry choice, then Licenses.resx. The choice is written back only when the
		/// file exists, so a missing culture file falls back to the default without changing the
		/// stored preference.
		/// </summary>
		public FormLicenses(string[] args)
		{
			InitializeComponent();

            // Registry.GetValue returns the default when the value is missing but null when the
            // key itself is missing, so the ?? covers a first run with no key.
            string selectedResx = (string)Registry.GetValue(userPrefsKey, rvalGuiResx, defaultResx) ?? defaultResx;
            selectedResx = Path.Combine(Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath), string.IsNullOrEmpty(selectedResx) ? defaultResx : selectedResx);

            // Only the first argument is checked. The prefix match ignores case, but the culture
            // text after the equals sign is kept as typed.
            if ((args.Length != 0) && (args[0].ToLower().StartsWith("culture=")))
            {
                // Split on '=' with [1] takes the text between the first and second equals signs,
                // so culture=fr-FR gives fr-FR.
                string reqCulture = args[0].Split('=')[1];
                selectedResx = Path.Combine(Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath), defaultResxFilter.Replace("*", reqCulture));
            }

            if (File.Exists(selectedResx))
            {
                loc = new Pronounce.Localization(selectedResx);
                // Stored here, after the existence check, so the next start reuses a culture file
                // that is known to be present.
                Microsoft.Win32.Registry.SetValue(userPrefsKey, rvalGuiResx, Path.GetFileName(selectedResx));
            }
            else
            {
                loc = new Pronounce.Localization(Path.Combine(Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath), defaultResx));
            }
        }

        #region actions performed upon generic form events beginning with form load etc
        private void FormLicenses_Load(object sender, EventArgs e)
		{
            // Localize needs the controls from InitializeComponent and the loc set by the
            // constructor, so it runs here rather than in the constructor.
            Localize();

            myScriptOnUpdate = System.Configuration.ConfigurationManager.AppSettings["ScriptOnUpdate"];

            // Admins get an elevated title suffix; other users get the UAC shield on the remove
            // button, because clicking it relaunches the app through RestartElevated.
            if (!IsUserAdministrator())
            {
                AddShieldToButton(buttonUninstall);
            }
            else
            {
                this.Text += " " + loc.Text(TextId.titleElevatedPermissions, "(elevated permissions)");
            }

            // read the configuration file settings, create a 'virtual' mapping file to access many applications
			activationToolConfig.ExeConfigFilename = Path.Combine(Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath), activationToolConfigName);

            // read all these applications' settings to one collection
			KeyValueConfigurationCollection confCollection = ConfigurationManager.OpenMappedExeConfiguration(activationToolConfig, ConfigurationUserLevel.None).AppSettings.Settings;
			// Copies the mapped AppSettings pairs into a plain NameValueCollection, the form
			// CreateActivationToolInstance takes.
			NameValueCollection nvc = new NameValueCollection();
			if (confCollection.Count > 0) 
			{
                // one by one add settings to this collection
				foreach (string key in confCollection.AllKeys)
				{
					string value= confCollection[key].Value;
					nvc.Add(key,value);
				}
			}

            // create the activation tool instance, this will do all the communication
			activationToolForm = ActivationToolForm.CreateActivationToolInstance(this, nvc);

            // activationtoolform is visible and 'sitting' in this form, just to collect callbacks, it will not show any ui of its own
			activationToolForm.Show();
        }

		/// <summary>
		/// Returns registry software IDs first, then the comma lists from this app's SWIDS setting
		/// and from the activation tool config's SWIDS key. Example: farm subkeys [F1], SWIDS
		/// "A,B", stored "C" give [F1, A, B, C]. Duplicates are kept, and empty entries from stray
		/// commas are dropped.
		/// </summary>
		public string[] GetSWIDs() 
		{
            string domain = ConfigurationManager.AppSettings["SWIDSDomain"];
            string[] farmSwids = new string[0];
            if (!string.IsNullOrEmpty(domain))
            {
                // Farm IDs are the subkey names under HKLM\SOFTWARE\...\Licenses\<domain>. Without
                // an SWIDSDomain setting or the key, this contributes nothing.
                var reg = Registry.LocalMachine.OpenSubKey(regKeyLicenses + "\\" + domain);
                if (reg != null)
                    farmSwids = reg.GetSubKeyNames();
            }

            string swidsString = ConfigurationManager.AppSettings["SWIDS"];                         // from exe.config, predefined by RI
            string stringfromcfg="";
            Configuration internalconfig = ConfigurationManager.OpenMappedExeConfiguration(activationToolConfig, ConfigurationUserLevel.None);
            if (internalconfig.AppSettings.Settings.AllKeys.Contains("SWIDS"))
            {
                stringfromcfg = internalconfig.AppSettings.Settings["SWIDS"].Value;                 // storage area settings, might grow from activation response
            }
            // The comma joins the two lists. If one side is empty, the extra comma yields an empty
            // entry that RemoveEmptyEntries below discards.
            string combined = swidsString + "," + stringfromcfg;
            
            string[] singles = new string[0];
            if(!string.IsNullOrEmpty(combined))
                singles = combined.Split(",".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
            
            string[] res = new string[farmSwids.Length + singles.Length];
            if (farmSwids.Length > 0)
                Array.Copy(farmSwids, 0, res, 0, farmSwids.Length);
            if(singles.Length > 0)
                Array.Copy(singles, 0, res, farmSwids.Length, singles.Length);

            return res;
		}
		/// <summary>
		/// Lets a call from another thread be queued onto the UI thread by BeginInvoke.
		/// </summary>
		private delegate void OnLicenseValidationResultDelegate(ValidationResult result);

		/// <summary>
		/// Callback from the activation tool when a process ends. On success it rebuilds the
		/// licence list and may start the update script. On failure it shows the error in the
		/// status bar with a clickable warning icon. Either way it re-enables the form that the
		/// action buttons disabled.
		/// </summary>
		public void LicenseValidationResult(ValidationResult result)
		{
			// Results may arrive on a non-UI thread. The call re-posts itself asynchronously and
			// returns, so the real work always runs on the UI thread.
			if(this.InvokeRequired)
			{
				this.BeginInvoke(new OnLicenseValidationResultDelegate(LicenseValidationResult), new object[]{result});
				return;
			}

			Console.WriteLine (string.Format ("LicenseValidationResult {0}, type {1}", result.Result, result.ProcessType));

			bool tRegistrationNeeded = false;
			bool tRegistered = false;

			if(result.Result)
			{
                // Cleared only on success, so after a failed action the previous list stays
                // visible.
                lvLicenses.Items.Clear();
				if(result.Licenses.Count > 0)
				{
					DateTime today = DateTime.Today;
					foreach(string fileName in result.Licenses)
					{
						System.IO.FileInfo fileInfo = new System.IO.FileInfo(fileName);
						LicInfo lic = readLicense(fileInfo.FullName);
					
						string status;
						string regstatus;

						// The expires text is parsed with the invariant culture, so it must be in
						// a culture-neutral format.
						if (lic.timelimited)
						{
							DateTime expirydate = DateTime.Parse(lic.expires, CultureInfo.InvariantCulture);
							TimeSpan days = expirydate - today;
							// Truncated whole days against today's midnight. An expiry three days
							// ahead gives 3 and shows Expires; an expiry of today gives 0 and
							// shows Expired.
							lic.daysleft = (int) days.TotalDays;
							if (lic.daysleft > 0) 
							{
								status = loc.Text(TextId.expires, "Expires") + " " + expirydate.ToShortDateString();
							}
							else
							{
								status = loc.Text(TextId.expired, "Expired") + " " + expirydate.ToShortDateString();
							}
						}
						else
						{
							status = loc.Text(TextId.perpetual, "Perpetual");
						}

						// An empty user element means the licence is unregistered. Both flags can
						// end up true when the list mixes registered and unregistered licences.
						if (lic.user.Length >0)
						{
							regstatus = lic.user;
							tRegistered = true;
						}
						else
						{
							regstatus = loc.Text(TextId.pleaseregister, "Please register");
							tRegistrationNeeded = true;
						}

						// Column order must match the designer columns: product, client count,
						// status, ID, registration. The ID is the file name up to the first dot,
						// so ABC.lic shows ABC.
						ListViewItem item = new ListViewItem(new string[]{lic.name,lic.numberofclients.ToString(),status, fileInfo.Name.Split('.')[0], regstatus});
						// The LicInfo kept in Tag is what buttonUninstall_Click reads to get the
						// SWID.
						item.Tag = lic;
						lvLicenses.Items.Add(item);
					}

                }
				toolStripStatusLabel.Text=loc.Text (TextId.statReady, "Ready.");
				
				// The script runs for these four process types but not for others, such as
				// cancellation or uninstallation.
				if (result.ProcessType == LicenseProcessType.Validation ||								// non-interactive validation
					result.ProcessType == LicenseProcessType.Activation ||								// activation
                    result.ProcessType == LicenseProcessType.AccountRetrieval ||						// account retrieval (registration)
                    result.ProcessType == LicenseProcessType.UpdateLicenses)							// updatelicenses
				{
					try
					{
						if (!string.IsNullOrEmpty(myScriptOnUpdate))
						{
							toolStripStatusLabel.Text=loc.Text (TextId.statStart, "Start") + " " + myScriptOnUpdate;
							// Process.Start returns once the program is launched, so Ready is
							// shown without waiting for the script. A launch failure only changes
							// the status text.
							Process.Start(myScriptOnUpdate);
							toolStripStatusLabel.Text=loc.Text (TextId.statReady, "Ready.");
						}
					}
					catch(Exception exp)
					{
						toolStripStatusLabel.Text = exp.Message;
					}
                }
			}
			else
			{
				// Shows code.subcode and the localized subcode text, for example 4.17 followed by
				// the ATErr017 message.
				toolStripStatusLabel.Text = string.Format("{0}.{1} {2}", result.ErrorCode, result.ErrorSubCode, getATErrorMessage(result.ErrorSubCode));
                toolStripStatusIcon.Image = Licenses.Properties.Resources.Warning_16x16;
                // The Tag keeps the full text so toolStripStatusIcon_Click can show it in a
                // message box even when the label is truncated.
                toolStripStatusIcon.Tag = toolStripStatusLabel.Text;
                toolStripStatusIcon.Enabled = true;
				statusStrip.Refresh();
			}
			// The register button and account link appear only if some licence lacks a user. The
			// visit link appears if some licence has one. After a failure both flags are false, so
			// all three are hidden.
			buttonRegister.Visible = tRegistrationNeeded;
			linkRegistration.Visible = tRegistrationNeeded;
			linkVisitRegistration.Visible = tRegistered;
            
            this.Enabled = true;
            this.BringToFront();
        }
		#endregion

        #region Pridelio Activation Tool errorcode parsing
        /// <summary>
        /// output is the translated message in case there is one, a generic message otherwise.
        /// </summary>
        private string getATErrorMessage(int errorSubCode)
        {
            // The subcode is padded to three digits, so 7 looks up ATErr007 and 1234 looks up
            // ATErr1234. When the lookup is empty, a generic localized message is used.
            string label = "ATErr" + errorSubCode.ToString("000");
            string ATErrInternaliation = loc.FindFirstText(label);
            if (String.IsNullOrEmpty(ATErrInternaliation))
            {
                return loc.Text(TextId.ATErrNoErrorMessage);
            }
            else
            {
                return ATErrInternaliation;
            }
        }
        #endregion

        #region license file parsing
        /// <summary>
        /// Fills a LicInfo from the licence XML. Each field comes from the first element with that
        /// tag anywhere in the document. Any exception returns the object as filled so far, with
        /// the fields after the failing step left at whatever LicInfo's constructor gives.
        /// </summary>
        private RObjects.LicInfo readLicense(string licenseFile)
		{
			RObjects.LicInfo lic = new RObjects.LicInfo(); //defines the structure

			try
			{   
				XmlDocument xmlDoc = new XmlDocument();
				// With no resolver, Load does not fetch external DTDs or entities referenced by
				// the file.
				xmlDoc.XmlResolver = null;
				xmlDoc.Load(licenseFile);
                                    
				XmlNodeList nodeList = xmlDoc.GetElementsByTagName ("swid");
				lic.swid = nodeList[0].InnerXml;
				nodeList = xmlDoc.GetElementsByTagName ("code");
				lic.code = nodeList[0].InnerXml;
				nodeList = xmlDoc.GetElementsByTagName ("name");
				lic.name = nodeList[0].InnerXml;
				nodeList = xmlDoc.GetElementsByTagName ("user");
				lic.user = nodeList[0].InnerXml;
				nodeList = xmlDoc.GetElementsByTagName ("numberofclients");
				lic.numberofclients = Convert.ToInt32(nodeList[0].InnerXml);
				nodeList = xmlDoc.GetElementsByTagName ("timelimited");
				// Convert.ToBoolean accepts only true or false, in any letter case. Other text
				// throws, which lands in the catch.
				lic.timelimited = Convert.ToBoolean(nodeList[0].InnerXml);
				nodeList = xmlDoc.GetElementsByTagName ("expires");
				lic.expires = nodeList[0].InnerXml;

				// Each child of /license/attributes becomes a name/value pair. If that path is
				// absent, root is null and the next line throws into the catch, after the main
				// fields are already set.
				XmlNode root = xmlDoc.SelectSingleNode("/license/attributes");
                
                if(root.HasChildNodes) 
				{
					for(int i=0; i < root.ChildNodes.Count; i++)
					{
						RObjects.AttributeInfo attribute = new RObjects.AttributeInfo();
						attribute.name = root.ChildNodes[i].Name;
						attribute.value = root.ChildNodes[i].InnerText;
						lic.attributes.Add (attribute);
					}
				}
				RObjects.AttributeInfo attr = new RObjects.AttributeInfo();
				attr.name = "testattribute";
				attr.value = "my attribute testvalue";
				lic.attributes.Add (attr);
		
				return lic;
			}
			catch 
			{
				return lic;
			}
		}

        #endregion

		#region buttons and links
		/// <summary>
		/// All action buttons follow the same pattern: show progress text, clear the warning icon,
		/// disable the form, start the tool's process. The form stays disabled until
		/// LicenseValidationResult runs.
		/// </summary>
		private void buttonActivate_Click(object sender, EventArgs e)
		{
			toolStripStatusLabel.Text = loc.Text(TextId.statActivateNew, "Activate new...");
            toolStripStatusIcon.Enabled = false;
            toolStripStatusIcon.Image = null;
			this.Enabled = false;
            // GetSWIDs is evaluated at each click, so IDs stored by an earlier activation are
            // included.
            activationToolForm.StartActivationProcess(this.GetSWIDs(), GetLanguage());
        }

		private void buttonRestore_Click(object sender, EventArgs e)
		{
			toolStripStatusLabel.Text = loc.Text(TextId.statRestoring, "Restoring/updating licenses...");
            toolStripStatusIcon.Enabled = false;
            toolStripStatusIcon.Image = null;
			this.Enabled = false;
			// Unlike activate, register and cancel, this call passes no IDs or language.
			activationToolForm.StartUpdateLicensesProcess();
		}

		private void buttonRegister_Click(object sender, EventArgs e)
		{
			toolStripStatusLabel.Text = loc.Text(TextId.statRegistering, "Registering licenses...");
            toolStripStatusIcon.Enabled = false;
            toolStripStatusIcon.Image = null;
			this.Enabled = false;
			activationToolForm.StartBindingProcess(this.GetSWIDs(), GetLanguage());
		}

		private void buttonCancel_Click(object sender, EventArgs e)
		{
			toolStripStatusLabel.Text = loc.Text(TextId.statCancel, "Cancel...");
            toolStripStatusIcon.Enabled = false;
            toolStripStatusIcon.Image = null;
			this.Enabled = false;
			activationToolForm.StartCancellationProcess(GetSWIDs(), GetLanguage());
		}

        private void buttonRefresh_Click(object sender, EventArgs e)
        {
			toolStripStatusLabel.Text = loc.Text(TextId.statRefresh, "Refresh...");
            toolStripStatusIcon.Enabled = false;
            toolStripStatusIcon.Image = null;
            this.Enabled = false;
            // A refresh result arrives through the same callback and repopulates the list.
            activationToolForm.PerformGenericValidation();
        }

        /// <summary>
        /// A hard-coded URL is used unless the activation tool config has a RegistrationURL key. A
        /// launch failure is reported in a warning box rather than thrown.
        /// </summary>
        private void linkRegistration_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			string url = "http://portal.vendor.example/tokens";

			{
				Configuration internalconfig = ConfigurationManager.OpenMappedExeConfiguration(activationToolConfig, ConfigurationUserLevel.None);
				if(internalconfig.AppSettings.Settings.AllKeys.Contains("RegistrationURL"))
				{
					url = internalconfig.AppSettings.Settings["RegistrationURL"].Value;
				}
			}
			try
			{
				System.Diagnostics.Process.Start (url);
			}
			catch(Exception exc)
			{
				MessageBox.Show(string.Format (loc.Text(TextId.msgLaunchFailed, "Could not launch {0}.") + "\n\n{1}", url, exc.Message), loc.Text(TextId.msgTitleError, "Error"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
		}

		private void linkVisitRegistration_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			// Opens the same registration URL as the account link.
			linkRegistration_LinkClicked(sender, e);
		}

		/// <summary>
		/// Same lookup as the registration link, with the urlHelpSite key as the override.
		/// </summary>
		private void linkHelp_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			string url = "http://www.vendor.example/help/licenses/";
			{
				Configuration internalconfig = ConfigurationManager.OpenMappedExeConfiguration(activationToolConfig, ConfigurationUserLevel.None);
				if(internalconfig.AppSettings.Settings.AllKeys.Contains("urlHelpSite"))
				{
					url = internalconfig.AppSettings.Settings["urlHelpSite"].Value;
				}
			}
			try
			{
				Process.Start (url);
			}
			catch(Exception exc)
			{
				MessageBox.Show(string.Format (loc.Text(TextId.msgLaunchFailed, "Could not launch {0}.") + "\n\n{1}", url, exc.Message), loc.Text(TextId.msgTitleError, "Error"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
		}

		private void buttonUninstall_Click(object sender, EventArgs e)
		{
            // https://stackoverflow.com/questions/832401/what-is-the-need-of-adding-shield-to-buttons-that-could-run-actions-with-admin-p
			if (IsUserAdministrator()) 
			{
				// MultiSelect is off in the designer, so SelectedItems[0] is the only selection.
				if(lvLicenses.SelectedItems.Count == 0)
				{
					toolStripStatusLabel.Text = loc.Text(TextId.statHintSelectLicense, "Select a license first!");
					return;
				}
                string[] SWIDs= new string[1];
				SWIDs[0] = ((LicInfo)(lvLicenses.SelectedItems[0].Tag)).swid;
                DialogResult result = MessageBox.Show(loc.Text(TextId.msgAboutToRemove, "You are about to remove all licenses for") + " " + lvLicenses.SelectedItems[0].Text + ".\n" + loc.Text(TextId.msgWantToContinue, "Do you want to continue?") + "\n" + SWIDs[0], loc.Text(TextId.msgTitleWarning, "Warning"), MessageBoxButtons.YesNo, MessageBoxIcon.Question);
				if(result == DialogResult.Yes)
				{
					toolStripStatusLabel.Text = loc.Text(TextId.statRemove, "Remove...");					
					this.Enabled = false;
					// Only the selected licence's SWID is sent. The list and form state update
					// when the callback arrives.
					activationToolForm.StartUninstallationProcess(SWIDs, GetLanguage());
				}
				return;
			}
			else	// we'll need elevated permissions
			{
				// The elevated copy starts fresh; the user must select the licence again there.
				RestartElevated ();
			}
		}
		#endregion

        #region utility functions
        private string GetLanguage()
		{
			// Null when LanguageId is missing from the app config. It is passed to the tool
			// unchanged.
			return ConfigurationManager.AppSettings["LanguageId"];
		}

		// https://stackoverflow.com/questions/10987744/determine-if-user-is-administrator
		/// <summary>
		/// Checks if the current user has sufficient administrator permissions.
		/// </summary>
		private bool IsUserAdministrator()
		{
			try
			{
				WindowsIdentity identity = WindowsIdentity.GetCurrent();
				WindowsPrincipal principal = new WindowsPrincipal(identity);
				return principal.IsInRole(WindowsBuiltInRole.Administrator);
			}
			catch (UnauthorizedAccessException)
			{
				return false;
			}
			catch (Exception)
			{
				return false;
			}
		}
		[DllImport("user32", EntryPoint = "SendMessage")]
		public static extern uint SendMessage(IntPtr hWnd, uint msg, uint wParam, uint lParam);

		//shield icon on button e.g. button elevates privileges
		internal const int BCM_FIRST = 0x1600;
		/// <summary>
		/// 0x1600 + 0x000C gives 0x160C.
		/// </summary>
		internal const int BCM_SETSHIELD = (BCM_FIRST + 0x000C);

		/// <summary>
		/// The button must use FlatStyle.System for the native shield message to have an effect.
		/// The nonzero lParam turns the shield on. Reading b.Handle creates the window handle if it
		/// does not exist yet.
		/// </summary>
		internal static void AddShieldToButton(Button b)
		{
			b.FlatStyle = FlatStyle.System;
			SendMessage(b.Handle, BCM_SETSHIELD, 0, 0xFFFFFFFF);
		}

		//here we should list commandline arguments that need to resend after elevation. the arguments should address file assosiations,
		//download later, etc.
		internal static void RestartElevated()
		{
			ProcessStartInfo elevate = new ProcessStartInfo();
			// The runas verb works only through the shell, so UseShellExecute must be true.
			elevate.UseShellExecute = true;
			elevate.WorkingDirectory = Environment.CurrentDirectory;
			elevate.FileName = Application.ExecutablePath;
			elevate.Verb = "runas"; // indicates to elevate privileges

			try
			{
				// Declining the UAC prompt raises Win32Exception, and the current window then
				// stays open.
				Process.Start(elevate);
			}
			catch (Win32Exception)
			{
				//If cancelled, do nothing
				return;
			}
			Application.Exit();
		}
		#endregion

		/// <summary>
		/// Replaces designer texts and tooltips with localized ones. It does nothing when loc is
		/// null.
		/// </summary>
		private void Localize()
		{
            if (loc == null) return;

            loc.ApplyText(this, TextId.titleLicenses);

            loc.ApplyText(buttonActivate, TextId.btnActivateNew);
            loc.ApplyText(buttonCancel, TextId.btnCancelActivation);
            loc.ApplyText(buttonRegister, TextId.btnRegister);
            loc.ApplyText(buttonRestore, TextId.btnRestoreLicenses);
            loc.ApplyText(buttonUninstall, TextId.btnRemoveLicenses);

            loc.ApplyText(linkHelp, TextId.linkGetHelp);
            loc.ApplyText(linkRegistration, TextId.linkGetAccount);
            loc.ApplyText(linkVisitRegistration, TextId.linkVisitAccount);

            // tooltip1.ApplyText(..) would be hard to extract, so item by item now
            toolTip1.SetToolTip(buttonActivate, loc.Text(TextId.tipActivateNew));
            toolTip1.SetToolTip(buttonCancel, loc.Text(TextId.tipCancelActivation));
            toolTip1.SetToolTip(buttonRegister, loc.Text(TextId.tipRegister));
            toolTip1.SetToolTip(buttonRestore, loc.Text(TextId.tipRestoreLicenses));
            toolTip1.SetToolTip(buttonUninstall, loc.Text(TextId.tipRemoveLicenses));
            toolTip1.SetToolTip(linkHelp, loc.Text(TextId.tipLinkGetHelp));
            toolTip1.SetToolTip(linkRegistration, loc.Text(TextId.tipLinkGetAccount));
            toolTip1.SetToolTip(linkVisitRegistration, loc.Text(TextId.tipLinkVisitAccount));
            toolTip1.SetToolTip(buttonRefresh, loc.Text(TextId.tipRefreshList)); 

            // Columns are addressed by index, which relies on the designer's column order.
            lvLicenses.Columns[0].Text = loc.Text(TextId.product, "Product");
            lvLicenses.Columns[1].Text = loc.Text(TextId.size, "Size");
            lvLicenses.Columns[2].Text = loc.Text(TextId.status, "Status");
            lvLicenses.Columns[3].Text = loc.Text(TextId.id, "ID");
            lvLicenses.Columns[4].Text = loc.Text(TextId.registration, "Registration");

            toolStripStatusLabel.Text = loc.Text(TextId.statReady, "Ready.");

            Invalidate();
        }

        /// <summary>
        /// Shows the last error saved in the icon's Tag, then resets the icon so it cannot be
        /// clicked again until the next failure.
        /// </summary>
        private void toolStripStatusIcon_Click(object sender, EventArgs e)
        {
            toolStripStatusLabel.Text = loc.Text(TextId.statReady, "Ready.");
            toolStripStatusIcon.Enabled = false;
            toolStripStatusIcon.Image = null;
            MessageBox.Show((string)toolStripStatusIcon.Tag, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Button buttonActivate;
		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.Button buttonRestore;
		private System.Windows.Forms.Button buttonRegister;
		/// <summary>
		/// Sorted ascending by the product column. Each item's Tag holds the LicInfo built in
		/// LicenseValidationResult.
		/// </summary>
		private System.Windows.Forms.ListView lvLicenses;
		private System.Windows.Forms.ColumnHeader columnProduct;
		private System.Windows.Forms.ColumnHeader columnSize;
		private System.Windows.Forms.ColumnHeader columnStatus;
		private System.Windows.Forms.ColumnHeader columnRegistration;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Button buttonRefresh;
		private System.Windows.Forms.StatusStrip statusStrip;
		private System.Windows.Forms.Panel panel3;
		private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel;	
		private System.Windows.Forms.ToolTip toolTip1;
		private System.Windows.Forms.LinkLabel linkRegistration;
		private System.Windows.Forms.LinkLabel linkVisitRegistration;
		private System.Windows.Forms.LinkLabel linkHelp;
		private System.Windows.Forms.Button buttonUninstall;
		private System.Windows.Forms.ColumnHeader columnInstallID;
		/// <summary>
		/// A second status label used as a clickable warning icon. It is disabled and blank until
		/// an action fails.
		/// </summary>
		private System.Windows.Forms.ToolStripStatusLabel toolStripStatusIcon;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormLicenses));
			this.buttonActivate = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.buttonRestore = new System.Windows.Forms.Button();
			this.buttonRegister = new System.Windows.Forms.Button();
			this.lvLicenses = new System.Windows.Forms.ListView();
			this.columnProduct = new System.Windows.Forms.ColumnHeader();
			this.columnSize = new System.Windows.Forms.ColumnHeader();
			this.columnStatus = new System.Windows.Forms.ColumnHeader();
			this.columnInstallID = new System.Windows.Forms.ColumnHeader();
			this.columnRegistration = new System.Windows.Forms.ColumnHeader();
			this.panel1 = new System.Windows.Forms.Panel();
			this.linkHelp = new System.Windows.Forms.LinkLabel();
			this.buttonUninstall = new System.Windows.Forms.Button();
			this.linkVisitRegistration = new System.Windows.Forms.LinkLabel();
			this.linkRegistration = new System.Windows.Forms.LinkLabel();
			this.buttonRefresh = new System.Windows.Forms.Button();
			this.statusStrip = new System.Windows.Forms.StatusStrip();
			this.toolStripStatusLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripStatusIcon = new System.Windows.Forms.ToolStripStatusLabel();
            this.panel3 = new System.Windows.Forms.Panel();
			this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
			this.panel1.SuspendLayout();
			this.statusStrip.SuspendLayout();
			this.panel3.SuspendLayout();
			this.SuspendLayout();
			// 
			// buttonActivate
			// 
			this.buttonActivate.Location = new System.Drawing.Point(12, 13);
			this.buttonActivate.Name = "buttonActivate";
			this.buttonActivate.Size = new System.Drawing.Size(75, 54);
			this.buttonActivate.TabIndex = 1;
			this.buttonActivate.Text = "Activate New";
			this.toolTip1.SetToolTip(this.buttonActivate, "Use this command to activate licenses to be used in this device.\r\nPlease have you" +
        "r token key at hand for activation.");
			this.buttonActivate.UseVisualStyleBackColor = true;
			this.buttonActivate.Click += new System.EventHandler(this.buttonActivate_Click);
			// 
			// buttonCancel
			// 
			this.buttonCancel.Location = new System.Drawing.Point(174, 13);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(75, 54);
			this.buttonCancel.TabIndex = 2;
			this.buttonCancel.Text = "Cancel License";
			this.toolTip1.SetToolTip(this.buttonCancel, "If you need to use your license on another device,\r\nyou can cancel its activation" +
        " on this device.\r\nPlease have your token key at hand for activation canceling.");
			this.buttonCancel.UseVisualStyleBackColor = true;
			this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
			// 
			// buttonRestore
			// 
			this.buttonRestore.Location = new System.Drawing.Point(93, 13);
			this.buttonRestore.Name = "buttonRestore";
			this.buttonRestore.Size = new System.Drawing.Size(75, 54);
			this.buttonRestore.TabIndex = 3;
			this.buttonRestore.Text = "Restore Licenses";
			this.toolTip1.SetToolTip(this.buttonRestore, "If you should have active  or registered licenses for this computer, \r\nyou may tr" +
        "y to restore them with this command.");
			this.buttonRestore.UseVisualStyleBackColor = true;
			this.buttonRestore.Click += new System.EventHandler(this.buttonRestore_Click);
			// 
			// buttonRegister
			// 
			this.buttonRegister.Location = new System.Drawing.Point(336, 13);
			this.buttonRegister.Name = "buttonRegister";
			this.buttonRegister.Size = new System.Drawing.Size(75, 54);
			this.buttonRegister.TabIndex = 4;
			this.buttonRegister.Text = "Register";
			this.toolTip1.SetToolTip(this.buttonRegister, resources.GetString("buttonRegister.ToolTip"));
			this.buttonRegister.UseVisualStyleBackColor = true;
			this.buttonRegister.Click += new System.EventHandler(this.buttonRegister_Click);
			// 
			// lvLicenses
			// 
			this.lvLicenses.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnProduct,
            this.columnSize,
            this.columnStatus,
            this.columnInstallID,
            this.columnRegistration});
			this.lvLicenses.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lvLicenses.Location = new System.Drawing.Point(0, 0);
			this.lvLicenses.MultiSelect = false;
			this.lvLicenses.Name = "lvLicenses";
			this.lvLicenses.Size = new System.Drawing.Size(648, 255);
			this.lvLicenses.Sorting = System.Windows.Forms.SortOrder.Ascending;
			this.lvLicenses.TabIndex = 5;
			this.lvLicenses.UseCompatibleStateImageBehavior = false;
			this.lvLicenses.View = System.Windows.Forms.View.Details;
			// 
			// columnProduct
			// 
			this.columnProduct.Text = "Product";
			this.columnProduct.Width = 150;
			// 
			// columnSize
			// 
			this.columnSize.Text = "Size";
			this.columnSize.Width = 40;
			// 
			// columnStatus
			// 
			this.columnStatus.Text = "Status";
			this.columnStatus.Width = 120;
			// 
			// columnInstallID
			// 
			this.columnInstallID.Text = "ID";
			// 
			// columnRegistration
			// 
			this.columnRegistration.Text = "Registration";
			this.columnRegistration.Width = 180;
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.linkHelp);
			this.panel1.Controls.Add(this.buttonUninstall);
			this.panel1.Controls.Add(this.linkVisitRegistration);
			this.panel1.Controls.Add(this.linkRegistration);
			this.panel1.Controls.Add(this.buttonRefresh);
			this.panel1.Controls.Add(this.buttonActivate);
			this.panel1.Controls.Add(this.buttonCancel);
			this.panel1.Controls.Add(this.buttonRegister);
			this.panel1.Controls.Add(this.buttonRestore);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.panel1.Location = new System.Drawing.Point(0, 255);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(648, 84);
			this.panel1.TabIndex = 6;
			// 
			// linkHelp
			// 
			this.linkHelp.AutoSize = true;
			this.linkHelp.Location = new System.Drawing.Point(430, 13);
			this.linkHelp.Name = "linkHelp";
			this.linkHelp.Size = new System.Drawing.Size(109, 13);
			this.linkHelp.TabIndex = 9;
			this.linkHelp.TabStop = true;
			this.linkHelp.Text = "Get Help on Licenses";
			this.toolTip1.SetToolTip(this.linkHelp, "Click this link to start navigation to a web page where you can get \r\nmore inform" +
        "ation on using Licenses management tool.");
			this.linkHelp.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkHelp_LinkClicked);
			// 
			// buttonUninstall
			// 
			this.buttonUninstall.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonUninstall.Location = new System.Drawing.Point(255, 13);
			this.buttonUninstall.Name = "buttonUninstall";
			this.buttonUninstall.Size = new System.Drawing.Size(75, 54);
			this.buttonUninstall.TabIndex = 8;
			this.buttonUninstall.Text = "Remove\r\nLicenses";
			this.toolTip1.SetToolTip(this.buttonUninstall, "This command removes ALL licenses for a product. \r\nThis is effectively the same " +
        "as you were uninstalling the product,\r\nbut without removing the installed files" +
        ".");
			this.buttonUninstall.UseVisualStyleBackColor = true;
			this.buttonUninstall.Click += new System.EventHandler(this.buttonUninstall_Click);
			// 
			// linkVisitRegistration
			// 
			this.linkVisitRegistration.AutoSize = true;
			this.linkVisitRegistration.Location = new System.Drawing.Point(430, 33);
			this.linkVisitRegistration.Name = "linkVisitRegistration";
			this.linkVisitRegistration.Size = new System.Drawing.Size(172, 13);
			this.linkVisitRegistration.TabIndex = 7;
			this.linkVisitRegistration.TabStop = true;
			this.linkVisitRegistration.Text = "Visit your registration account here!";
			this.toolTip1.SetToolTip(this.linkVisitRegistration, "Click this link to start navigation to a web page \r\nwhere you can log into your ac" +
        "count.\r\n");
			this.linkVisitRegistration.Visible = false;
			this.linkVisitRegistration.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkVisitRegistration_LinkClicked);
			// 
			// linkRegistration
			// 
			this.linkRegistration.AutoSize = true;
			this.linkRegistration.Location = new System.Drawing.Point(430, 53);
			this.linkRegistration.Name = "linkRegistration";
			this.linkRegistration.Size = new System.Drawing.Size(156, 13);
			this.linkRegistration.TabIndex = 6;
			this.linkRegistration.TabStop = true;
			this.linkRegistration.Text = "Get a registration account here!";
			this.toolTip1.SetToolTip(this.linkRegistration, resources.GetString("linkRegistration.ToolTip"));
			this.linkRegistration.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkRegistration_LinkClicked);
			// 
			// buttonRefresh
			// 
			this.buttonRefresh.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonRefresh.FlatAppearance.BorderSize = 0;
			this.buttonRefresh.FlatAppearance.MouseOverBackColor = System.Drawing.Color.LightBlue;
			this.buttonRefresh.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.buttonRefresh.Image = ((System.Drawing.Image)(resources.GetObject("buttonRefresh.Image")));
			this.buttonRefresh.Location = new System.Drawing.Point(622, 4);
			this.buttonRefresh.Name = "buttonRefresh";
			this.buttonRefresh.Size = new System.Drawing.Size(20, 20);
			this.buttonRefresh.TabIndex = 5;
			this.toolTip1.SetToolTip(this.buttonRefresh, "Refresh activated licenses list.");
			this.buttonRefresh.UseVisualStyleBackColor = true;
			this.buttonRefresh.Click += new System.EventHandler(this.buttonRefresh_Click);
			// 
			// statusStrip
			// 
			this.statusStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripStatusLabel,
            this.toolStripStatusIcon});
			this.statusStrip.Location = new System.Drawing.Point(0, 339);
			this.statusStrip.Name = "statusStrip";
			this.statusStrip.Size = new System.Drawing.Size(648, 22);
			this.statusStrip.TabIndex = 8;
			this.statusStrip.Text = "statusStrip1";
			// 
			// toolStripStatusLabel
			// 
			this.toolStripStatusLabel.AutoToolTip = true;
			this.toolStripStatusLabel.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.toolStripStatusLabel.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
			this.toolStripStatusLabel.Name = "toolStripStatusLabel";
			this.toolStripStatusLabel.Size = new System.Drawing.Size(586, 17);
			this.toolStripStatusLabel.Spring = true;
			this.toolStripStatusLabel.Text = "Ready.";
			this.toolStripStatusLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// toolStripStatusIcon
			// 
			this.toolStripStatusIcon.AutoSize = false;
			this.toolStripStatusIcon.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripStatusIcon.Enabled = false;
			this.toolStripStatusIcon.Name = "toolStripStatusIcon";
			this.toolStripStatusIcon.Size = new System.Drawing.Size(20, 17);
			this.toolStripStatusIcon.Click += new System.EventHandler(this.toolStripStatusIcon_Click);
			// 
			// panel3
			// 
			this.panel3.Controls.Add(this.lvLicenses);
			this.panel3.Controls.Add(this.panel1);
			this.panel3.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel3.Location = new System.Drawing.Point(0, 0);
			this.panel3.Name = "panel3";
			this.panel3.Size = new System.Drawing.Size(648, 339);
			this.panel3.TabIndex = 9;
			// 
			// toolTip1
			// 
			this.toolTip1.AutoPopDelay = 7500;
			this.toolTip1.InitialDelay = 500;
			this.toolTip1.IsBalloon = true;
			this.toolTip1.ReshowDelay = 100;
			// 
			// FormLicenses
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.SystemColors.Control;
			this.ClientSize = new System.Drawing.Size(648, 361);
			this.Controls.Add(this.panel3);
			this.Controls.Add(this.statusStrip);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MinimumSize = new System.Drawing.Size(540, 280);
			this.Name = "FormLicenses";
			this.Text = "Licenses";
			this.Load += new System.EventHandler(this.FormLicenses_Load);
			this.panel1.ResumeLayout(false);
			this.panel1.PerformLayout();
			this.statusStrip.ResumeLayout(false);
			this.statusStrip.PerformLayout();
			this.panel3.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
        #endregion
    }
}
