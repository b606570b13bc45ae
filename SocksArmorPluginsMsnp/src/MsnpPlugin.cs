using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;

using SocksArmor.Plugins.Msnp.Common;

#pragma warning disable 1591

namespace SocksArmor.Plugins.Msnp
{
	/// <summary>
	/// The msnp plugin of one connection. It holds one instance per object name, and is the
	/// request, register and rename source of every object it hands out.
	/// </summary>
	public class MsnpPlugin
	{
		private RemoteServer myServer;

		private Dictionary<string, MsnpObjectBase> myObjects;

		private MsnpObjectCollection myObjectCollection;

		private MsnpVariables myVariables;

		internal MsnpPlugin(RemoteServer server)
		{
			myServer = server;
			myObjects = new Dictionary<string, MsnpObjectBase>();
			myObjectCollection = new MsnpObjectCollection(this);
			myVariables = new MsnpVariables(this);
		}

		#region Properties
		public MsnpNode Root
		{
			get { return GetObject("/") as MsnpNode; }
		}

		public MsnpObjectCollection Objects
		{
			get { return myObjectCollection; }
		}

		public MsnpVariables Variables
		{
			get { return myVariables; }
		}

		/// <summary>
		/// The connections the appliance tracks, one entry each.
		/// </summary>
		public MsnpThreadData[] Threads
		{
			get
			{
				List<MsnpThreadData> threads = new List<MsnpThreadData>();
				foreach(XmlElement element in Request("threads").SelectNodes("thread"))
				{
					MsnpThreadData thread = new MsnpThreadData(Int32.Parse(element.GetAttribute("id")));
					thread.LoadData(element);
					threads.Add(thread);
				}
				return threads.ToArray();
			}
		}
		#endregion

		#region Requests
		/// <summary>
		/// Sends an msnp command; every rename the reply lists is told to the objects held here.
		/// </summary>
		internal XmlElement Request(string command)
		{
			return Send("msnp " + command);
		}

		private XmlElement Send(string line)
		{
			XmlElement reply = myServer.Request(line);
			foreach(XmlElement renamed in reply.SelectNodes("renamed"))
				NotifyObjectRename(renamed.GetAttribute("old"), renamed.GetAttribute("new"));
			return reply;
		}

		private void NotifyObjectRename(string oldName, string newName)
		{
			MsnpObjectBase instance;
			if(myObjects.TryGetValue(oldName, out instance))
			{
				myObjects.Remove(oldName);
				myObjects[newName] = instance;
			}
			foreach(MsnpObjectBase held in new List<MsnpObjectBase>(myObjects.Values))
				held.NotifyObjectRename(oldName, newName);
		}

		private void OnServerRequest(object sender, ServerRequestArgs e)
		{
			// The objects prefix the namespace themselves.
			e.Response = new ServerResponse(Send(e.Request));
		}

		private void OnObjectRequest(object sender, ObjectRequestArgs e)
		{
			e.Response = GetObject(e.Name);
		}

		private void OnObjectRegister(object sender, ObjectRegisterArgs e)
		{
			Register(e.Instance as MsnpObjectBase);
		}
		#endregion

		#region Objects
		private void Attach(MsnpObjectBase instance)
		{
			if(instance.IsAttached)
				return;
			instance.AttachObjectRequestHandler(OnObjectRequest);
			instance.AttachServerRequestHandler(OnServerRequest);
			instance.AttachObjectRegisterHandler(OnObjectRegister);
		}

		/// <summary>
		/// The held instance of the named object, loaded with its current state; null when the
		/// appliance has no such object.
		/// </summary>
		internal MsnpObjectBase GetObject(string name)
		{
			if(name == null)
				return null;
			try
			{
				MsnpObjectBase instance;
				if(myObjects.TryGetValue(name, out instance))
				{
					instance.Load();
					return instance;
				}
				XmlDocument document = new ServerResponse(Request("serialize " + name)).Document;
				return FromXml(document.DocumentElement);
			}
			catch(RemoteServerException)
			{
				myObjects.Remove(name);
				return null;
			}
		}

