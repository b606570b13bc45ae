/*
 * xUnit tests for person relation lists, IM bitmaps and node names, each against a fresh
 * appliance, plus a parse test without a server, the example program's console output and the
 * thread list. Most edits are followed by msnp.Root[...].ToString(), whose result is ignored,
 * before the assertions on that edit. Relation names are uids handed out by the server, and Index
 * is a relation's position in its person's list.
 */
using System;
using System.Linq;
using System.Xml;
using SocksArmor;
using SocksArmor.Plugins.Msnp;
using SocksArmor.Plugins.Msnp.Common;
using Xunit;

namespace SocksArmor.Tests
{
	public class RelationTests
	{
		/// <summary>
		/// Builds an unattached incoming relation; adding it to a person's Relations sends it to
		/// the server.
		/// </summary>
		private static MsnpRelation NewRelation(string contact, RelationActionType action)
		{
			MsnpRelation relation = new MsnpRelation();
			relation.ContactName = contact;
			relation.Action = action;
			relation.Direction = RelationDirectionType.Incoming;
			return relation;
		}

		[Fact]
		public void RelationCollectionFollowsTheAppliance()
		{
			using(Appliance appliance = new Appliance())
			{
				MsnpPlugin msnp = Appliance.Msnp(appliance.Connect());
				MsnpPerson alice = (MsnpPerson)msnp.Root["alice"];
				// The relation the sample data already gives this person, kept to check that it
				// keeps its identity through moves and removals.
				MsnpRelation kept = alice.Relations[0];

				alice.Relations.Add(NewRelation("bob", RelationActionType.Deny));
				alice.Relations.Add(NewRelation("alice", RelationActionType.Pass));
				// New relations go to the end, after the existing one at 0.
				Assert.Equal(new[] { 0, 1, 2 }, alice.Relations.Select(r => r.Index));
				msnp.Root["alice"].ToString();
				Assert.Equal(3, alice.Relations.Count);
				MsnpRelation added = alice.Relations[1];
				// The first added relation gets uid 2 as its Name, after the sample relation's 1,
				// and starts enabled.
				Assert.Equal(new[] { "2", "bob" }, new[] { added.Name, added.ContactName });
				Assert.Equal(new object[] { 1, RelationActionType.Deny, RelationDirectionType.Incoming, false },
					new object[] { added.Index, added.Action, added.Direction, added.Disabled });

				// Moving index 2 to 0 gives the order uid 3, 1, 2, so the first added relation
				// ends at index 2; removing it leaves 3 and then 1.
				alice.Relations.MoveRelationTo(2, 0);
				msnp.Root["alice"].ToString();
				Assert.Equal(2, added.Index);
				alice.Relations.Remove(added);
				msnp.Root["alice"].ToString();
				Assert.Equal(new[] { "3", "1" }, alice.Relations.Select(r => r.Name));
				Assert.Same(kept, alice.Relations[1]);
				Assert.Equal(1, kept.Index);

				// Removing by index drops uid 3 at position 0 and leaves only the sample relation.
				alice.Relations.Remove(0);
				msnp.Root["alice"].ToString();
				Assert.Same(kept, Assert.Single(alice.Relations));

				// Renaming the contact person and the owning person updates the relation's
				// ContactName and ContainerName.
				msnp.Root["bob"].Name = "robert";
				alice.Name = "alicia";
				Assert.Equal(new[] { "robert", "alicia" }, new[] { kept.ContactName, kept.ContainerName });
				kept.Disabled = true;
				// A fresh lookup under the new name sees Disabled, so the flag was written
				// through.
				Assert.True(((MsnpPerson)msnp.Root["alicia"]).Relations[0].Disabled);
			}
		}

