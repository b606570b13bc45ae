/*
 * Holds a person's handle, friendly name, disabled flag and relations, and binds the relations to
 * the same server, object and register handlers as the person. While unattached, the setters keep
 * values locally. Once attached, they send a modify or rename request and store the value only in
 * the callback that runs after the handler returns. Loading from serialized XML replaces the
 * handle, friendly name, flag and relations.
 */
using System;
using System.Xml;

using SocksArmor.Plugins.Msnp.Common;

#pragma warning disable 1591

namespace SocksArmor.Plugins.Msnp
{
	/// <summary>
	/// A person of the appliance, member of any number of nodes, with its relations.
	/// </summary>
	public class MsnpPerson : MsnpObjectBase, IHintLoadable
	{
		private string myHandle;

		private string myFriendly;

		private bool myDisabled;

		private MsnpRelationCollection myRelations;

		public MsnpPerson(string name, string handle) : base(name)
		{
			myHandle = handle;
			myFriendly = "";
			myRelations = new MsnpRelationCollection(name);
		}

		#region Properties
		/// <summary>
		/// Renamed while unattached, the person's relations follow the new name; attached, the
		/// plugin's rename notice renames them.
		/// </summary>
		public override string Name
		{
			get { return base.Name; }
			set
			{
				if(!IsAttached)
					myRelations.NotifyObjectRename(base.Name, value);
				base.Name = value;
			}
		}

		public override MsnpObjectTypes MsnpType
		{
			get { return MsnpObjectTypes.Person; }
		}

		public string Handle
		{
			get { return myHandle; }
		}

		public string Friendly
		{
			get { return myFriendly; }
			set
			{
				if(!IsAttached)
					myFriendly = value;
				// The doubled braces leave a literal {0} for SendServerRequest to replace with the
				// person's name, so Bob for alice becomes rename alice friendly: "Bob".
				SendServerRequest(String.Format("rename {{0}} friendly: \"{0}\"", value), delegate(object sender, ServerRequestArgs e)
				{
					myFriendly = value;
				});
			}
		}

		/// <summary>
		/// Set while unattached, the value is kept and sent when the person is added.
		/// </summary>
		public bool Disabled
		{
			get { return myDisabled; }
			set
			{
				if(!IsAttached)
					myDisabled = value;
				// Unattached, SendServerRequest returns without running the callback, so the store
				// above is the only one.
				SendServerRequest(value ? "modify {0} 'disable'" : "modify {0} 'enable'", delegate(object sender, ServerRequestArgs e)
				{
					myDisabled = value;
				});
			}
		}

		public MsnpRelationCollection Relations
		{
			get { return myRelations; }
		}
		#endregion

		#region Handlers
		public override void AttachServerRequestHandler(ServerRequestHandler handler)
		{
			base.AttachServerRequestHandler(handler);
			myRelations.AttachServerRequestHandler(handler);
		}

		public override void AttachObjectRequestHandler(ObjectRequestHandler handler)
		{
			base.AttachObjectRequestHandler(handler);
			myRelations.AttachObjectRequestHandler(handler);
		}

		public override void AttachObjectRegisterHandler(ObjectRegisterHandler handler)
		{
			base.AttachObjectRegisterHandler(handler);
			myRelations.AttachObjectRegisterHandler(handler);
		}

		public override bool NotifyObjectRename(string oldName, string newName)
		{
			bool ret = base.NotifyObjectRename(oldName, newName);
			// The single | evaluates both calls, so the relations always hear of the rename; the
			// result is true when either returns true.
			return myRelations.NotifyObjectRename(oldName, newName) | ret;
		}
		#endregion

		void IHintLoadable.LoadFromCachedXml(XmlElement element)
		{
			LoadAttributes(element);
			myHandle = element.GetAttribute("handle");
			myFriendly = element.GetAttribute("friendly");
			// Only the exact value 1 means disabled; a missing attribute reads as an empty string
			// and so as false.
			myDisabled = element.GetAttribute("disable") == "1";
			myRelations.LoadFromNodes(element.SelectNodes("relations/relation"));
			IncrementVersion();
		}
	}
}