		/// <summary>
		/// Loads a serialized object into its held instance, creating that instance when none is
		/// held yet.
		/// </summary>
		internal MsnpObjectBase FromXml(XmlElement element)
		{
			string name = element.Name == "node" ? element.GetAttribute("path") : element.GetAttribute("identifier");
			MsnpObjectBase instance;
			if(!myObjects.TryGetValue(name, out instance))
			{
				switch(element.Name)
				{
					case "node":
						instance = new MsnpNode(name);
						break;
					case "person":
						instance = new MsnpPerson(name, element.GetAttribute("handle"));
						break;
					case "imbitmap":
						instance = new MsnpImBitmap(name);
						break;
					default:
						return null;
				}
				Attach(instance);
				myObjects[name] = instance;
			}
			(instance as IHintLoadable).LoadFromCachedXml(element);
			return instance;
		}

		/// <summary>
		/// Binds an instance to this plugin. An object the appliance lacks is created, with what was
		/// set on the instance before; an existing one is loaded into it.
		/// </summary>
		internal void Register(MsnpObjectBase instance)
		{
			if(instance == null || instance.Name == null || instance.IsAttached)
				return;

			XmlElement existing = null;
			try
			{
				existing = new ServerResponse(Request("serialize " + instance.Name)).Document.DocumentElement;
			}
			catch(RemoteServerException)
			{
			}

			string description = instance.Description;
			MsnpPerson person = instance as MsnpPerson;
			if(existing == null)
			{
				if(person != null)
					Request(String.Format("create person {0} {1}", person.Name, person.Handle));
				else
					Request(String.Format("create {0} {1}", instance.MsnpType.ToString().ToLower(), instance.Name));
			}

			Attach(instance);
			if(!myObjects.ContainsKey(instance.Name))
				myObjects[instance.Name] = instance;

			if(existing == null)
			{
				if(description != null && description != "")
					instance.Description = description;
				if(person != null)
				{
					if(person.Friendly != "")
						person.Friendly = person.Friendly;
					if(person.Disabled)
						person.Disabled = true;
				}
				instance.Load();
			}
			else
				(instance as IHintLoadable).LoadFromCachedXml(existing);
		}
		#endregion
	}

	/// <summary>
	/// The objects of the plugin: adding one creates it on the appliance.
	/// </summary>
	public class MsnpObjectCollection
	{
		private MsnpPlugin myPlugin;

		internal MsnpObjectCollection(MsnpPlugin plugin)
		{
			myPlugin = plugin;
		}

		public void Add(MsnpObjectBase instance)
		{
			myPlugin.Register(instance);
		}

		/// <summary>
		/// Every person of the appliance, as the plugin holds it.
		/// </summary>
		public MsnpPerson[] PersonObjects
		{
			get
			{
				List<MsnpPerson> persons = new List<MsnpPerson>();
				foreach(XmlElement element in myPlugin.Request("list person").SelectNodes("person"))
					persons.Add(myPlugin.FromXml(element) as MsnpPerson);
				return persons.ToArray();
			}
		}
	}

	/// <summary>
	/// The appliance's variables. Inside a transaction, values are kept and sent together on
	/// commit.
	/// </summary>
	public class MsnpVariables
	{
		private MsnpPlugin myPlugin;

		private List<string> myTransaction;

		internal MsnpVariables(MsnpPlugin plugin)
		{
			myPlugin = plugin;
		}

		public void BeginTransaction()
		{
			myTransaction = new List<string>();
		}

		public void SetValue<T>(string name, T value)
		{
			string command = String.Format(CultureInfo.InvariantCulture, "set {0} {1}", name, value);
			if(myTransaction != null)
				myTransaction.Add(command);
			else
				myPlugin.Request(command);
		}

		/// <summary>
		/// The variable's value, or the type's default (null for a string) when it is unset.
		/// </summary>
		public T GetValue<T>(string name)
		{
			XmlElement variable = myPlugin.Request("get " + name)["variable"];
			if(variable == null)
				return default(T);
			return (T)Convert.ChangeType(variable.InnerText, typeof(T), CultureInfo.InvariantCulture);
		}

		public void CommitTransaction()
		{
			List<string> commands = myTransaction;
			myTransaction = null;
			foreach(string command in commands)
				myPlugin.Request(command);
		}
	}
}
