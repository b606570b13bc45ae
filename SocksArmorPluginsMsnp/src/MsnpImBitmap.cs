using System;
using System.Xml;

using SocksArmor.Plugins.Msnp.Common;

#pragma warning disable 1591

namespace SocksArmor.Plugins.Msnp
{
	/// <summary>
	/// A relation object whose entries list the IM features a relation grants.
	/// </summary>
	public class MsnpImBitmap : MsnpRelationObject
	{
		public MsnpImBitmap() : base()
		{
		}

		public MsnpImBitmap(string name) : base(name)
		{
		}

		public override MsnpObjectTypes MsnpType
		{
			get { return MsnpObjectTypes.ImBitmap; }
		}

		protected override IRelationObjectData CreateDataInstance(XmlElement item)
		{
			return new MsnpImBitmapData(item["acl"]);
		}
	}
}