		[Fact]
		public void PlacedRelationEditsReachTheAppliance()
		{
			using(Appliance appliance = new Appliance())
			{
				MsnpPlugin msnp = Appliance.Msnp(appliance.Connect());
				MsnpPerson alice = (MsnpPerson)msnp.Root["alice"];
				alice.Relations.Add(NewRelation("bob", RelationActionType.Pass));
				msnp.Root["alice"].ToString();
				// This is the sample relation, not the one just added, which holds index 1 until
				// Index moves this one there.
				MsnpRelation relation = alice.Relations[0];

				relation.Action = RelationActionType.Deny;
				relation.Direction = RelationDirectionType.Outgoing;
				relation.ContactName = "alice";
				// Relation objects can be removed and added by name or by instance; the name form
				// also yields an MsnpImBitmap, and the instance form keeps that very object, so
				// one removal and two additions give Count 2.
				relation.RemoveRelationObject("voice-and-webcam");
				relation.AddRelationObject("nudge-only");
				MsnpImBitmap fresh = new MsnpImBitmap("file-transfer");
				relation.AddRelationObject(fresh);
				relation.Index = 1;
				msnp.Root["alice"].ToString();

				Assert.Same(relation, alice.Relations[1]);
				Assert.Equal(new object[] { RelationActionType.Deny, RelationDirectionType.Outgoing, "alice", 2 },
					new object[] { relation.Action, relation.Direction, relation.ContactName, relation.Count });
				Assert.IsType<MsnpImBitmap>(relation[0]);
				Assert.Same(fresh, relation[1]);

				relation.RemoveRelationObject(fresh);
				msnp.Root["alice"].ToString();
				Assert.Equal(1, relation.Count);

				// Setting Index on a relation that is in no list throws InvalidOperationException
				// rather than a server error.
				Assert.Throws<InvalidOperationException>(() => new MsnpRelation("alice").Index = 0);
			}
		}

		[Fact]
		public void RelationUidsAreNeverGivenTwice()
		{
			using(Appliance appliance = new Appliance())
			{
				RemoteServer remote = appliance.Connect();
				MsnpPerson alice = (MsnpPerson)Appliance.Msnp(remote).Root["alice"];
				// Removing the only relation and adding one yields uid 2, not a reused 1.
				alice.Relations.Remove(0);
				alice.Relations.Add(NewRelation("bob", RelationActionType.Deny));
				Appliance.Msnp(remote).Root["alice"].ToString();
				MsnpRelation added = Assert.Single(alice.Relations);
				Assert.Equal("2", added.Name);
				added.Disabled = true;
				// After Commit and a restart, the next relation gets uid 3, so uids are not reused
				// across restarts either.
				remote.Blackboard.Commit();

				appliance.Server.Stop();
				appliance.Start();
				MsnpPlugin msnp = Appliance.Msnp(appliance.Connect());
				alice = (MsnpPerson)msnp.Root["alice"];
				alice.Relations.Remove(0);
				alice.Relations.Add(NewRelation("bob", RelationActionType.Pass));
				Assert.Equal("3", Assert.Single(((MsnpPerson)msnp.Root["alice"]).Relations).Name);
			}
		}

		[Fact]
		public void ARefusedMoveKeepsTheRelations()
		{
			using(Appliance appliance = new Appliance())
			{
				MsnpPlugin msnp = Appliance.Msnp(appliance.Connect());
				MsnpPerson alice = (MsnpPerson)msnp.Root["alice"];
				alice.Relations.Add(NewRelation("bob", RelationActionType.Deny));
				msnp.Root["alice"].ToString();

				// Both targets lie past the end of a two-item list; the server refuses them and
				// the local order stays uid 1, 2.
				Assert.Throws<RemoteServerException>(() => alice.Relations.MoveRelationTo(0, 2));
				Assert.Throws<RemoteServerException>(() => alice.Relations[1].Index = 9);
				msnp.Root["alice"].ToString();
				Assert.Equal(new[] { "1", "2" }, alice.Relations.Select(r => r.Name));
				// A move within range swaps the two relations.
				alice.Relations.MoveRelationTo(0, 1);
				msnp.Root["alice"].ToString();
				Assert.Equal(new[] { "2", "1" }, alice.Relations.Select(r => r.Name));
			}
		}

		[Fact]
		public void APersonRenamedBeforeItIsAddedKeepsItsRelations()
		{
			using(Appliance appliance = new Appliance())
			{
				MsnpPlugin msnp = Appliance.Msnp(appliance.Connect());
				MsnpPerson dave = new MsnpPerson("dave", "dave@example.test");
				// The rename happens before the person is added to Objects; relations added later
				// are still filed under the new name on the server.
				dave.Name = "david";
				msnp.Objects.Add(dave);

				dave.Relations.Add(NewRelation("alice", RelationActionType.Pass));
				Assert.Equal("alice", Assert.Single(((MsnpPerson)msnp.Root["david"]).Relations).ContactName);
			}
		}

		[Fact]
		public void ANodeNameIsItsFullPath()
		{
			using(Appliance appliance = new Appliance())
			{
				MsnpPlugin msnp = Appliance.Msnp(appliance.Connect());
				((MsnpNode)msnp.Root["/Sales"]).Add(new MsnpNode("/Sales/East"));
				MsnpNode east = (MsnpNode)msnp.Root["/Sales/East"];
				// A node's name is its full path, so a bare name is refused and the old path kept,
				// while a full path renames it and re-indexes the root lookup.
				Assert.Throws<RemoteServerException>(() => east.Name = "West");
				Assert.Equal("/Sales/East", east.Name);
				east.Name = "/Sales/West";
				Assert.Same(east, msnp.Root["/Sales/West"]);
			}
		}

