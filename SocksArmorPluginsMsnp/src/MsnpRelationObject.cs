/*
 * Abstract base for relation objects whose entries are read from cached XML. Each entry child
 * becomes either an indirect entry holding another object's name or a data entry built by the
 * subclass through CreateDataInstance. Indirect entries are turned into objects through
 * SendObjectRequest each time they are read, by the indexer or by enumeration; data entries are
 * returned as stored. Renames of other objects rewrite matching entry names in place.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using SocksArmor.Plugins;
using SocksArmor;
using SocksArmor.Plugins.Msnp.Common;


#pragma warning disable 1591 

namespace SocksArmor.Plugins.Msnp
{
	public abstract class MsnpRelationObject : MsnpObjectBase, IHintLoadable, System.Collections.IEnumerable
	{

		protected class MsnpRelationEntry
		{

			/// <summary>
			/// Text of the entry's type attribute; null when the attribute is missing, which the
			/// loader handles like any type that is not indirect or weak.
			/// </summary>
			internal string Type;

			internal object Data;

		}


		protected List<MsnpRelationEntry> myEntries;

		public object this[int index]
		{
			get
			{
				// Indirect entries are looked up again on every read, so the result depends on the
				// request handler attached at that moment.
				switch(myEntries[index].Type)
				{
					case "indirect":
						return SendObjectRequest(myEntries[index].Data as string);
					default:
						return myEntries[index].Data;
				}
			}
		}

		public int Count
		{
			get {return myEntries.Count;}
		}


		public MsnpRelationObject() : base()
		{
			myName = null;
			myEntries = new List<MsnpRelationEntry>();
		}

		/// <summary>
		/// Calls base() rather than base(name) and sets myName directly.
		/// </summary>
		public MsnpRelationObject(string name) : base()
		{
			myName = name;
			myEntries = new List<MsnpRelationEntry>();
		}

		public override bool NotifyObjectRename(string oldName, string newName)
		{
			bool ret = base.NotifyObjectRename(oldName, newName);

			for(int i = 0; i < myEntries.Count; ++i)
			{
				if(myEntries[i].Type == "indirect" || myEntries[i].Type == "weak")
					if((string)myEntries[i].Data == oldName)
					{
						myEntries[i].Data = newName;
						ret = true;
					}
			}


			return ret;
		}

		protected abstract IRelationObjectData CreateDataInstance(XmlElement item);

		#region IEnumerable Members

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			// The array is filled before the enumerator is returned, so all indirect entries are
			// resolved up front and later changes to myEntries do not reach an enumeration already
			// under way.
			object[] arr = new object[myEntries.Count];

			int i = 0;
			foreach(MsnpRelationEntry entry in myEntries)
			{
				switch(myEntries[i].Type)
				{
					case "indirect":
						arr[i] = SendObjectRequest(myEntries[i].Data as string);
						break;
					default:

						arr[i] = myEntries[i].Data;
						break;
				}
				++i;
			}
			return arr.GetEnumerator();

		}

		#endregion

		#region IHintLoadable Members

		void IHintLoadable.LoadFromCachedXml(System.Xml.XmlElement element)
		{
			// Each load replaces all entries; the name comes from the identifier attribute only
			// while it is still null.
			myEntries = new List<MsnpRelationEntry>();

			if(element.Attributes["identifier"] != null && myName == null)
				myName = element.Attributes["identifier"].Value;

			if(element["description"] != null)
				myDescription = element["description"].InnerText;
			else
				myDescription = "";

			MsnpRelationEntry entry;
			foreach(XmlElement item in element.ChildNodes)
				if(item.Name == "entry")
				{
					entry = new MsnpRelationEntry();
					if(item.Attributes["type"] != null)
						entry.Type = item.Attributes["type"].Value;
					// Weak entries get no data and indirect ones keep their inner text as a name;
					// any other or missing type is built by the subclass, e.g. MsnpImBitmap reads
					// the entry's acl child.
					switch(entry.Type)
					{
						case "weak":
							break;
						case "indirect":
							entry.Data = item.InnerText;
							break;
						default:
							entry.Data = CreateDataInstance(item);
							break;
					}
					// Entries left without data, weak ones among them, are not kept.
					if(entry.Data != null)
						myEntries.Add(entry);
				}
			IncrementVersion();
		}

		#endregion
	}
}
