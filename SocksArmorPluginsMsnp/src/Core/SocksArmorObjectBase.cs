using System;
using System.Xml;

#pragma warning disable 1591

namespace SocksArmor.Plugins
{
	/// <summary>
	/// An object of an appliance plugin. Edits go through the attached server request handler; an
	/// unattached object only keeps its values locally.
	/// </summary>
	public class SocksArmorObjectBase
	{
		protected string myName;

		protected string myDescription;

		private ServerRequestHandler myServerRequest;

		private int myVersion;

		public SocksArmorObjectBase()
		{
			myDescription = "";
		}

		public SocksArmorObjectBase(string name) : this()
		{
			myName = name;
		}

		#region Properties
		public virtual string Name
		{
			get { return myName; }
			set { myName = value; }
		}

		public virtual string Description
		{
			get { return myDescription; }
			set { myDescription = value; }
		}

		protected virtual string PluginNamespace
		{
			get { return ""; }
		}

		public bool IsAttached
		{
			get { return myServerRequest != null; }
		}

		protected ServerRequestHandler ServerRequest
		{
			get { return myServerRequest; }
		}
		#endregion

		/// <summary>
		/// Fills this instance with the appliance's current state of the named object.
		/// </summary>
		protected virtual void GetInstance(string name)
		{
		}

		internal void Load()
		{
			GetInstance(myName);
		}

		protected virtual void LoadAttributes(XmlElement element)
		{
			myDescription = element["description"] != null ? element["description"].InnerText : "";
		}

		protected void IncrementVersion()
		{
			++myVersion;
		}

		public virtual void Cleanup()
		{
		}

		#region Server requests
		public virtual void AttachServerRequestHandler(ServerRequestHandler handler)
		{
			myServerRequest += handler;
		}

		public void DetachServerRequestHandler()
		{
			myServerRequest = null;
		}

		/// <summary>
		/// Renames reach an object through the plugin that holds it and the objects that own it;
		/// a detached object keeps no handler of its own to drop.
		/// </summary>
		public void DetachObjectRenameHandler()
		{
		}

		protected void SendServerRequest(string request)
		{
			SendServerRequest(request, null);
		}

		/// <summary>
		/// Puts this object's name where the request holds {0}, prefixes the plugin's namespace and
		/// hands it to the handler; the callback gets the answer. Unattached, nothing is sent.
		/// </summary>
		protected void SendServerRequest(string request, ServerRequestHandler callback)
		{
			if(myServerRequest == null)
				return;

			string line = request.Replace("{0}", myName);
			if(PluginNamespace != "")
				line = PluginNamespace + " " + line;

			ServerRequestArgs args = new ServerRequestArgs(line);
			myServerRequest(this, args);
			if(callback != null)
				callback(this, args);
		}
		#endregion

		public override string ToString()
		{
			return myName;
		}
	}
}
