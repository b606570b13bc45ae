/*
 * xUnit tests for the Principal configuration form, run on the test thread in the GUI collection.
 * Each test object builds its own work folder holding a copy of the sample install folder and
 * service table. It sets the config file's port to a newly started appliance, points SERVICE_TABLE
 * at the copied table and writes the registry key that names the install folder and UI language.
 * Start then shows the form and pumps messages until its start-up work has run. Controls are read
 * through private fields by name, Gui answers message boxes, and Dispose closes every form, stops
 * the appliance and deletes the work folder.
 */
using System;
using System.IO;
using System.Linq;
using System.ServiceProcess;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Microsoft.Win32;
using SocksArmor.Plugins.Msnp;
using WizardServicesConf;
using Xunit;

namespace SocksArmor.Tests
{
	/// <summary>
	/// WizardServicesConf over a copy of the sample install folder and service table, the registry
	/// key in a Mono registry of its own, and the appliance stand-in.
	/// </summary>
	[Collection("GUI")]
	public class ServicesConfTests : IDisposable
	{
		/// <summary>
		/// A single registry folder for the whole run, set in the static constructor.
		/// </summary>
		private static readonly string Registry = Path.Combine(Path.GetTempPath(), "services-conf-registry");
		/// <summary>
		/// A fresh folder for each test object, so tests never share copied files.
		/// </summary>
		private readonly string myWork = Path.Combine(Path.GetTempPath(), "services-conf-" + Guid.NewGuid().ToString("N"));
		private readonly Appliance myAppliance = new Appliance();
		private readonly Gui myGui = new Gui();
		private Form myForm;

		static ServicesConfTests()
		{
			// Runs before the first instance exists, so every registry call in these tests uses
			// this folder.
			Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Registry);
		}

		public ServicesConfTests()
		{
			string stubs = Path.Combine(Appliance.Repository, "stubs");
			string install = Path.Combine(myWork, "TrevioEvent2Mail");
			Directory.CreateDirectory(install);
			foreach(string file in Directory.GetFiles(Path.Combine(stubs, "TrevioEvent2Mail")))
				File.Copy(file, Path.Combine(install, Path.GetFileName(file)));
			// Rewrites the copied config so the form connects to this test's appliance port
			// instead of the port stored in the sample.
			File.WriteAllText(ConfigFile, File.ReadAllText(ConfigFile).Replace("<value>4500</value>", "<value>" + myAppliance.Server.Port + "</value>"));
			File.Copy(Path.Combine(stubs, "ServiceControl", "services.xml"), Path.Combine(myWork, "services.xml"));
			// Points SERVICE_TABLE at the copy, so tests that rewrite the table change only this
			// work folder.
			Environment.SetEnvironmentVariable("SERVICE_TABLE", Path.Combine(myWork, "services.xml"));
			// The form saves its configuration to the file URI less "file:///", relative to /.
			Environment.CurrentDirectory = "/";
			// The default key names the work folder with a pt-BR UI; tests that need another case
			// call SetKey again before Start.
			SetKey(myWork, "pt-BR");
		}

		private string ConfigFile
		{
			get { return Path.Combine(myWork, "TrevioEvent2Mail", "TrevioEvent2MailService.exe.config"); }
		}

		private static void SetKey(string folder, string lang)
		{
			// Deletes the whole key first, without throwing when it is absent, so a null folder
			// leaves no key and a null lang leaves no Lang value.
			Microsoft.Win32.Registry.LocalMachine.DeleteSubKeyTree(@"Software\Fenvenex\TrevioUtils", false);
			if(folder == null)
				return;
			RegistryKey key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(@"Software\Fenvenex\TrevioUtils");
			key.SetValue("", folder);
			if(lang != null)
				key.SetValue("Lang", lang);
			key.Close();
		}

		private T Get<T>(string name)
		{
			// Reads a private control field of the current form by name through reflection.
			return Gui.Field<T>(myForm, name);
		}

		private void Start()
		{
			myForm = new Principal();
			myForm.Show();
			// The start-up work runs in one handler of Shown, which sets this label first.
			myGui.Pump(() => Get<Label>("lblMsg").Text != "");
		}

		private static string Resource(string name)
		{
			// Reads a string from the form assembly's resources in the current UI culture, which
			// the form sets at start-up, so expected texts match the language it chose.
			return new System.Resources.ResourceManager("WizardServicesConf.Properties.Resources", typeof(Principal).Assembly)
				.GetString(name, Thread.CurrentThread.CurrentUICulture);
		}

