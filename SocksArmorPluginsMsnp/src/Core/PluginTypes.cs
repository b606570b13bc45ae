using System;
using System.Collections.Generic;
using System.Xml;

#pragma warning disable 1591

namespace SocksArmor.Plugins
{
	public delegate void ServerRequestHandler(object sender, ServerRequestArgs e);

	public delegate void ObjectRequestHandler(object sender, ObjectRequestArgs e);

	public delegate void ObjectRegisterHandler(object sender, ObjectRegisterArgs e);

	public class ServerRequestArgs : EventArgs
	{
		private string myRequest;
		private ServerResponse myResponse;

		public ServerRequestArgs(string request)
		{
			myRequest = request;
		}

		public string Request
		{
			get { return myRequest; }
		}

		public ServerResponse Response
		{
			get { return myResponse; }
			set { myResponse = value; }
		}
	}

	/// <summary>
	/// The appliance's reply: Element is the reply itself, Document holds its first payload
	/// element as root (empty when the reply carries none).
	/// </summary>
	public class ServerResponse
	{
		private XmlElement myElement;
		private XmlDocument myDocument;

		public ServerResponse(XmlElement reply)
		{
			myElement = reply;
			myDocument = new XmlDocument();
			foreach(XmlNode node in reply.ChildNodes)
				if(node is XmlElement)
				{
					myDocument.AppendChild(myDocument.ImportNode(node, true));
					break;
				}
		}

		public XmlElement Element
		{
			get { return myElement; }
		}

		public XmlDocument Document
		{
			get { return myDocument; }
		}
	}

	public class ObjectRequestArgs : EventArgs
	{
		private string myName;
		private object myResponse;

		public ObjectRequestArgs(string name)
		{
			myName = name;
		}

		public string Name
		{
			get { return myName; }
		}

		public object Response
		{
			get { return myResponse; }
			set { myResponse = value; }
		}
	}

	public class ObjectRegisterArgs : EventArgs
	{
		private string myName;
		private object myInstance;

		public ObjectRegisterArgs(string name, object instance)
		{
			myName = name;
			myInstance = instance;
		}

		public string Name
		{
			get { return myName; }
		}

		public object Instance
		{
			get { return myInstance; }
		}
	}

	/// <summary>
	/// An object that can be filled from the XML the appliance serializes it to.
	/// </summary>
	public interface IHintLoadable
	{
		void LoadFromCachedXml(XmlElement element);
	}

	/// <summary>
	/// Data a plugin reports about a connection.
	/// </summary>
	public interface IPluginData
	{
		string PluginName { get; }

		void LoadData(XmlElement element);
	}

	/// <summary>
	/// The data of one entry of a relation object.
	/// </summary>
	public interface IRelationObjectData
	{
	}

	/// <summary>
	/// Keeps the values of a statistics element, by attribute name.
	/// </summary>
	public class StatisticsData
	{
		private Dictionary<string, string> myValues = new Dictionary<string, string>();

		public void LoadData(XmlElement element)
		{
			myValues.Clear();
			foreach(XmlAttribute attribute in element.Attributes)
				myValues[attribute.Name] = attribute.Value;
		}

		public string this[string name]
		{
			get
			{
				string value;
				return myValues.TryGetValue(name, out value) ? value : null;
			}
		}
	}
}
