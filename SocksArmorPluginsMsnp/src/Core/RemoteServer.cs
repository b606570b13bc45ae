using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml;
using SocksArmor.Plugins.Msnp;

#pragma warning disable 1591

namespace SocksArmor
{
	/// <summary>
	/// A connection to a SOCKSArmor appliance: one request line at a time is answered by one reply
	/// line, in order; a background reader hands each reply to the waiting request and raises the
	/// events of the watches that the appliance's messages name.
	/// </summary>
	public class RemoteServer
	{
		private class PendingRequest
		{
			internal ManualResetEvent Done = new ManualResetEvent(false);
			internal XmlElement Reply;
		}

		#region Member Variables
		private TcpClient myClient;
		private StreamWriter myWriter;
		private Queue<PendingRequest> myPending = new Queue<PendingRequest>();
		private object myLock = new object();
		private bool myIsConnected;

		private string myHost;
		private int myPort;
		private string myUser;
		private string myPassword;

		private Dictionary<string, RemotePlugin> myPlugins = new Dictionary<string, RemotePlugin>();
		private WatchCollection myWatches;
		private Blackboard myBlackboard;
		#endregion

		public RemoteServer()
		{
			myWatches = new WatchCollection(this);
			myBlackboard = new Blackboard(this);
			myPlugins["msnp"] = new RemotePlugin("msnp", new MsnpPlugin(this));
		}

		#region Properties
		public bool IsConnected
		{
			get { return myIsConnected; }
		}

		public Dictionary<string, RemotePlugin> Plugins
		{
			get { return myPlugins; }
		}

		public WatchCollection Watches
		{
			get { return myWatches; }
		}

		public Blackboard Blackboard
		{
			get { return myBlackboard; }
		}
		#endregion

		#region Connection
		/// <summary>
		/// Opens the connection and logs in; a refused login closes it again and throws.
		/// </summary>
		public void Connect(string host, int port, string user, string password)
		{
			myHost = host;
			myPort = port;
			myUser = user;
			myPassword = password;

			Disconnect();
			TcpClient client = new TcpClient();
			client.Connect(host, port);
			lock(myLock)
			{
				myClient = client;
				myWriter = new StreamWriter(client.GetStream(), new UTF8Encoding(false));
				myWriter.AutoFlush = true;
				myIsConnected = true;
			}
			Thread reader = new Thread(ReadReplies);
			reader.IsBackground = true;
			reader.Start(client);

			try
			{
				Request("login " + user + " " + password);
			}
			catch
			{
				Disconnect();
				throw;
			}
		}

		/// <summary>
		/// Closes the connection; harmless when never connected.
		/// </summary>
		public void Disconnect()
		{
			lock(myLock)
			{
				if(myClient != null)
					myClient.Close();
				myClient = null;
				myIsConnected = false;
				FailPending();
			}
			myWatches.Clear();
		}

		public void Reconnect()
		{
			Connect(myHost, myPort, myUser, myPassword);
		}
		#endregion

		#region Requests
		/// <summary>
		/// Sends one request line and returns the reply element; an error reply throws with the
		/// appliance's message.
		/// </summary>
		public XmlElement Request(string line)
		{
			PendingRequest pending = new PendingRequest();
			lock(myLock)
			{
				if(!myIsConnected)
					throw new IOException("Not connected to the SOCKSArmor appliance.");
				myPending.Enqueue(pending);
				try
				{
					myWriter.WriteLine(line.Replace('\n', ' ').Replace('\r', ' '));
				}
				catch(IOException)
				{
					myIsConnected = false;
					FailPending();
				}
			}
			if(!pending.Done.WaitOne(30000))
				throw new TimeoutException("The SOCKSArmor appliance did not answer: " + line);
			if(pending.Reply == null)
				throw new IOException("The connection to the SOCKSArmor appliance was lost.");
			if(pending.Reply.GetAttribute("status") != "ok")
				throw new RemoteServerException(pending.Reply.InnerText);
			return pending.Reply;
		}

		private void FailPending()
		{
			while(myPending.Count > 0)
				myPending.Dequeue().Done.Set();
		}

		private void ReadReplies(object state)
		{
			TcpClient client = (TcpClient)state;
			try
			{
				StreamReader reader = new StreamReader(client.GetStream(), Encoding.UTF8);
				string line;
				while((line = reader.ReadLine()) != null)
				{
					XmlDocument doc = new XmlDocument();
					doc.LoadXml(line);
					if(doc.DocumentElement.Name == "message")
						myWatches.Dispatch(doc.DocumentElement);
					else
						lock(myLock)
						{
							if(myPending.Count > 0)
							{
								PendingRequest pending = myPending.Dequeue();
								pending.Reply = doc.DocumentElement;
								pending.Done.Set();
							}
						}
				}
			}
			catch(IOException) { }
			catch(ObjectDisposedException) { }
			lock(myLock)
			{
				if(myClient == client)
				{
					myIsConnected = false;
					FailPending();
				}
			}
		}
		#endregion
	}

	/// <summary>
	/// The appliance refused a request; the message is its own.
	/// </summary>
	public class RemoteServerException : Exception
	{
		public RemoteServerException(string message) : base(message)
		{
		}
	}

	/// <summary>
	/// A plugin of the appliance as a connection offers it: its name and the object that speaks
	/// for it.
	/// </summary>
	public class RemotePlugin
	{
		private string myName;
		private object myInterface;

		public RemotePlugin(string name, object pluginInterface)
		{
			myName = name;
			myInterface = pluginInterface;
		}

		public string Name
		{
			get { return myName; }
		}

		public object Interface
		{
			get { return myInterface; }
		}
	}

	/// <summary>
	/// The appliance's data store: Commit writes what it holds to its permanent storage.
	/// </summary>
	public class Blackboard
	{
		private RemoteServer myServer;

		internal Blackboard(RemoteServer server)
		{
			myServer = server;
		}

		public void Commit()
		{
			myServer.Request("commit");
		}
	}
}