		[Fact]
		public void ImBitmapLoadsItsEntries()
		{
			using(Appliance appliance = new Appliance())
			{
				MsnpPlugin msnp = Appliance.Msnp(appliance.Connect());
				MsnpImBitmap bitmap = (MsnpImBitmap)msnp.Root["voice-and-webcam"];

				// The sample bitmap holds two entries: direct ACL data and an indirect entry that
				// is another bitmap.
				Assert.Equal(2, bitmap.Count);
				object[] entries = bitmap.Cast<object>().ToArray();
				MsnpImBitmapData data = (MsnpImBitmapData)entries[0];
				Assert.Equal(MsnpImBitmapType.Voice | MsnpImBitmapType.Webcam, data.ACL);
				// ToString lists the set flags in lower case, separated by commas.
				Assert.Equal("voice,webcam", data.ToString());
				MsnpImBitmap nudge = (MsnpImBitmap)bitmap[1];
				Assert.Same(nudge, entries[1]);
				Assert.Equal(MsnpImBitmapType.Nudge, ((MsnpImBitmapData)nudge[0]).ACL);

				// Indirect entries are resolved by name on every access.
				nudge.Name = "nudges";
				Assert.Same(nudge, bitmap[1]);
			}
		}

		[Fact]
		public void ImBitmapDataParsesAndRefuses()
		{
			XmlDocument document = new XmlDocument();
			XmlElement acl = document.CreateElement("acl");
			acl.InnerText = "FileTransfer, netmeeting";
			// Parsing lower-cases each name and drops the space after a comma; empty data prints
			// as an empty string.
			Assert.Equal("filetransfer,netmeeting", new MsnpImBitmapData(acl).ToString());
			Assert.Equal("", new MsnpImBitmapData().ToString());

			// An element other than acl is rejected with some exception, and an unknown flag name
			// with ArgumentException.
			Assert.ThrowsAny<Exception>(() => new MsnpImBitmapData(document.CreateElement("entry")));
			acl.InnerText = "teleport";
			Assert.Throws<ArgumentException>(() => new MsnpImBitmapData(acl));
		}

		[Fact]
		public void ExamplePrintsWhatTheApplianceHolds()
		{
			using(Appliance appliance = new Appliance())
			{
				System.IO.StringWriter output = new System.IO.StringWriter();
				System.IO.TextWriter console = Console.Out;
				Console.SetOut(output);
				try
				{
					// Runs the example's Main against this appliance with console output captured,
					// and restores Console.Out even if Main throws.
					MsnpExample.Program.Main(new[] { "127.0.0.1", appliance.Server.Port.ToString(), "admin", "admin" });
				}
				finally
				{
					Console.SetOut(console);
				}

				string[] lines = output.ToString().Split(new[] { Environment.NewLine }, StringSplitOptions.None);
				// Checks for one relation line, exactly two indented flag lines and the admin
				// thread line, whose time text follows "since".
				Assert.Contains("  #1 uid 2: Pass Both bob", lines);
				Assert.Equal(2, lines.Count(line => line == "      voice,webcam"));
				Assert.Contains("  1: admin since", output.ToString());
			}
		}

		[Fact]
		public void ThreadsListTheLiveConnections()
		{
			using(Appliance appliance = new Appliance())
			{
				// Creation must fall between two seconds before the first connect and two seconds
				// after the call.
				DateTime before = DateTime.Now.AddSeconds(-2);
				appliance.Connect();
				MsnpPlugin msnp = Appliance.Msnp(appliance.Connect());

				MsnpThreadData[] threads = msnp.Threads;

				// Two connections give two threads, only the first flagged master; the second
				// reports two requests at this point and the plugin name msnp.
				Assert.Equal(2, threads.Length);
				Assert.All(threads, t => Assert.Equal(new[] { "admin" }, t.Handles));
				Assert.All(threads, t => Assert.InRange(t.Creation, before, DateTime.Now.AddSeconds(2)));
				Assert.Equal(new[] { true, false }, threads.Select(t => t.IsMaster));
				Assert.Equal("2", threads[1].Statistics["requests"]);
				Assert.Equal("msnp", threads[1].PluginName);
			}
		}
	}
}
