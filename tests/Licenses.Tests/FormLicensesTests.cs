using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using Pridelio.Shared;
using Xunit;
using static Licenses.Tests.FormScenario;

namespace Licenses.Tests
{
	/// <summary>
	/// Each fact runs the scenario of the same name in a process of its own (FormScenario).
	/// </summary>
	public class FormLicensesTests
	{
		[Fact]
		public void Texts_come_from_Licenses_resx_and_a_chosen_culture_is_kept() { Run(nameof(TextsAndCulture)); }

		/// <summary>
		/// Checks that a culture chosen once persists to later starts that pass no culture.
		/// </summary>
		static void TextsAndCulture()
		{
			Configure("PRODA");
			FormLicenses form = Show();
			Assert.Equal("Refresh activated licenses list.", ToolTipOf(form, "buttonRefresh"));
			form.Close();

			// A copy of Licenses.resx with one value changed, so only buttonActivate differs
			// between the two cultures.
			File.WriteAllText(Path.Combine(Folder, "Licenses.de.resx"),
				File.ReadAllText(Path.Combine(Folder, "Licenses.resx")).Replace("<value>Activate New</value>", "<value>Neu aktivieren</value>"));
			form = Show("culture=de");
			Assert.Equal("Neu aktivieren", Find<Button>(form, "buttonActivate").Text);
			form.Close();
			// No culture argument is given, yet the German text remains, so the earlier choice was
			// saved.
			form = Show();
			Assert.Equal("Neu aktivieren", Find<Button>(form, "buttonActivate").Text);
			form.Close();

			// An unknown culture falls back to Licenses.resx and keeps the saved choice.
			form = Show("culture=zz");
			Assert.Equal("Activate New", Find<Button>(form, "buttonActivate").Text);
			Assert.Equal("Refresh activated licenses list.", ToolTipOf(form, "buttonRefresh"));
			form.Close();
			form = Show();
			Assert.Equal("Neu aktivieren", Find<Button>(form, "buttonActivate").Text);
		}

		[Fact]
		public void Licences_of_this_product_are_listed_on_start_and_refresh() { Run(nameof(LicenceList)); }

		static void LicenceList()
		{
			// The marker file proves the update script ran. It is deleted first so that a leftover
			// file cannot make the check pass.
			string marker = Path.Combine(Folder, "script-ran");
			string script = Path.Combine(Folder, "on-update.sh");
			File.Delete(marker);
			File.WriteAllText(script, "#!/bin/sh\ntouch '" + marker + "'\n");
			// The script must be executable to be started.
			Process.Start("chmod", "+x \"" + script + "\"").WaitForExit();
			Configure("PRODA", script: script);
			WriteLicence("ABC-1", "PRODA", "Product A", "jane", 5);
			WriteLicence("ABC-2", "PRODA", "Product A Extra", "joe");
			WriteLicence("XYZ", "OTHER", "Other Product", "jim");

			FormLicenses form = Show();
			// Row format is name|count|status|swid|user. XYZ belongs to OTHER and is left out. A
			// licence written without a count shows 1.
			Assert.Equal(new[] { "Product A|5|Perpetual|ABC-1|jane", "Product A Extra|1|Perpetual|ABC-2|joe" }, Rows(form));
			// The script may finish after Show returns, so the test polls for up to 10 000 ms.
			Assert.True(SpinWait.SpinUntil(() => File.Exists(marker), 10000), "ScriptOnUpdate did not run");

			// A licence written after start appears only once Refresh is clicked.
			WriteLicence("ABC-3", "PRODA", "Product A Server", "jane", 10);
			Click(form, "buttonRefresh");
			Assert.Equal(3, Rows(form).Length);
			Assert.Equal("Ready.", StatusText(form).Text);
		}

		[Fact]
		public void Status_and_registration_columns_follow_the_licence() { Run(nameof(StatusAndRegistration)); }

