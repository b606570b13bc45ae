/*
 * Runs an ApplianceServer on port 0 over a temporary copy of the sample data, so tests can change
 * data freely and read the live port from Server.Port. Start can be called again after Server.Stop
 * to reload the same file. Connect logs in as admin, and Dispose stops the server and deletes the
 * copy.
 */
using System;
using System.IO;
using ApplianceStandIn;
using SocksArmor;
using SocksArmor.Plugins.Msnp;

namespace SocksArmor.Tests
{
	/// <summary>
	/// Runs the appliance stand-in on a free loopback port over a copy of its sample data.
	/// </summary>
	public class Appliance : IDisposable
	{
		public readonly string DataFile = Path.GetTempFileName();
		public ApplianceServer Server;

		public Appliance()
		{
			File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "sample-data.xml"), DataFile, true);
			Start();
		}

		public void Start()
		{
			Server = new ApplianceServer(0, DataFile);
			Server.Start();
		}

		public RemoteServer Connect()
		{
			RemoteServer remote = new RemoteServer();
			remote.Connect("127.0.0.1", Server.Port, "admin", "admin");
			return remote;
		}

		public static string Repository
		{
			get
			{
				string directory = AppDomain.CurrentDomain.BaseDirectory;
				// Walks up parent folders from the output directory until one holds the solution
				// file.
				while(!File.Exists(Path.Combine(directory, "SocksArmor.slnx")))
					directory = Path.GetDirectoryName(directory);
				return directory;
			}
		}

		public static MsnpPlugin Msnp(RemoteServer remote)
		{
			return remote.Plugins["msnp"].Interface as MsnpPlugin;
		}

		public void Dispose()
		{
			Server.Stop();
			File.Delete(DataFile);
		}
	}
}
