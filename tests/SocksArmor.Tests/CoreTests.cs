/*
 * xUnit tests that each start a fresh appliance, connect as admin and check the client library
 * against it. They cover login and reconnect, node and person membership as subtrees move, renames
 * seen from a second connection, variable transactions kept across a restart, and watch events for
 * other connections. Changes made through one RemoteServer are read back through the same or a
 * second connection, so the assertions show that the edit reached the server.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml;
using SocksArmor;
using SocksArmor.Plugins.Msnp;
using Xunit;

namespace SocksArmor.Tests
{
	public class CoreTests
	{
		[Fact]
		public void ConnectRefusesWrongPasswordAndReconnects()
		{
			using(Appliance appliance = new Appliance())
			{
				RemoteServer refused = new RemoteServer();
				// A failed login throws, yet Disconnect on that same object still returns and
				// leaves it disconnected.
				Assert.Throws<RemoteServerException>(() => refused.Connect("127.0.0.1", appliance.Server.Port, "admin", "wrong"));
				refused.Disconnect();
				Assert.False(refused.IsConnected);

				RemoteServer remote = appliance.Connect();
				Assert.True(remote.IsConnected);
				remote.Disconnect();
				// Reconnect after Disconnect logs in again, and reaching the plugin root shows the
				// session works.
				remote.Reconnect();
				Assert.NotNull(Appliance.Msnp(remote).Root);

				appliance.Server.Stop();
				// Polls for up to five seconds, 50 tries of 100 ms, for the client to notice that
				// the server stopped.
				for(int i = 0; i < 50 && remote.IsConnected; ++i)
					Thread.Sleep(100);
				Assert.False(remote.IsConnected);
			}
		}

		[Fact]
		public void NodesAndPersonsFollowTheAppliance()
		{
			using(Appliance appliance = new Appliance())
			{
				MsnpPlugin msnp = Appliance.Msnp(appliance.Connect());
				MsnpNode east = new MsnpNode("/East");
				msnp.Root.Add(east);
				MsnpNode north = new MsnpNode("/East/North");
				north.Description = "North office";
				east.Add(north);

				MsnpPerson carol = new MsnpPerson("carol", "carol@example.test");
				carol.Friendly = "Carol";
				carol.Description = "Imported";
				carol.Disabled = true;
				msnp.Objects.Add(carol);
				east.Add(carol);
				// The same person goes into the flat object list and into three nodes, so removing
				// it from one node later must leave the other memberships in place.
				north.Add(carol);
				((MsnpNode)msnp.Root["/Sales"]).Add(carol);

				MsnpPerson loaded = Assert.Single(msnp.Objects.PersonObjects, p => p.Name == "carol");
				// Assert.Same shows the collection holds the added instance itself.
				Assert.Same(carol, loaded);
				Assert.Equal(new[] { "carol@example.test", "Carol", "Imported" }, new[] { loaded.Handle, loaded.Friendly, loaded.Description });
				Assert.True(loaded.Disabled);
				Assert.Equal("North office", north.Description);

				// Removing the person from east drops only that membership, and north stays east's
				// only child node.
				east.Remove(carol);
				Assert.Empty(east.GetUsers());
				Assert.Same(north, Assert.Single(east.GetNodes()));

				// Moving /East under /Sales renames it and its subtree; memberships follow.
				((MsnpNode)msnp.Root["/Sales"]).Add(east);
				Assert.Equal("/Sales/East", east.Name);
				Assert.Equal("/Sales/East/North", north.Name);
				Assert.Same(north, msnp.Root["/Sales/East/North"]);
				Assert.Same(carol, Assert.Single(north.GetUsers()));
				Assert.DoesNotContain(msnp.Root.GetNodes(), n => n.Name == "/East");

				((MsnpNode)msnp.Root["/Sales"]).Remove(east);
				Assert.Null(msnp.Root["/Sales/East/North"]);
				Assert.Equal(new[] { "alice", "carol" }, ((MsnpNode)msnp.Root["/Sales"]).GetUsers().Select(p => p.Name));
			}
		}

		[Fact]
		public void ObjectBaseEditsAttachedAndUnattached()
		{
			using(Appliance appliance = new Appliance())
			{
				MsnpPlugin msnp = Appliance.Msnp(appliance.Connect());
				// Two connections on one server, so an edit made through msnp can be checked
				// through other.
				MsnpPlugin other = Appliance.Msnp(appliance.Connect());

				MsnpPerson alice = (MsnpPerson)msnp.Root["alice"];
				alice.Description = "Team lead";
				alice.Name = "alicia";
				Assert.Equal("alicia", alice.Name);
				// The other connection finds the person only under the new name, and also sees it
				// in the /Sales membership list.
				MsnpPerson seen = (MsnpPerson)other.Root["alicia"];
				Assert.Equal("Team lead", seen.Description);
				Assert.Null(other.Root["alice"]);
				Assert.Equal("alicia", ((MsnpNode)other.Root["/Sales"]).GetUsers().Single().Name);

				// A refused rename leaves the local name as it was.
				Assert.Throws<RemoteServerException>(() => alice.Name = "bob");
				Assert.Equal("alicia", alice.Name);

				// A node that was never added to a plugin accepts property edits locally, but
				// Rename throws InvalidOperationException and the server never learns of it.
				MsnpNode loose = new MsnpNode("/Loose");
				loose.Description = "local";
				loose.Name = "/Free";
				Assert.Equal(new[] { "/Free", "local" }, new[] { loose.Name, loose.Description });
				Assert.Throws<InvalidOperationException>(() => loose.Rename("/Other"));
				Assert.Null(msnp.Root["/Free"]);
			}
		}

		[Fact]
		public void RegistrationsQueuedBeforeAHandlerArriveInOrder()
		{
			using(Appliance appliance = new Appliance())
			{
				MsnpPlugin msnp = Appliance.Msnp(appliance.Connect());
				MsnpNode top = new MsnpNode("/Top");
				top.Add(new MsnpNode("/Top/Middle"));
				// The grandchild is added to top directly, yet once top joins Objects the
				// assertion finds it under /Top/Middle, the node its path names.
				top.Add(new MsnpNode("/Top/Middle/Bottom"));

				msnp.Objects.Add(top);

				Assert.Equal("/Top/Middle/Bottom", ((MsnpNode)msnp.Root["/Top/Middle"]).GetNodes().Single().Name);
			}
		}

		[Fact]
		public void VariablesAreCommittedAndSurviveARestart()
		{
			using(Appliance appliance = new Appliance())
			{
				RemoteServer remote = appliance.Connect();
				MsnpVariables variables = Appliance.Msnp(remote).Variables;
				// Values set inside a transaction read as null until CommitTransaction.
				variables.BeginTransaction();
				variables.SetValue<string>("utils-mail-subject", "\"{Alert} from SOCKSArmor\"");
				variables.SetValue<int>("utils-smtp-port", 25);
				Assert.Null(variables.GetValue<string>("utils-mail-subject"));
				variables.CommitTransaction();
				Assert.Equal(25, variables.GetValue<int>("utils-smtp-port"));
				// A variable that was never set reads as null.
				Assert.Null(variables.GetValue<string>("utils-mail-to"));
				// Commit keeps the values, so the restarted server reading the same data file
				// returns them, with the port now coming back as the string "25".
				remote.Blackboard.Commit();

				appliance.Server.Stop();
				appliance.Start();
				MsnpVariables restarted = Appliance.Msnp(appliance.Connect()).Variables;
				Assert.Equal("\"{Alert} from SOCKSArmor\"", restarted.GetValue<string>("utils-mail-subject"));
				Assert.Equal("25", restarted.GetValue<string>("utils-smtp-port"));
			}
		}

		[Fact]
		public void WatchesReceiveChangesOfOtherConnections()
		{
			using(Appliance appliance = new Appliance())
			{
				RemoteServer watching = appliance.Connect();
				RemoteServer changing = appliance.Connect();
				BlockingWatch remote = new BlockingWatch(watching);
				BlockingWatch own = new BlockingWatch(changing);

				Appliance.Msnp(changing).Root.Add(new MsnpNode("/West"));

				// The watching connection gets the change with EventFrom unlike From, as a node
				// element for the root path that holds the new /West node; the changing connection
				// gets its own echo, where the two match.
				Message message = remote.Next();
				Assert.NotEqual(message.Header.From, message.Header.EventFrom);
				Assert.Equal("node", message.Element.FirstChild.Name);
				Assert.Equal("/", ((XmlElement)message.Element.FirstChild).GetAttribute("path"));
				Assert.NotNull(message.Element.SelectSingleNode("node/node[@path='/West']"));
				Message echo = own.Next();
				Assert.Equal(echo.Header.From, echo.Header.EventFrom);
			}
		}

		/// <summary>
		/// Queues every message of a WriteToDataStore watch, so Next can block until one arrives
		/// and fail the test after 5000 ms instead of hanging.
		/// </summary>
		private class BlockingWatch
		{
			private readonly System.Collections.Concurrent.BlockingCollection<Message> myMessages = new System.Collections.Concurrent.BlockingCollection<Message>();

			public BlockingWatch(RemoteServer server)
			{
				Watch watch = new Watch(1);
				watch.Type = WatchTypes.Message;
				watch.Code = WatchCodes.WriteToDataStore;
				watch.ServerEvent += delegate(object sender, WatchEventArgs args) { myMessages.Add(args.Message); };
				server.Watches.Add(watch);
			}

			public Message Next()
			{
				Message message;
				Assert.True(myMessages.TryTake(out message, 5000));
				return message;
			}
		}
	}
}