		private void Click(string button)
		{
			// PerformClick runs the handler at once, and DoEvents then handles any messages it
			// posted; a disabled button does nothing.
			Get<Button>(button).PerformClick();
			Application.DoEvents();
		}

		private MsnpVariables Variables
		{
			// Opens a new connection on every read, so each use sees the server's current values.
			get { return Appliance.Msnp(myAppliance.Connect()).Variables; }
		}

		[Fact]
		public void StartFollowsLangFindsTheInstallFolderAndLoads()
		{
			SetKey(myWork, "en-US");
			// Set before Start so the start-up load shows it; the stored value keeps its quotes,
			// and the text box shows it without them.
			Variables.SetValue("utils-mail-subject", "\"Alert\"");

			Start();

			Assert.Equal("en-US", Thread.CurrentThread.CurrentUICulture.Name);
			Assert.Equal("Settings loaded from the SOCKSArmor.", Get<Label>("lblMsg").Text);
			Assert.Equal("Alert", Get<TextBox>("txtEMSubject").Text);
			// The form joins the install folder and the template name with a backslash, writes
			// that into the config file, and shows the stored value again on a second Start.
			string template = Path.Combine(myWork, "TrevioEvent2Mail") + @"\MailFormat.html";
			Assert.Equal(template, Get<TextBox>("txtEMHtmlFile").Text);
			Assert.Equal(myAppliance.Server.Port.ToString(), Get<MaskedTextBox>("txtEMPort").Text);
			Assert.Contains("<value>" + template + "</value>", File.ReadAllText(ConfigFile));
			myForm.Dispose();

			Start();
			Assert.Equal(template, Get<TextBox>("txtEMHtmlFile").Text);
			myForm.Dispose();

			// Without a Lang value the form sets the UI culture to pt-BR, even after the en-US run
			// above.
			SetKey(myWork, null);
			Start();
			Assert.Equal("pt-BR", Thread.CurrentThread.CurrentUICulture.Name);
		}

		[Fact]
		public void StartWithoutKeyOrInstallFolderShowsTheError()
		{
			// With no key there is a single error message box, the mail fields are disabled and
			// every service button is off.
			SetKey(null, null);
			Start();
			Assert.Equal(Resource("strErrorMsg6"), Assert.Single(myGui.Messages));
			Assert.False(Get<TextBox>("txtEMServer").Enabled);
			AssertServiceButtonsDisabled();
			myForm.Dispose();

			SetKey(myWork, "pt-BR");
			// An empty service table also disables the service buttons, and clicking start adds no
			// message beyond the earlier error.
			File.WriteAllText(Path.Combine(myWork, "services.xml"), "<services />");
			Start();
			AssertServiceButtonsDisabled();
			Click("btnStartEventToMail");
			Assert.Empty(myGui.Messages.Skip(1));
			myForm.Dispose();

			// A key naming a folder that does not exist shows a connection status text and
			// disables loading.
			SetKey(Path.Combine(myWork, "missing"), "pt-BR");
			Start();
			Assert.Equal(Resource("strMsgConnection4"), Get<Label>("lblMsg").Text);
			Assert.False(Get<Button>("btnEMLoadSettings").Enabled);
		}

		private void AssertServiceButtonsDisabled()
		{
			Assert.False(Get<Button>("btnStartEventToMail").Enabled || Get<Button>("btnStoptEventToMail").Enabled || Get<Button>("btnApply").Enabled);
		}

