/*
 * Drives the Active Directory import wizard from end to end. Each test builds a connection page
 * and a tree page in a WizardForm, with the wizard's saved settings pointed at a freshly started
 * LDAP server and at an Appliance. It then types, clicks and fires drag handlers through the Gui
 * helper's reflection calls, and checks the tree views, the texts gathered in myGui.Messages, and
 * the appliance store as read back over MsnpPlugin. The constructor writes the settings before any
 * page is built, and the first test asserts that the connection page shows them. Dispose ends the
 * LDAP server through the pid file in the per-test directory.
 */
using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using System.Xml;
using NorlalorUtils.Controllers;
using SocksArmor.Plugins.Msnp;
using WizardADImport.Panels;
using Xunit;

namespace SocksArmor.Tests
{
	/// <summary>
	/// The import wizard as Program builds it, over the Active Directory stand-in (slapd with the
	/// sample directory) and the appliance stand-in.
	/// </summary>
	[Collection("GUI")]
	public class ADImportTests : IDisposable
	{
		/// <summary>
		/// A new directory under the temp folder for each test instance, named by a Guid in "N"
		/// form (32 hex digits, no dashes); the script gets it as its second argument, and Dispose
		/// looks for slapd.pid in it.
		/// </summary>
		private readonly string myLdap = Path.Combine(Path.GetTempPath(), "ad-" + Guid.NewGuid().ToString("N"));
		private readonly int myLdapPort;
		private readonly Appliance myAppliance = new Appliance();
		private readonly Gui myGui = new Gui();
		private WizardForm myWizard;
		private ConnectionPage myConnection;
		private OrganizationTreeManagement myTree;

		public ADImportTests()
		{
			// Binding to port 0 lets the system pick a free loopback port, whose number is read
			// and then released at once so that the LDAP server can listen on it.
			TcpListener free = new TcpListener(IPAddress.Loopback, 0);
			free.Start();
			myLdapPort = ((IPEndPoint)free.LocalEndpoint).Port;
			free.Stop();
			// Passes the repository path, the chosen port and the data directory to the start
			// script, and waits for the script to exit before any setting names that server.
			Process.Start("bash", String.Format("{0}/stubs/ldap/start-ldap.sh {1} {2}", Appliance.Repository, myLdapPort, myLdap)).WaitForExit();

			// Writes the logons the wizard reads: the LDAP address with the chosen port, and the
			// appliance on loopback at the port its server actually listens on. No password is set
			// here, and the first test asserts that both password boxes start empty.
			SettingsBase settings = Settings;
			settings["adServer"] = "127.0.0.1:" + myLdapPort;
			settings["adDomain"] = "example.test";
			settings["adUser"] = "cn=admin,dc=example,dc=test";
			settings["saServer"] = "127.0.0.1";
			settings["saPort"] = myAppliance.Server.Port.ToString();
			settings["saUser"] = "admin";
		}

		private static ApplicationSettingsBase Settings
		{
			// Looks up WizardADImport.Properties.Settings in the assembly that holds
			// ConnectionPage and reads its static Default property through GetValue(null); if the
			// type is missing, GetType gives null and this line throws a NullReferenceException.
			get { return (ApplicationSettingsBase)typeof(ConnectionPage).Assembly.GetType("WizardADImport.Properties.Settings").GetProperty("Default").GetValue(null); }
		}

		private T Get<T>(object owner, string name)
		{
			return Gui.Field<T>(owner, name);
		}

		private void Start()
		{
			// Fresh pages are built for each test, and Pump is given the condition that the
			// connection page is current and txtSaUser holds text, which is how these tests tell
			// that the page has filled its boxes.
			myConnection = new ConnectionPage();
			myTree = new OrganizationTreeManagement();
			myWizard = new WizardForm("Active Directory Import", myConnection, myTree);
			myWizard.Show();
			myGui.Pump(() => myWizard.CurrentPage == myConnection && Get<TextBox>(myConnection, "txtSaUser").Text != "");
		}

		private void Type(string box, string text)
		{
			TextBox field = Get<TextBox>(myConnection, box);
			field.Text = text;
			// Sets Text directly, then invokes the box's protected OnLeave by reflection, so
			// whatever the page does when focus leaves a box runs as it would after real typing.
			Gui.Call(field, "OnLeave", EventArgs.Empty);
		}

