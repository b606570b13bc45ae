/*
 * Logs in to an appliance using the host, port, user and password given as arguments. It gives
 * alice a passing relation to bob and attaches the voice-and-webcam relation object to it. It then
 * prints alice's relations with their IM bitmaps and the live connections before disconnecting.
 */
using System;
using SocksArmor;
using SocksArmor.Plugins.Msnp;
using SocksArmor.Plugins.Msnp.Common;

namespace MsnpExample
{
	/// <summary>
	/// Gives bob a relation in alice's list that grants the IM features of an IM bitmap, then shows
	/// what the appliance holds. Arguments: HOST PORT USER PASSWORD.
	/// </summary>
	public static class Program
	{
		public static void Main(string[] args)
		{
			RemoteServer server = new RemoteServer();
			// A refused login disconnects again and throws, so nothing below runs without a
			// session.
			server.Connect(args[0], Int32.Parse(args[1]), args[2], args[3]);
			MsnpPlugin msnp = server.Plugins["msnp"].Interface as MsnpPlugin;

			MsnpPerson alice = (MsnpPerson)msnp.Root["alice"];
			MsnpRelation relation = new MsnpRelation();
			relation.ContactName = "bob";
			relation.Action = RelationActionType.Pass;
			alice.Relations.Add(relation);

			// Fetching by name again hands back the plugin's held instance for alice after asking
			// it to load its current state.
			alice = (MsnpPerson)msnp.Root["alice"];
			relation = alice.Relations[alice.Relations.Count - 1];
			relation.AddRelationObject("voice-and-webcam");

			alice = (MsnpPerson)msnp.Root["alice"];
			Console.WriteLine("Relations of {0}:", alice.Name);
			foreach(MsnpRelation held in alice.Relations)
			{
				Console.WriteLine("  #{0} uid {1}: {2} {3} {4}{5}", held.Index, held.Name, held.Action, held.Direction,
					held.ContactName, held.Disabled ? " (disabled)" : "");
				for(int i = 0; i < held.Count; ++i)
				{
					MsnpImBitmap bitmap = held[i] as MsnpImBitmap;
					Console.WriteLine("    IM bitmap {0}:", bitmap.Name);
					foreach(object entry in bitmap)
						Console.WriteLine("      {0}", entry is MsnpImBitmap ? "see " + entry : entry);
				}
			}

			Console.WriteLine("Live connections:");
			// Each read of Threads sends a new threads request.
			foreach(MsnpThreadData thread in msnp.Threads)
				Console.WriteLine("  {0}: {1} since {2}{3}, {4} requests", thread.Thread, String.Join(",", thread.Handles),
					thread.Creation, thread.IsMaster ? " (master)" : "", thread.Statistics["requests"]);
			server.Disconnect();
		}
	}
}
