using System;
using System.Collections.Generic;
using System.Xml;

using SocksArmor.Plugins.Msnp.Common;

#pragma warning disable 1591

namespace SocksArmor.Plugins.Msnp
{
	/// <summary>
	/// A node of the appliance's organization tree; its name is its full path, such as /Sales/East.
	/// </summary>
	public class MsnpNode : MsnpObjectBase, IHintLoadable
	{
		private List<string> myNodes;

		private List<string> myUsers;

		public MsnpNode(string name) : base(name)
		{
			myNodes = new List<string>();
			myUsers = new List<string>();
		}

		public override MsnpObjectTypes MsnpType
		{
			get { return MsnpObjectTypes.Node; }
		}

		/// <summary>
		/// Any object of the plugin by its name, as the plugin holds it.
		/// </summary>
		public MsnpObjectBase this[string name]
		{
			get { return SendObjectRequest(name) as MsnpObjectBase; }
		}

		/// <summary>
		/// Adds a node under this one: a new node is created, one that stands elsewhere moves here
		/// with its subtree.
		/// </summary>
		public void Add(MsnpNode node)
		{
			SendObjectRegister(node);
			Add(node.Name);
		}

		public void Add(MsnpPerson person)
		{
			SendObjectRegister(person);
			Add(person.Name);
		}

		/// <summary>
		/// Deletes the node with its subtree.
		/// </summary>
		public void Remove(MsnpNode node)
		{
			Delete(node.Name);
		}

		/// <summary>
		/// Takes the person out of this node only.
		/// </summary>
		public void Remove(MsnpPerson person)
		{
			Delete(person.Name);
		}

		public MsnpNode[] GetNodes()
		{
			GetInstance(myName);
			return myNodes.ConvertAll<MsnpNode>(delegate(string name) { return SendObjectRequest(name) as MsnpNode; }).ToArray();
		}

		public MsnpPerson[] GetUsers()
		{
			GetInstance(myName);
			return myUsers.ConvertAll<MsnpPerson>(delegate(string name) { return SendObjectRequest(name) as MsnpPerson; }).ToArray();
		}

		void IHintLoadable.LoadFromCachedXml(XmlElement element)
		{
			LoadAttributes(element);

			myUsers.Clear();
			foreach(XmlElement user in element.SelectNodes("user"))
				myUsers.Add(user.InnerText);

			myNodes.Clear();
			foreach(XmlElement node in element.SelectNodes("node"))
				myNodes.Add(node.GetAttribute("path"));

			IncrementVersion();
		}
	}
}
