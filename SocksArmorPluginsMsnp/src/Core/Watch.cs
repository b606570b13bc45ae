using System;
using System.Collections.Generic;
using System.Xml;

#pragma warning disable 1591

namespace SocksArmor
{
	public enum WatchTypes
	{
		Message
	}

	public enum WatchCodes
	{
		WriteToDataStore
	}

	public delegate void WatchEventHandler(object sender, WatchEventArgs args);

	/// <summary>
	/// Asks the appliance for a message whenever its data store changes.
	/// </summary>
	public class Watch
	{
		private int myId;
		private WatchTypes myType;
		private WatchCodes myCode;

		public event WatchEventHandler ServerEvent;

		public Watch(int id)
		{
			myId = id;
		}

		public int Id
		{
			get { return myId; }
		}

		public WatchTypes Type
		{
			get { return myType; }
			set { myType = value; }
		}

		public WatchCodes Code
		{
			get { return myCode; }
			set { myCode = value; }
		}

		/// <summary>
		/// The request that registers this watch, for example "watch 1 message write-to-data-store".
		/// </summary>
		internal string Command
		{
			get { return String.Format("watch {0} {1} {2}", myId, myType.ToString().ToLower(), "write-to-data-store"); }
		}

		internal void Raise(Message message)
		{
			if(ServerEvent != null)
				ServerEvent(this, new WatchEventArgs(message));
		}
	}

	public class WatchCollection
	{
		private RemoteServer myServer;
		private Dictionary<int, Watch> myWatches = new Dictionary<int, Watch>();

		internal WatchCollection(RemoteServer server)
		{
			myServer = server;
		}

		/// <summary>
		/// Registers the watch on the appliance; a watch with the same id replaces the old one.
		/// </summary>
		public void Add(Watch watch)
		{
			myServer.Request(watch.Command);
			lock(myWatches)
				myWatches[watch.Id] = watch;
		}

		internal void Clear()
		{
			lock(myWatches)
				myWatches.Clear();
		}

		internal void Dispatch(XmlElement element)
		{
			Watch watch;
			lock(myWatches)
				myWatches.TryGetValue(Int32.Parse(element.GetAttribute("watch")), out watch);
			if(watch != null)
				watch.Raise(new Message(element));
		}
	}

	public class WatchEventArgs : EventArgs
	{
		private Message myMessage;

		public WatchEventArgs(Message message)
		{
			myMessage = message;
		}

		public Message Message
		{
			get { return myMessage; }
		}
	}

	/// <summary>
	/// A message of the appliance: Element is the message element, whose first child is the
	/// changed object.
	/// </summary>
	public class Message
	{
		private MessageHeader myHeader;
		private XmlElement myElement;

		public Message(XmlElement element)
		{
			myElement = element;
			myHeader = new MessageHeader(element.GetAttribute("from"), element.GetAttribute("event-from"));
		}

		public MessageHeader Header
		{
			get { return myHeader; }
		}

		public XmlElement Element
		{
			get { return myElement; }
		}
	}

	/// <summary>
	/// From is the session the message goes to, EventFrom the session whose change caused it.
	/// </summary>
	public class MessageHeader
	{
		private string myFrom;
		private string myEventFrom;

		public MessageHeader(string from, string eventFrom)
		{
			myFrom = from;
			myEventFrom = eventFrom;
		}

		public string From
		{
			get { return myFrom; }
		}

		public string EventFrom
		{
			get { return myEventFrom; }
		}
	}
}