		static void StatusAndRegistration()
		{
			DateTime today = DateTime.Today;
			Configure("PRODA");
			WriteLicence("T1", "PRODA", "Expires tomorrow", "jane", 1, today.AddDays(1));
			WriteLicence("T2", "PRODA", "Expires today", "jane", 1, today);
			WriteLicence("T3", "PRODA", "Not time-limited", "jane");
			FormLicenses form = Show();
			// Rows are ordered by name, not by write order. A licence whose expiry date is today
			// already shows as Expired.
			Assert.Equal(new[] {
				"Expires today|1|Expired " + today.ToShortDateString() + "|T2|jane",
				"Expires tomorrow|1|Expires " + today.AddDays(1).ToShortDateString() + "|T1|jane",
				"Not time-limited|1|Perpetual|T3|jane" }, Rows(form));
			// When every licence is registered, the Register button and link are hidden. The visit
			// link stays visible.
			Assert.False(Find<Button>(form, "buttonRegister").Visible);
			Assert.False(Find<LinkLabel>(form, "linkRegistration").Visible);
			Assert.True(Find<LinkLabel>(form, "linkVisitRegistration").Visible);

			// An empty user shows "Please register" and brings the registration controls back.
			WriteLicence("U1", "PRODA", "Unregistered", "");
			Click(form, "buttonRefresh");
			Assert.Equal("Unregistered|1|Perpetual|U1|Please register", Rows(form)[3]);
			Assert.True(Find<Button>(form, "buttonRegister").Visible);
			Assert.True(Find<LinkLabel>(form, "linkRegistration").Visible);
			Assert.True(Find<LinkLabel>(form, "linkVisitRegistration").Visible);
		}

		[Fact]
		public void Server_actions_show_the_refusal_and_keep_the_list() { Run(nameof(ServerActions)); }

		static void ServerActions()
		{
			// No server is reachable here, so every action fails with code 1.500.
			Configure("PRODA");
			WriteLicence("ABC-1", "PRODA", "Product A", "");
			FormLicenses form = Show();
			// Register first: it is shown only while a licence needs registering, and a failed
			// result hides it.
			foreach (string button in new[] { "buttonRegister", "buttonActivate", "buttonRestore", "buttonCancel" })
			{
				Click(form, button);
				Assert.Equal("1.500 Connection problem. Cannot connect to server.", StatusText(form).Text);
				Assert.NotNull(StatusIcon(form).Image);
				Assert.True(StatusIcon(form).Enabled);
				// After each refusal the form is enabled again and the list is unchanged.
				Assert.True(form.Enabled);
				Assert.Equal(new[] { "Product A|1|Perpetual|ABC-1|Please register" }, Rows(form));
			}
		}

		[Fact]
		public void An_unknown_subcode_shows_the_no_error_message() { Run(nameof(UnknownSubcode)); }

		static void UnknownSubcode()
		{
			Configure("PRODA");
			FormLicenses form = Show();
			ValidationResult result = new ValidationResult();
			result.ErrorCode = 2;
			result.ErrorSubCode = 999;
			form.LicenseValidationResult(result);
			// The status is prefixed with code.subcode, so 2 and 999 give "2.999".
			Assert.Equal("2.999 No error.. This message should not have been displayed!", StatusText(form).Text);
		}

		[Fact]
		public void Remove_asks_for_a_selection_first() { Run(nameof(RemoveWithoutSelection)); }

		static void RemoveWithoutSelection()
		{
			Configure("PRODA");
			WriteLicence("ABC-1", "PRODA", "Product A", "jane");
			FormLicenses form = Show();
			Click(form, "buttonUninstall");
			Assert.Equal("Select a license first!", StatusText(form).Text);
			// Nothing is removed without a selection.
			Assert.Single(Rows(form));
		}

		[Fact]
		public void Product_IDs_come_from_the_registry_then_both_configs() { Run(nameof(ProductIds)); }

		static void ProductIds()
		{
			// Lower case: Mono's registry keeps key names in lower case.
			Configure("b,,c", toolSwids: "c,d", domain: "farm");
			// Subkey names under the domain key "farm" are read as product IDs.
			Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Pridelio\Licenses\farm\a").Close();
			FormLicenses form = Show();
			// Registry IDs come first, then the product setting, then the tool setting. The
			// duplicate "c" is kept.
			Assert.Equal(new[] { "a", "b", "c", "c", "d" }, form.GetSWIDs());
		}
	}
}