		private void Press(Control owner, string button)
		{
			Gui.Field<Button>(owner, button).PerformClick();
			// PerformClick raises Click; DoEvents then runs the queued window messages before the
			// caller checks the outcome.
			Application.DoEvents();
		}

		/// <summary>
		/// Logs on with the right passwords and moves to the tree page.
		/// </summary>
		private void OpenTree()
		{
			Start();
			Type("txtAdPassword", "secret");
			Type("txtSaPassword", "admin");
			Press(myConnection, "btnTestConnection");
			Press(myWizard, "btnNext");
			myGui.Pump(() => myWizard.CurrentPage == myTree && SA.Nodes.Count > 0);
			// Cleared so that a test on the tree page sees only texts raised after the load,
			// because the connection test run just before this adds its own report.
			myGui.Messages.Clear();
		}

		private TreeView SA
		{
			get { return Get<TreeView>(myTree, "tvSA"); }
		}

		private TreeView AD
		{
			get { return Get<TreeView>(myTree, "tvAD"); }
		}

		private MsnpPlugin Msnp
		{
			// Every read makes a new myAppliance.Connect() call, apart from the connection that
			// the wizard keeps in saServer.
			get { return Appliance.Msnp(myAppliance.Connect()); }
		}

		private static TreeNode Find(TreeView tree, string name)
		{
			// Searches the whole tree by node Name, not Text; Single throws when the key is
			// missing or appears twice, so each lookup also checks that the key is unique.
			return tree.Nodes.Find(name, true).Single();
		}

		/// <summary>
		/// Waits for the update timer to clear the colors of pending changes.
		/// </summary>
		private void Settle()
		{
			// Pump runs until the tree page's private tmrUpdate timer is disabled.
			myGui.Pump(() => !Get<Timer>(myTree, "tmrUpdate").Enabled);
		}

		[Fact]
		public void StartShowsTheSavedLogonsWithoutPasswords()
		{
			Start();

			// Eight boxes in this order must show what the constructor saved, with both password
			// boxes empty.
			Assert.Equal(new[] { "127.0.0.1:" + myLdapPort, "example.test", "cn=admin,dc=example,dc=test", "127.0.0.1", myAppliance.Server.Port.ToString(), "admin", "", "" },
				new[] { "txtAdServer", "txtAdDomain", "txtAdUser", "txtSaServer", "txtSaPort", "txtSaUser", "txtAdPassword", "txtSaPassword" }
					.Select(box => Get<TextBox>(myConnection, box).Text));
			Assert.False(Get<Button>(myWizard, "btnBack").Enabled);
		}

		[Fact]
		public void ConnectionTestReportsEachSideAndGuardsNext()
		{
			Start();
			// Only the appliance password is right here, so the report is No for the directory and
			// Yes for the appliance, and Next keeps the connection page with a warning.
			Type("txtSaPassword", "admin");
			Press(myConnection, "btnTestConnection");
			Assert.Equal("Active Directory: No " + Environment.NewLine + "SOCKSArmor: Yes ", myGui.Messages.Last());
			Press(myWizard, "btnNext");
			Assert.Equal("Check your Connection Information before continuing", myGui.Messages.Last());
			Assert.Same(myConnection, myWizard.CurrentPage);

			Type("txtAdPassword", "secret");
			// A port that isn't a number makes the appliance side fail while the directory side,
			// now with its password, succeeds.
			Type("txtSaPort", "port");
			Press(myConnection, "btnTestConnection");
			Assert.Equal("Active Directory: Yes " + Environment.NewLine + "SOCKSArmor: No ", myGui.Messages.Last());
			Type("txtSaPort", myAppliance.Server.Port.ToString());
			Type("txtSaPassword", "wrong");
			Press(myConnection, "btnTestConnection");
			Assert.EndsWith("SOCKSArmor: No ", myGui.Messages.Last());

			Type("txtSaPassword", "admin");
			// A bind DN with a space after the comma must still connect, and after Next the
			// reloaded settings keep it exactly as typed, space included.
			Type("txtAdUser", "cn=admin, dc=example,dc=test");
			Press(myConnection, "btnTestConnection");
			Assert.Equal("Active Directory: Yes " + Environment.NewLine + "SOCKSArmor: Yes ", myGui.Messages.Last());
			Press(myWizard, "btnNext");
			Assert.Same(myTree, myWizard.CurrentPage);

			// Reload rereads the persisted settings, so the next assertion checks what Next saved
			// and not only the value in memory.
			Settings.Reload();
			Assert.Equal("cn=admin, dc=example,dc=test", Settings["adUser"]);
		}