		[Fact]
		public void LoadSettingsFillsTheFormOrReportsTheFailure()
		{
			Start();
			// This status text ends the default start-up; the variables are then set through a
			// separate connection, so the load must fetch them from the server.
			Assert.Equal(Resource("strMsgConnection2"), Get<Label>("lblMsg").Text);
			MsnpVariables variables = Variables;
			variables.SetValue("utils-smtp-server", "smtp.example.test");
			variables.SetValue("utils-smtp-port", "2525");
			variables.SetValue("utils-mail-html", "0");
			variables.SetValue("utils-mail-from", "alerts@example.test");
			variables.SetValue("utils-mail-subject", "\"SOCKSArmor alert\"");
			variables.SetValue("utils-notify-event-voice", "1");
			// Html 0 selects plain text, voice 1 checks the voice box, the unset webcam leaves its
			// box clear, and the semicolon list splits into two recipients.
			variables.SetValue("utils-mail-to", "ann@example.test;bob@example.test");

			Click("btnEMLoadSettings");

			Assert.Equal(Resource("strMsgConnection1"), Get<Label>("lblMsg").Text);
			Assert.Equal(new[] { "smtp.example.test", "2525", "alerts@example.test", "SOCKSArmor alert" },
				new[] { Get<TextBox>("txtEMSmtpServer").Text, Get<MaskedTextBox>("txtEMSmtpPort").Text, Get<TextBox>("txtEMSender").Text, Get<TextBox>("txtEMSubject").Text });
			Assert.True(Get<RadioButton>("rbEMPlainText").Checked);
			Assert.True(Get<CheckBox>("cbEMVoice").Checked);
			Assert.False(Get<CheckBox>("cbEMWebCam").Checked);
			Assert.Equal(new[] { "ann@example.test", "bob@example.test" }, Get<ListBox>("lbEMRecipients").Items.Cast<string>());

			// A wrong password gives one message box and a failure status, disables the fields and
			// keeps the tabs on the first page.
			Get<TextBox>("txtEMPassword").Text = "wrong";
			Click("btnEMLoadSettings");
			Assert.Equal(Resource("strMsgCaption6"), Assert.Single(myGui.Messages));
			Assert.Equal(Resource("strMsgConnection3"), Get<Label>("lblMsg").Text);
			Get<TabControl>("tcTabs").SelectedIndex = 1;
			Assert.Equal(0, Get<TabControl>("tcTabs").SelectedIndex);
			Assert.False(Get<TextBox>("txtEMSmtpServer").Enabled);
		}

		[Fact]
		public void ApplyWritesTheConfigurationAndTheAppliance()
		{
			Start();
			// Edits fields across several tabs, after which Apply must write both the config file
			// and the appliance variables without showing a message box.
			Get<TabControl>("tcTabs").SelectedIndex = 1;
			Get<TextBox>("txtEMSmtpServer").Text = "relay.example.test";
			Get<MaskedTextBox>("txtEMSmtpPort").Text = "587";
			Get<TextBox>("txtEMSubject").Text = "New alert";
			Get<TextBox>("txtEMAddRecipient").Text = "ops@example.test";
			Click("btnEMAddRecipient");
			Get<CheckBox>("cbEMWebCam").Checked = true;
			Get<TextBox>("txtEMTextFile").Text = "/srv/templates/alert.txt";
			Get<TextBox>("txtEMUser").Text = "admin";

			Click("btnApply");

			Assert.Empty(myGui.Messages);
			Assert.Contains("<value>/srv/templates/alert.txt</value>", File.ReadAllText(ConfigFile));
			// The server name appears in the appliance data file, so Apply also commits its
			// changes.
			Assert.Contains("relay.example.test", File.ReadAllText(myAppliance.DataFile));
			MsnpVariables variables = Variables;
			// The subject is stored with quotes added, the webcam box as 1 and voice as 0, while
			// html reads 1 with the format left as loaded.
			Assert.Equal(new[] { "relay.example.test", "587", "\"New alert\"", "ops@example.test", "1", "0", "1" },
				new[] { "utils-smtp-server", "utils-smtp-port", "utils-mail-subject", "utils-mail-to", "utils-notify-event-webcam",
					"utils-notify-event-voice", "utils-mail-html" }.Select(name => variables.GetValue<string>(name)));
			myForm.Dispose();

			// A new form loads the applied values again at start-up.
			Start();
			Assert.Equal("New alert", Get<TextBox>("txtEMSubject").Text);
			Assert.True(Get<CheckBox>("cbEMWebCam").Checked);
		}

		[Fact]
		public void RecipientsAreCheckedAddedAndRemovedAfterConfirmation()
		{
			Start();
			Get<TabControl>("tcTabs").SelectedIndex = 1;
			ListBox recipients = Get<ListBox>("lbEMRecipients");
			foreach(string address in new[] { "ann@example.test", "not an address", "bob@example.test" })
			{
				Get<TextBox>("txtEMAddRecipient").Text = address;
				Click("btnEMAddRecipient");
			}
			// The invalid address is refused with one message box and the others are added, with
			// the later one at the top of the list.
			Assert.Equal(new[] { "bob@example.test", "ann@example.test" }, recipients.Items.Cast<string>());
			Assert.Equal(Resource("strMsgCaption4"), Assert.Single(myGui.Messages));
			Assert.True(Get<Button>("btnApply").Enabled);

			recipients.SelectedIndex = 0;
			// Remove asks first: No keeps both items, and Yes removes the selected one.
			myGui.Answers.Enqueue(DialogResult.No);
			Click("btnRemover");
			Assert.Equal(2, recipients.Items.Count);
			myGui.Answers.Enqueue(DialogResult.Yes);
			Click("btnRemover");
			recipients.SelectedIndex = 0;
			myGui.Answers.Enqueue(DialogResult.Yes);
			// The Delete key reaches the list through its protected OnPreviewKeyDown and, after a
			// Yes, removes the last item.
			Gui.Call(recipients, "OnPreviewKeyDown", new PreviewKeyDownEventArgs(Keys.Delete));
			Assert.Empty(recipients.Items);
		}

