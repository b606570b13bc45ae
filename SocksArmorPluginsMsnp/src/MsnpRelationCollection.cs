/*
 * Mirrors an ordered list of relations held by a named container on the host and sends add, delete
 * and move commands for it. The container name lives in myContainer while the object's own base
 * name stays null, so the command overrides write the container name themselves. Reloads from XML
 * reuse existing MsnpRelation objects whose uid matches a node and set each one's index from the
 * node's position. Relations that are left over are cleaned up and detached. Handlers attached to
 * the collection are also passed down to every relation it holds at that moment.
 */
using System;
using System.Collections.Generic;
using System.Xml;

using SocksArmor.Plugins;
using SocksArmor.Plugins.Msnp.Common;

#pragma warning disable 1591 

namespace SocksArmor.Plugins.Msnp
{
	public class MsnpRelationCollection : MsnpObjectBase, IHintLoadable, IEnumerable<MsnpRelation>
	{

		private List<MsnpRelation> myItems;
		private	string myContainer;

		public MsnpRelationCollection() : this(null) { }
		public MsnpRelationCollection(string name) : base(null)
		{
			myContainer = name;
			myItems = new List<MsnpRelation>();
		}


		public MsnpRelation this[int index]
		{
			get
			{
				if(!IsAttached)
					throw new InvalidOperationException("Cannot access relations while not attached.");

				// When the index is past the loaded count, this waits 500 ms once and then reads;
				// if the list is still too short, List throws ArgumentOutOfRangeException.
				if(myItems.Count <= index)
					System.Threading.Thread.Sleep(500);

				return myItems[index];
			}
		}

		public MsnpRelation this[string uid]
		{
			get
			{
				if(!IsAttached)
					throw new InvalidOperationException("Cannot access relations while not attached.");

				// Linear search on the relation's Name, which holds its uid; the first match wins,
				// and no match throws KeyNotFoundException.
				for(int i = 0; i < myItems.Count; ++i)
				{
					if(myItems[i].Name == uid)
						return myItems[i];
				}

				throw new KeyNotFoundException();
			}
		}

		public int Count
		{
			get { return myItems.Count;}
		}



		public void Add(MsnpRelation relation)
		{
			// A fresh relation still has index -1 here, so the ContainerName setter sends nothing
			// yet.
			relation.ContainerName = myContainer;

			// The new relation goes at the end: with 3 items it gets index 3.
			relation.SetIndex(myItems.Count);

			AttachHandlers(relation);

			// Add(literal, modifier) wraps the modifier in single quotes, and the embedded "' '"
			// splits it into three quoted words. For contact bob in container list with Pass, Both
			// and enabled, this sends add bob list 'action_pass' 'direction_both' 'enable'.
			Add(relation.ContactName, "action_" + relation.Action.ToString().ToLower() +
				"' 'direction_" + relation.Direction.ToString().ToLower() +
				"' '" + (relation.Disabled ? "disable" : "enable"));

			myItems.Add(relation);
		}


		public void Remove(MsnpRelation relation)
		{
			// Deletes by the relation's index on the host; myItems is left as it is, so Count and
			// positions keep their values until the next reload.
			Delete(relation.Index.ToString());

			relation.DetachObjectRegisterHandler();
			relation.DetachServerRequestHandler();
			relation.DetachObjectRequestHandler();
			relation.DetachObjectRenameHandler();
		}

		/// <summary>
		/// Only the host is told; local indexes keep their old values until LoadFromNodes or
		/// LoadFromCachedXml runs.
		/// </summary>
		public void MoveRelationTo(int oldIndex, int newIndex)
		{
			SendServerRequest(String.Format("move {0} {1} {2}", myContainer, oldIndex, newIndex));
		}

		public void Remove(int index)
		{
			Delete(index.ToString());
		}


		internal void LoadFromNodes(XmlNodeList nodes)
		{
			List<MsnpRelation> removeList = new List<MsnpRelation>();

			// Relations without a uid are cleaned up and dropped with the old list; named ones
			// become candidates for reuse by uid.
			foreach(MsnpRelation old in myItems)
			{
				if(old.Name == null)
				{
					old.Cleanup();
					old.DetachServerRequestHandler();
				}
				else
					removeList.Add(old);
			}

			myItems = new List<MsnpRelation>();

			// Rebuilds myItems in node order, so each relation's index equals its node's position.
			// For example, old uids 1 and 2 with nodes for uid 2 and uid 3 reuse relation 2 at
			// index 0, create a new relation at index 1 and clean up relation 1.
			for(int i = 0; i < nodes.Count; ++i)
			{
				XmlElement node = (XmlElement)nodes[i];
				MsnpRelation relation = null;

				foreach(MsnpRelation old in removeList)
					if(old.Name == node.Attributes["uid"].Value)
					{
						relation = old;
						break;						
					}
				if(relation == null)
				{
					relation = new MsnpRelation(myContainer);

					AttachHandlers(relation);

					(relation as IHintLoadable).LoadFromCachedXml(node);

					relation.SetIndex(i);

					myItems.Add(relation);
				}
				else
				{
					(relation as IHintLoadable).LoadFromCachedXml(node);

					relation.SetIndex(i);

					myItems.Add(relation);
					// Taking the match out keeps it from the cleanup below and lets a later node
					// with the same uid create a new relation.
					removeList.Remove(relation);
				}
			}
			if(removeList.Count > 0)
				foreach(MsnpRelation relation in removeList)
				{
					relation.Cleanup();
					relation.DetachServerRequestHandler();
				}
			IncrementVersion();
		}