		[Fact]
		public void TreePageLoadsTheDirectoryAndTheAppliance()
		{
			OpenTree();

			TreeNode root = AD.Nodes[0];
			Assert.Equal("example", root.Text);
			Assert.Equal(new[] { "Sales", "Human Resources" }, root.Nodes.Cast<TreeNode>().Select(n => n.Text));
			// The directory unit shown as "Human Resources" is keyed Human_Resources, with its
			// space turned into an underscore.
			Assert.Equal("Human_Resources", root.Nodes[1].Name);
			TreeNode bill = Find(AD, "bill_jones_example_test");
			// Text, tooltip and image key are checked together; the two sample users differ in
			// image key, user_disable for one and user_enable for the other.
			Assert.Equal(new[] { "Bill Jones", "bill.jones@example.test", "user_disable" }, new[] { bill.Text, bill.ToolTipText, bill.ImageKey });
			Assert.Equal("user_enable", Find(AD, "ann_smith_example_test").ImageKey);
			System.Drawing.Bitmap closed = (System.Drawing.Bitmap)Get<ImageList>(myTree, "ilTree").Images["folder_close"];
			// Every one of 256 pixels of folder_close must be fully transparent; i gives the row
			// as i / 16 and the column as i % 16, so i = 17 is pixel (1, 1), and the image must be
			// at least 16 by 16.
			Assert.All(Enumerable.Range(0, 256), i => Assert.Equal(0, closed.GetPixel(i % 16, i / 16).A));

			// On the appliance side, a unit is keyed by its path and shows its last part as text.
			TreeNode sales = Find(SA, "/Sales");
			Assert.Equal("Sales", sales.Text);
			Assert.Equal(new[] { "Alice" }, sales.Nodes.Cast<TreeNode>().Select(n => n.Text));
			Assert.Empty(myGui.Messages);
		}

		[Fact]
		public void ImportCopiesCheckedUnitsAndUsersUnderTheSelectedNode()
		{
			((MsnpNode)Msnp.Root["/Sales"]).Add(new MsnpNode("/Sales/East"));
			// Bill Jones stands at the appliance's root before the tree loads.
			MsnpPlugin setup = Msnp;
			// The person is put into the object list and at the root before OpenTree, so the tree
			// loads it there, and the later imports must find it rather than add it again.
			MsnpPerson bill = new MsnpPerson("bill_jones_example_test", "bill.jones@example.test");
			setup.Objects.Add(bill);
			setup.Root.Add(bill);
			OpenTree();
			// One unit and two users are checked in the directory tree, and the appliance root is
			// selected as the import target.
			Find(AD, "Human_Resources").Checked = true;
			Find(AD, "ann_smith_example_test").Checked = true;
			Find(AD, "bill_jones_example_test").Checked = true;
			SA.SelectedNode = SA.Nodes[0];

			Press(myTree, "btnAdtoSa");

			Assert.Empty(myGui.Messages);
			TreeNode hr = SA.Nodes[0].Nodes.Cast<TreeNode>().Single(n => n.Text == "Human Resources");
			// A freshly imported node carries the page's Added color until Settle, after which it
			// takes the tree's own back color.
			Assert.Equal(Color(myTree, "Added"), hr.BackColor);
			MsnpPlugin msnp = Msnp;
			// The imported unit sits at /Human_Resources, its key as a path, and holds its single
			// directory user with name, handle and friendly name copied over.
			MsnpNode node = (MsnpNode)msnp.Root["/Human_Resources"];
			MsnpPerson carla = node.GetUsers().Single();
			Assert.Equal(new[] { "carla_diaz_example_test", "carla.diaz@example.test", "Carla Diaz" }, new[] { carla.Name, carla.Handle, carla.Friendly });
			Assert.Contains("ann_smith_example_test", msnp.Root.GetUsers().Select(p => p.Name));
			Settle();
			Assert.Equal(SA.BackColor, hr.BackColor);

			// Imported again, the unit and the user copied in this session stand once, and so
			// does the user loaded at the root.
			Press(myTree, "btnAdtoSa");
			Assert.Single(SA.Nodes[0].Nodes.Cast<TreeNode>(), n => n.Text == "Human Resources");
			Assert.Single(SA.Nodes[0].Nodes.Cast<TreeNode>(), n => n.Text == "Ann Smith");
			// Find with false searches only the root's direct children, so the person loaded there
			// stands exactly once; the next line checks the same on the appliance.
			Assert.Single(SA.Nodes[0].Nodes.Find("bill_jones_example_test", false));
			Assert.Single(Msnp.Root.GetUsers(), p => p.Name == "bill_jones_example_test");

			// East stands under /Sales already, so it is skipped with its users; Bill Jones joins
			// Sales once, however often he is imported.
			SA.SelectedNode = Find(SA, "/Sales");
			Find(AD, "Human_Resources").Checked = false;
			Find(AD, "East").Checked = true;
			Find(AD, "bill_jones_example_test").Checked = true;
			// Pressed twice so that the assertions below show that a second import adds nothing.
			Press(myTree, "btnAdtoSa");
			Press(myTree, "btnAdtoSa");
			Assert.Single(Find(SA, "/Sales").Nodes.Cast<TreeNode>(), n => n.Text == "East");
			Assert.Single(Find(SA, "/Sales").Nodes.Cast<TreeNode>(), n => n.Text == "Bill Jones");
			Assert.Empty(((MsnpNode)Msnp.Root["/Sales/East"]).GetUsers());
			Assert.Single(((MsnpNode)Msnp.Root["/Sales"]).GetUsers(), p => p.Name == "bill_jones_example_test");

			// So is Sales under the root.
			SA.SelectedNode = SA.Nodes[0];
			Find(AD, "Sales").Checked = true;
			Press(myTree, "btnAdtoSa");
			Assert.Single(SA.Nodes[0].Nodes.Cast<TreeNode>(), n => n.Text == "Sales");
		}

