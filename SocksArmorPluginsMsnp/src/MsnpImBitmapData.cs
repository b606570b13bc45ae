using System;
using System.Collections.Generic;
using System.Xml;

using SocksArmor.Plugins.Msnp.Common;

#pragma warning disable 1591 

namespace SocksArmor.Plugins.Msnp
{
	public class MsnpImBitmapData : IRelationObjectData
	{
		private MsnpImBitmapType myAcl;

		public MsnpImBitmapData() : this(null) { }
		public MsnpImBitmapData(XmlElement node)
		{
			// Default is the empty bitmap, used when no node is given.
			ACL = MsnpImBitmapType.Default;

			// If we were passed a null item, just return with an empty bitmap
			if (node == null)
				return;

			// Make sure the item we were passed is an acl element
			if (node.Name != "acl")
				throw new Exception("Not a valid imbitmap data");
			// Parsing ignores case; an unknown name throws rather than falling back to Default.
			ACL = (MsnpImBitmapType)Enum.Parse(typeof(MsnpImBitmapType), node.InnerText, true);
		}


		public MsnpImBitmapType ACL
		{
			get
			{
				return myAcl;
			}
			set
			{
				myAcl = value;
			}
		}

		public override string ToString()
		{
			List<string> enumList = new List<string>();

			// For an empty list, we don't send anything.
			if (ACL == MsnpImBitmapType.Default)
				return string.Empty;

			foreach (MsnpImBitmapType item in Enum.GetValues(typeof(MsnpImBitmapType)))
			{
				if (item != MsnpImBitmapType.Default)
					if ((ACL & item) == item)
						enumList.Add(item.ToString().ToLower());
			}
			return string.Join(",", enumList.ToArray());
		}
	}
}