		public override bool NotifyObjectRename(string oldName, string newName)
		{
			// The base check compares the collection's own name, which the constructor leaves
			// null; the container name and every relation are checked too, and ret is true if any
			// of them matched.
			bool ret = base.NotifyObjectRename(oldName, newName);

			if(myContainer == oldName)
			{
				myContainer = newName;
				ret = true;
			}

			foreach(MsnpRelation relation in myItems)
				ret |= relation.NotifyObjectRename(oldName, newName);

			return ret;
		}

		public override void AttachObjectRegisterHandler(ObjectRegisterHandler handler)
		{
			base.AttachObjectRegisterHandler(handler);

			// track relations too
			foreach(MsnpRelation relation in myItems)
				relation.AttachObjectRegisterHandler(handler);
		}

		public override void AttachServerRequestHandler(ServerRequestHandler handler)
		{
			// A second attach while already attached is ignored, so only the first server handler
			// is kept, here and in the relations.
			if(!IsAttached)
			{
				base.AttachServerRequestHandler(handler);

				foreach(MsnpRelation relation in myItems)
					relation.AttachServerRequestHandler(handler);
			}
		}


		public override void AttachObjectRequestHandler(ObjectRequestHandler handler)
		{
			base.AttachObjectRequestHandler(handler);

			// track relations too
			foreach(MsnpRelation relation in myItems)
				relation.AttachObjectRequestHandler(handler);
		}

		void IHintLoadable.LoadFromCachedXml(XmlElement element)
		{
			// current items to remove
			List<MsnpRelation> removeList = new List<MsnpRelation>();

			// Relations whose uid has no matching relation child are cleaned up and detached now,
			// but leave myItems only after the loop.
			foreach(MsnpRelation relation in myItems)
				if(element.SelectSingleNode("relation[@uid='" + relation.Name + "']") == null)
				{
					relation.Cleanup();
					relation.DetachServerRequestHandler();
					removeList.Add(relation);
				}

			// loads the correct number of nodes by loading into old blank nodes or new ones as required.  excess nodes in removeList
			// are removed later.
			MsnpRelation appendNode;
			// Unlike LoadFromNodes, existing relations keep their list position and new ones are
			// appended, while SetIndex uses the child's position. For example, a list holding uid
			// 2 with children uid 1 and uid 2 keeps uid 2 first with index 1 and appends uid 1
			// with index 0. Children without a uid are skipped but still count toward i.
			for(int i = 0; i < element.ChildNodes.Count; ++i)
			{
				XmlElement relation = (element.ChildNodes[i] as XmlElement);

				if(relation.Attributes["uid"] != null)
				{
					appendNode = myItems.Find(delegate(MsnpRelation r) { return r.Name == relation.Attributes["uid"].Value;});
					if(appendNode == null)
					{
						appendNode = new MsnpRelation(myContainer);

						// New relations get the request and server handlers but not the register
						// handler that AttachHandlers would also pass.
						appendNode.AttachObjectRequestHandler(ObjectRequest);
						appendNode.AttachServerRequestHandler(this.ServerRequest);

						(appendNode as IHintLoadable).LoadFromCachedXml(relation);

						appendNode.SetIndex(i);

						myItems.Add(appendNode);
					}
					else
					{
						(appendNode as IHintLoadable).LoadFromCachedXml(relation);
						appendNode.SetIndex(i);
					}
				}
			}

			// remove excess nodes
			foreach(MsnpRelation remove in removeList)
				myItems.Remove(remove);

			IncrementVersion();

		}

		#region IEnumerable<MsnpRelation> Members

		IEnumerator<MsnpRelation> IEnumerable<MsnpRelation>.GetEnumerator()
		{
			return myItems.GetEnumerator();
		}

		#endregion

		#region IEnumerable Members

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return myItems.GetEnumerator();
		}

		#endregion

		#region Host plugin editing

		/// <summary>
		/// Adds the specified literal to this object.
		/// </summary>
		protected override void AddLiteral(string literal)
		{
			// These overrides write the container name themselves rather than leaving a {0}
			// placeholder as the base versions do.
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
			// Remove(int) comes here, e.g. index 4 in container list gives del list 4.
			SendServerRequest(String.Format("del {1} {0}", literal, myContainer));
		}

		protected void Add(string literal, string modifier)
		{
			// Only the modifier is quoted; the literal and the container name go in bare.
			SendServerRequest(String.Format("add {0} {1} '{2}'", literal, myContainer, modifier));
		}

		#endregion

	}
}