		private static System.Drawing.Color Color(object page, string name)
		{
			// Reads a private Color field of the page by name, such as Added or Removed.
			return Gui.Field<System.Drawing.Color>(page, name);
		}

		/// <summary>
		/// Drags the node over the target as the mouse does, one DragOver after another, and drops
		/// it there when the tree allows it.
		/// </summary>
		private void Drop(TreeNode drop, TreeNode target)
		{
			target.EnsureVisible();
			// EnsureVisible scrolls the target into view so that its Bounds lie inside the tree,
			// and the point one pixel inside its top-left corner is turned into screen
			// coordinates, as DragEventArgs carries them.
			System.Drawing.Point over = SA.PointToScreen(new System.Drawing.Point(target.Bounds.X + 1, target.Bounds.Y + 1));
			// The node is packed under the TreeNode type's full name, with Move allowed and None
			// as the starting effect, so e.Effect afterwards shows what the handler chose.
			DragEventArgs e = new DragEventArgs(new DataObject("System.Windows.Forms.TreeNode", drop), 0, over.X, over.Y, DragDropEffects.Move, DragDropEffects.None);
			Gui.Call(myTree, "tvSA_DragOver", SA, e);
			Gui.Call(myTree, "tvSA_DragOver", SA, e);
			// Only a handler that set Move leads to the drop; a refused target leaves Effect at
			// None, and nothing is dropped.
			if(e.Effect == DragDropEffects.Move)
				Gui.Call(myTree, "tvSA_DragDrop", SA, e);
		}

		[Fact]
		public void DragAndDropMovesWithinTheApplianceAndCopiesFromTheDirectory()
		{
			OpenTree();
			TreeNode root = SA.Nodes[0];
			Drop(Find(SA, "/Sales"), Find(SA, "alice"));
			// A unit dropped from the directory tree is copied to the appliance root; Settle
			// follows because a node still colored as pending refuses drops, as checked further
			// down.
			Drop(Find(AD, "Human_Resources"), root);
			Settle();
			TreeNode hr = Find(SA, "Human_Resources");
			Drop(Find(SA, "/Sales"), hr);
			Settle();
			Drop(Find(SA, "alice"), hr);
			Settle();

			MsnpNode moved = (MsnpNode)Msnp.Root["/Human_Resources/Sales"];
			Assert.Empty(moved.GetUsers());
			// The moved /Sales unit keeps no users, and the new unit lists its copied directory
			// user first and the moved person second, in the order they arrived.
			Assert.Equal(new[] { "carla_diaz_example_test", "alice" }, ((MsnpNode)Msnp.Root["/Human_Resources"]).GetUsers().Select(p => p.Name));
			Assert.Same(hr, Find(SA, "/Sales").Parent);

			// Refused: onto itself, onto a descendant, a person already there, onto a pending node.
			Drop(hr, hr);
			Drop(hr, Find(SA, "/Sales"));
			// Tag holds the node's path; an unchanged Tag shows that both refused drops left the
			// unit in place.
			Assert.Equal("/Human_Resources", hr.Tag);
			Drop(Find(AD, "carla_diaz_example_test"), hr);
			// The root is painted as pending by hand so that the drop below tests the refusal of
			// pending targets.
			root.BackColor = Color(myTree, "Added");
			Drop(Find(SA, "alice"), root);
			// Still two users: copying the same directory user again and dropping onto the pending
			// root added none.
			Assert.Equal(2, ((MsnpNode)Msnp.Root["/Human_Resources"]).GetUsers().Length);
			Assert.Equal(new[] { "/Human_Resources" }, Msnp.Root.GetNodes().Select(n => n.Name));
			Assert.Empty(myGui.Messages);
		}