		[Fact]
		public void BrowseOpensTheDialogInTheTemplateFolder()
		{
			Start();
			Get<TabControl>("tcTabs").SelectedIndex = 3;
			OpenFileDialog dialog = Get<OpenFileDialog>("ofDialog");
			string chosen = Path.Combine(myWork, "TrevioEvent2Mail", "MailFormat.txt");
			string folder = null, filter = null;
			// The file dialog runs modally, so Gui's timer passes it here; the callback records
			// the start folder and filter, then picks the file through the dialog's private
			// controls.
			myGui.OnDialog = delegate(Form form)
			{
				folder = dialog.InitialDirectory;
				filter = dialog.Filter;
				Gui.Field<ComboBox>(dialog, "fileNameComboBox").Text = chosen;
				Gui.Field<Button>(dialog, "openSaveButton").PerformClick();
			};

			Click("btnEMTextFile");

			Assert.Equal(Path.Combine(myWork, "TrevioEvent2Mail"), folder);
			Assert.Equal(Resource("strFilterTextFiles"), filter);
			Assert.Equal(chosen, Get<TextBox>("txtEMTextFile").Text);
		}

		[Fact]
		public void ServiceStartsAndStopsThroughTheServiceTable()
		{
			Start();
			// Reads the service state through ServiceController; the finally block stops the
			// service if an assertion failed while it was running.
			ServiceController service = new ServiceController("TrevioEvent2MailService");
			Assert.True(Get<Button>("btnStartEventToMail").Enabled);
			Assert.False(Get<Button>("btnStoptEventToMail").Enabled);
			try
			{
				Click("btnStartEventToMail");
				Assert.Equal(ServiceControllerStatus.Running, service.Status);
				Assert.False(Get<Button>("btnStartEventToMail").Enabled);
				Click("btnStoptEventToMail");
				Assert.Equal(ServiceControllerStatus.Stopped, service.Status);
				Assert.True(Get<Button>("btnStartEventToMail").Enabled);

				Get<TabControl>("tcTabs").SelectedIndex = 1;
				Get<TextBox>("txtEMSmtpServer").Text = "changed.example.test";
				// After a field edit, start asks first; answering No shows one message box and
				// leaves the service stopped.
				myGui.Answers.Enqueue(DialogResult.No);
				Click("btnStartEventToMail");
				Assert.Equal(Resource("strMsgCaption3"), Assert.Single(myGui.Messages));
				Assert.Equal(ServiceControllerStatus.Stopped, service.Status);
			}
			finally
			{
				if(service.Status == ServiceControllerStatus.Running)
					service.Stop();
			}
		}

		[Fact]
		public void TabsWaitForALoadAndCancelCloses()
		{
			// Blanks the stored user in the config, so start-up loads nothing and the tabs stay on
			// the first page with this status text.
			File.WriteAllText(ConfigFile, File.ReadAllText(ConfigFile).Replace("<value>admin</value>", "<value></value>"));
			Start();
			TabControl tabs = Get<TabControl>("tcTabs");
			tabs.SelectedIndex = 2;
			Assert.Equal(0, tabs.SelectedIndex);

			Assert.Equal(Resource("strMsgCaption10"), Get<Label>("lblMsg").Text);

			Click("btnCancel");
			// Cancel closes the form, and pumping waits until it is disposed or hidden.
			myGui.Pump(() => myForm.IsDisposed || !myForm.Visible);
		}

		public void Dispose()
		{
			// Forms are disposed first, then the appliance is stopped, then the work folder is
			// deleted.
			myGui.Dispose();
			myAppliance.Dispose();
			Directory.Delete(myWork, true);
		}
	}
}
