/*
 * MsnpThreadData reads one thread's connection-tracking record from an msnp-conntrack element: its
 * creation time, master flag, handles and statistics. MsnpRelation models one relation inside a
 * container, addressed on the host by container name and index. While its name is null, setters
 * only change local fields, which setting ContainerName or Container later pushes through
 * ApplyRelation. Once named, setters send modify or move commands and leave local fields to be
 * refreshed by LoadFromCachedXml. NotifyObjectRename keeps the names of the contact, the container
 * and the listed objects up to date.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using System.Threading;

using SocksArmor.Plugins.Msnp.Common;

#pragma warning disable 1591 

namespace SocksArmor.Plugins.Msnp
{
	public class MsnpThreadData : IPluginData, IHintLoadable
	{
		private int			myThread;

		private DateTime		myCreation;

		private List<string>	myHandles;

		private	StatisticsData	myStatistics;

		private	bool			myIsMaster;

		internal MsnpThreadData(int thread)
		{
			myThread = thread;

			myStatistics = new StatisticsData();

			myHandles = new List<string>();

			// MinValue marks a creation time that has not been loaded.
			myCreation = DateTime.MinValue;

			myIsMaster = false;
		}

		#region Properties
		public int Thread
		{
			get { return myThread;}
		}

		public string PluginName
		{
			get { return "msnp";}
		}

		public string[] Handles
		{
			get { return myHandles.ToArray();}
		}

		public StatisticsData Statistics
		{
			get { return myStatistics;}
		}

		public DateTime Creation
		{
			get{ return myCreation; }
		}

		public bool IsMaster
		{
			get{ return myIsMaster; }
		}

		#endregion

		public void LoadData(XmlElement element)
		{
			// Without an msnp-conntrack child nothing is changed.
			if(element["msnp-conntrack"] != null)
			{
				// The creation attribute counts whole seconds after 1970-01-01. ToLocalTime treats
				// that unspecified-kind date as UTC, so "3600" becomes 01:00 UTC on that day shown
				// in local time. Int32.Parse throws on a value that is not a number.
				if(element["msnp-conntrack"].Attributes["creation"] != null)
					myCreation = (new DateTime(1970, 1, 1) + new TimeSpan(0, 0, Int32.Parse(element["msnp-conntrack"].Attributes["creation"].Value))).ToLocalTime();
				// The flag is set only for the value "1" and is never cleared here, so a later
				// load without it keeps a true value.
				if(element["msnp-conntrack"].Attributes["master"] != null && element["msnp-conntrack"].Attributes["master"].Value == "1")
					myIsMaster = true;

				XmlNodeList nodes = element.SelectNodes("msnp-conntrack/handle");
				// Handles are replaced on each load, not added to.
				myHandles.Clear();
				foreach(XmlElement node in nodes)
					myHandles.Add(node.InnerText);

				XmlElement wrapper = element.SelectSingleNode("msnp-conntrack/statistics") as XmlElement;
				// Statistics keep their old values when the record has no statistics element.
				if(wrapper != null)
					myStatistics.LoadData(wrapper);
			}
		}

		#region IHintLoadable Members

		void IHintLoadable.LoadFromCachedXml(System.Xml.XmlElement element)
		{
			LoadData(element);
		}

		#endregion
	}

	public class MsnpRelation : MsnpObjectBase, IHintLoadable
	{

		#region Member Variables
		private string myContainer;

		private string myContact;

		/// <summary>
		/// Names of the relation objects this relation references; before the relation is placed,
		/// additions wait here for ApplyRelation.
		/// </summary>
		private List<string> myRelationObjects;

		private RelationDirectionType myDirection;
		private RelationActionType myAction;

		private	bool myDisabled;
		#endregion

		/// <summary>
		/// Position in the container, -1 until a collection calls SetIndex.
		/// </summary>
		private	int myIndex;

		#region Creation
		public MsnpRelation() : base()
		{
			myRelationObjects = new List<string>();

			myDirection = RelationDirectionType.Both;
			// This constructor starts with Pass and the container constructor with None; the
			// three-argument one leaves action and direction at their zero values.
			myAction = RelationActionType.Pass;
			myIndex = -1;
		}

		public MsnpRelation(string container) : base()
		{
			myContainer = container;

			myRelationObjects = new List<string>();

			myDirection = RelationDirectionType.Both;
			myAction = RelationActionType.None;
			myIndex = -1;
		}

		public MsnpRelation(string container, string contact, string[] relationObjects) : base()
		{
			myContainer = container;
			myContact = contact;

			myRelationObjects = new List<string>(relationObjects);
			myIndex = -1;
		}
		#endregion

		public int Index
		{
			get
			{
				return myIndex;
			}
			set
			{
				// The move is only sent; myIndex keeps its old value until SetIndex runs during a
				// reload.
				if(!this.IsAttached || myContainer == null || myIndex == -1)
					throw new InvalidOperationException("Cannot change the index at this time: this relation has not been"
														+ " added to a container yet.");

				SendServerRequest(String.Format("move {0} {1} {2}", myContainer, myIndex, value));
			}
		}

		#region Relation Object Control

		public void AddRelationObject(string name)
		{
			if(!IsAttached)
				throw new Exception("This relation has not been added to a container, or the relation became invalid. (Has the relation list been updated?)");

			// A placed relation sends the object at once; otherwise the name waits in the list for
			// ApplyRelation.
			if(myContainer != null && myIndex != -1)
				ModifyRelation(name);
			else
				myRelationObjects.Add(name);
		}

		public void AddRelationObject(MsnpRelationObject instance)
		{
			if(!IsAttached)
				throw new Exception("This relation has not been added to a container, or the relation became invalid. (Has the relation list been updated?)");

			// Registers the instance before adding it; the base class queues the registration when
			// no register handler is attached.
			SendObjectRegister(instance);

			if(myContainer != null && myIndex != -1)
				ModifyRelation(instance.Name);
			else
				myRelationObjects.Add(instance.Name);
		}

		public void RemoveRelationObject(string name)
		{
			if(!IsAttached)
				throw new Exception("This relation has not been added to a container, or the relation became invalid. (Has the relation list been updated?)");

			// The "!" prefix removes the object on the host: container list, index 2 and name grp
			// give modify list 2 !grp.
			if(myContainer != null && myIndex != -1)
				ModifyRelation("!" + name);
			else
				myRelationObjects.Remove(name);
		}

		public void RemoveRelationObject(MsnpRelationObject instance)
		{
			if(!IsAttached)
				throw new Exception("This relation has not been added to a container, or the relation became invalid. (Has the relation list been updated?)");

			if(myContainer != null && myIndex != -1)
				ModifyRelation("!" + instance.Name);
			else
				myRelationObjects.Remove(instance.Name);
		}

		public string ContactName
		{
			set
			{
				// An unnamed relation stores the contact locally and a named, placed one sends it;
				// a named relation without a container or index ignores the value.
				if(myName == null)
					myContact = value.ToString();
				else if(myContainer != null && myIndex != -1)
					ModifyObjectRelation(value.ToString());	
			}
			get
			{
				return myContact;
			}
		}

		public MsnpObjectBase Contact
		{
			get
			{
				return SendObjectRequest(myContact) as MsnpObjectBase;
			}
			set
			{
				if(myName == null)	// not registered yet
					myContact = value.ToString();
				else if(myContainer != null && myIndex != -1)
					ModifyObjectRelation(value.ToString());
			}
		}

		public string ContainerName
		{
			set
			{
				myContainer = value;

				// Changing the container of an attached, placed relation that has a contact sends
				// its buffered objects and its enable state again.
				if(IsAttached && myContact != null && myContainer != null && myIndex != -1)
					ApplyRelation();
			}

			get
			{
				return myContainer;
			}
		}

		public MsnpObjectBase Container
		{
			set
			{
				myContainer = value.ToString();

				if(IsAttached && myContact != null && myContainer != null && myIndex != -1)
					ApplyRelation();
			}
			get
			{
				return SendObjectRequest(myContainer) as MsnpObjectBase;
			}
		}

		private void ApplyRelation()
		{
			// For objects a and b at index 2 of list this sends modify list 2 a b, then modify
			// list 2 'enable'; the object command is skipped when the list is empty, but the
			// enable state is always sent.
			string relations = String.Join(" ", myRelationObjects.ToArray());

			if(relations != "")
				ModifyRelation(relations);

			string disable = (myDisabled ? "'disable'" : "'enable'");

			ModifyRelation(disable);
		}


		public MsnpRelationObject this[int index]
		{
			get
			{
				return SendObjectRequest(myRelationObjects[index]) as MsnpRelationObject;
			}
		}

		public int Count
		{
			get {return myRelationObjects.Count;}
		}


		protected void ModifyRelation(string property)
		{
			if(!IsAttached)
				throw new Exception("This relation has not been added to a container, or the relation became invalid. (Has the relation list been updated?)");

			SendServerRequest(String.Format("modify {0} {1} {2}", myContainer, myIndex, property));
		}

		protected void ModifyObjectRelation(string newObjectName)
		{
			if(!IsAttached)
				throw new Exception("This relation has not been added to a container, or the relation became invalid. (Has the relation list been updated?)");

			// The index comes after the contact: keyword, e.g. modify list contact: 2 alice.
			SendServerRequest(String.Format("modify {0} contact: {1} {2}", myContainer, myIndex, newObjectName));
		}

		#endregion

		#region Action/Direction

		public RelationActionType Action
		{
			get
			{
				return myAction;
			}
			set
			{
				// A named relation sends the change and leaves myAction as it was until the next
				// load.
				if(myName == null)
					myAction = value;
				else
				{
					string relation = "'action_" + value.ToString().ToLower() + "'";
					ModifyRelation(relation);
				}
			}
		}

		public RelationDirectionType Direction
		{
			get
			{
				return myDirection;
			}
			set
			{
				if(myName == null)
					myDirection = value;
				else
				{
					string relation = "'direction_" + value.ToString().ToLower() + "'";
					ModifyRelation(relation);
				}
			}
		}

		public bool Disabled
		{
			get
			{
				return myDisabled;
			}
			set
			{
				if(myName != null)
				{
					// Same pattern as Action, with the state quoted as 'disable' or 'enable'.
					string relation = ("'" + (value ? "disable" : "enable") + "'");
					ModifyRelation(relation);
				}
				else
					myDisabled = value;
			}
		}

		internal void SetIndex(int index)
		{
			myIndex = index;
		}

		public override bool NotifyObjectRename(string oldName, string newName)
		{
			bool ret = base.NotifyObjectRename(oldName, newName);

			if(myContact == oldName)
			{
				myContact = newName;
				ret = true;
			}
			if(myContainer == oldName)
			{
				myContainer = newName;
				ret = true;
			}

			// Every matching reference is renamed, not only the first one.
			for(int i = 0; i < myRelationObjects.Count; ++i)
				if(myRelationObjects[i] == oldName)
				{
					myRelationObjects[i] = newName;
					ret = true;
				}

			return ret;
		}


		#endregion

		void IHintLoadable.LoadFromCachedXml(System.Xml.XmlElement element)
		{
			// The object attribute must be present, since Attributes returns null for a missing
			// one and reading Value then throws NullReferenceException.
			myContact = element.Attributes["object"].Value;

			// Without a uid attribute the current name is kept.
			if(element.Attributes["uid"] != null)
				myName = element.Attributes["uid"].Value;

			// An action that fails to parse falls back to None, and a bad direction below falls
			// back to Both; a missing attribute keeps the current value.
			try
			{
				if(element.Attributes["action"] != null)
					myAction = (RelationActionType)Enum.Parse(typeof(RelationActionType), element.Attributes["action"].Value, true);
			}
			catch
			{
				myAction = RelationActionType.None;
			}

			try
			{
				if(element.Attributes["direction"] != null)
					myDirection = (RelationDirectionType)Enum.Parse(typeof(RelationDirectionType), element.Attributes["direction"].Value, true);
			}
			catch
			{
				myDirection = RelationDirectionType.Both;
			}

			// Only "1" disables the relation; any other value, or no attribute, enables it.
			if(element.Attributes["disable"] != null)
			{
				if(element.Attributes["disable"].Value == "1")
					myDisabled = true;
				else
					myDisabled = false;
			}
			else
				myDisabled = false;

			// The referenced objects are replaced by the text of the access-list children, or left
			// empty when that element is missing.
			myRelationObjects.Clear();
			if(element["access-list"] != null)
			{
				foreach(XmlElement access in element["access-list"].ChildNodes)
					myRelationObjects.Add(access.InnerText);
			}

			IncrementVersion();
		}


		#region Host plugin editing

		/// <summary>
		/// Adds the specified literal to this object.
		/// </summary>
		protected override void AddLiteral(string literal)
		{
			// Like the collection, these overrides write the container name themselves rather than
			// leaving a placeholder.
			SendServerRequest(String.Format("add '{0}' {1}", literal, myContainer));
		}


		/// <summary>
		/// Removes the specified literal from this object.
		/// </summary>
		protected override void DeleteLiteral(string literal)
		{
			SendServerRequest(String.Format("del {1} '{0}'", literal, myContainer));
		}

		/// <summary>
		/// Adds the specified literal to this object.
		/// </summary>
		protected override void Add(string literal)
		{
			SendServerRequest(String.Format("add {0} {1}", literal, myContainer));
		}

		/// <summary>
		/// Removes the specified literal from this object.
		/// </summary>
		protected override void Delete(string literal)
		{		
			SendServerRequest(String.Format("del {1} {0}", literal, myContainer));
		}

		protected override void GetInstance(string name)
		{
			if(myContainer != null)
			{
				SendServerRequest(
						"serialize " + myContainer, delegate(object sender, ServerRequestArgs e)
						{
							// The whole container is serialized. The first child of the root is
							// taken as the container and searched for this relation's uid, and
							// nothing is loaded when no node matches.
							XmlElement container = e.Response.Document.DocumentElement.ChildNodes[0] as XmlElement;
							XmlElement node = container.SelectSingleNode("relation[@uid='" + myName + "']") as XmlElement;
							if(node != null)
								(this as IHintLoadable).LoadFromCachedXml(node);
						});
			}
		}

		#endregion

	}
}