		[Fact]
		public void DeleteFromTheContextMenuRemovesOnTheAppliance()
		{
			((MsnpNode)Msnp.Root["/Sales"]).Add(new MsnpNode("/Sales/East"));
			OpenTree();
			MenuItem delete = Get<ContextMenu>(myTree, "cmSA").MenuItems[0];

			SA.SelectedNode = Find(SA, "alice");
			// Queues Yes as the Gui helper's answer to the next question asked.
			myGui.Answers.Enqueue(DialogResult.Yes);
			delete.PerformClick();
			Assert.Equal(Color(myTree, "Removed"), Find(SA, "alice").BackColor);
			Settle();
			Assert.Empty(SA.Nodes.Find("alice", true));
			// The person node is marked Removed, then gone after Settle, yet the person object
			// still exists on the appliance.
			Assert.NotNull(Msnp.Root["alice"]);

			SA.SelectedNode = Find(SA, "/Sales");
			myGui.Answers.Enqueue(DialogResult.Yes);
			delete.PerformClick();
			Settle();
			Assert.Null(Msnp.Root["/Sales"]);
			Assert.Null(Msnp.Root["/Sales/East"]);
			// Deleting a unit takes its subunit with it, and the subunit's path shows up in the
			// page's static Log.
			Assert.Contains("/Sales/East", OrganizationTreeManagement.Log);

			SA.SelectedNode = SA.Nodes[0];
			myGui.Answers.Enqueue(DialogResult.Yes);
			delete.PerformClick();
			Settle();
			// Deleting the root leaves the one root node in the tree and a root on the appliance.
			Assert.Single(SA.Nodes);
			Assert.NotNull(Msnp.Root);
		}

		[Fact]
		public void ChangesOfOtherConnectionsReloadTheTree()
		{
			OpenTree();
			SA.SelectedNode = Find(SA, "/Sales");
			Find(AD, "Human_Resources").Checked = true;
			Press(myTree, "btnAdtoSa");
			Settle();
			Assert.Empty(myGui.Messages);

			((MsnpNode)Msnp.Root["/Sales"]).Add(new MsnpNode("/Sales/West"));

			// Waits until both a message has come and the node added over a separate connection
			// shows in the wizard's tree.
			myGui.Pump(() => myGui.Messages.Count > 0 && SA.Nodes.Find("/Sales/West", true).Length > 0);
			Assert.Equal("There are errors to export users", myGui.Messages.Single());
		}

		[Fact]
		public void AddTreeNodeAndRenameNodesFollowTheAppliance()
		{
			OpenTree();
			SocksArmor.RemoteServer server = myAppliance.Connect();
			MsnpPlugin msnp = Appliance.Msnp(server);
			MsnpNode sales = (MsnpNode)msnp.Root["/Sales"];
			sales.Add(new MsnpNode("/Sales/North"));
			sales.Add((MsnpPerson)msnp.Root["bob"]);
			sales.Remove((MsnpPerson)msnp.Root["alice"]);
			XmlDocument payload = new XmlDocument();
			// The reply's inner XML is the serialized node element, loaded as its own document so
			// that its user and node children can be selected.
			payload.LoadXml(server.Request("msnp serialize /Sales").InnerXml);

			myTree.AddTreeNode(SA, "Sales", "/Sales", payload.DocumentElement.SelectNodes("user"), payload.DocumentElement.SelectNodes("node"), server);

			Assert.Equal(new[] { "alice", "bob", "/Sales/North" }, Find(SA, "/Sales").Nodes.Cast<TreeNode>().Select(n => n.Name));
			// The person taken out is still shown but marked Removed, while the person and the
			// unit put in are marked Added; persons come before the unit.
			Assert.Equal(new[] { Color(myTree, "Removed"), Color(myTree, "Added"), Color(myTree, "Added") },
				Find(SA, "/Sales").Nodes.Cast<TreeNode>().Select(n => n.BackColor));
			// The same change again finds the units it already shows; a unit added at the root is read there.
			myTree.AddTreeNode(SA, "Sales", "/Sales", payload.DocumentElement.SelectNodes("user"), payload.DocumentElement.SelectNodes("node"), server);
			Assert.Equal(3, Find(SA, "/Sales").Nodes.Count);
			((MsnpNode)msnp.Root["/"]).Add(new MsnpNode("/Support"));
			payload.LoadXml(server.Request("msnp serialize /").InnerXml);
			// The root is passed with empty text and the path "/".
			myTree.AddTreeNode(SA, "", "/", payload.DocumentElement.SelectNodes("user"), payload.DocumentElement.SelectNodes("node"), server);
			Assert.Equal(new[] { "/Sales", "/Support" }, SA.Nodes[0].Nodes.Cast<TreeNode>().Select(n => n.Name));

			XmlElement reply = server.Request("msnp rename /Sales/North /Sales/South");
			// Selects the old and new attributes of every renamed element in the rename reply.
			myTree.RenameNodes(SA, reply.SelectNodes("renamed/@old|renamed/@new"), server);
			TreeNode south = Find(SA, "/Sales/South");
			Assert.Equal(new[] { "/Sales/South", "South" }, new[] { south.Tag, south.Text });

			// A renamed unit's subunits keep their own text.
			reply = server.Request("msnp rename /Sales /Market");
			myTree.RenameNodes(SA, reply.SelectNodes("renamed/@old|renamed/@new"), server);
			Assert.Equal(new[] { "/Market/South", "South" }, new[] { south.Tag, south.Text });

			// A renamed person is found under its new name, not created again under the old one.
			reply = server.Request("msnp rename bob robert");
			myTree.RenameNodes(SA, reply.SelectNodes("renamed/@old|renamed/@new"), server);
			Assert.Equal("/Market/robert", Find(SA, "robert").Tag);
			Assert.DoesNotContain(msnp.Objects.PersonObjects, p => p.Name == "bob");
			// The Log also holds a timestamped line in dd/dd/dddd dd:dd form; the pattern escapes
			// the message's parentheses and dots.
			Assert.Matches(@"\d\d/\d\d/\d{4} \d\d:\d\d >> Get Users from Campus Solution \(PSSA_NEW_USER_VW\) \.\.", OrganizationTreeManagement.Log);
		}

		[Fact]
		public void LeavingTheTreePageDisconnectsAndShowingItReconnects()
		{
			OpenTree();
			// The page's own saServer connection is taken so that the test can check it closes on
			// Back and opens again on Next.
			SocksArmor.RemoteServer server = Get<SocksArmor.RemoteServer>(myTree, "saServer");
			Press(myWizard, "btnBack");
			Assert.False(server.IsConnected);
			Assert.Same(myConnection, myWizard.CurrentPage);

			((MsnpNode)Msnp.Root["/"]).Add(new MsnpNode("/Support"));
			Press(myWizard, "btnNext");
			Assert.True(server.IsConnected);
			// Showing the page again reloads both trees: the unit added meanwhile appears, and the
			// directory root still lists exactly two units.
			Assert.Single(SA.Nodes.Find("/Support", true));
			Assert.Equal(2, AD.Nodes[0].Nodes.Count);
			Assert.Empty(myGui.Messages);

			Press(myWizard, "btnNext");
			Assert.False(server.IsConnected);
			// After the last Next, the wizard counts as finished whether it is disposed or only
			// hidden.
			Assert.True(myWizard.IsDisposed || !myWizard.Visible);
		}

		public void Dispose()
		{
			myGui.Dispose();
			myAppliance.Dispose();
			// Only a pid file the server wrote is read; kill gets the trimmed pid, and WaitForExit
			// waits for kill itself, not for the server.
			string pid = Path.Combine(myLdap, "slapd.pid");
			if(File.Exists(pid))
				Process.Start("kill", File.ReadAllText(pid).Trim()).WaitForExit();
		}
	}
}
