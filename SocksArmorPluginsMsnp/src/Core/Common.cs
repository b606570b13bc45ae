using System;

#pragma warning disable 1591

namespace SocksArmor.Plugins.Msnp.Common
{
	public enum MsnpObjectTypes
	{
		Unknown,
		Node,
		Person,
		ImBitmap
	}

	public enum RelationActionType
	{
		None,
		Pass,
		Deny
	}

	public enum RelationDirectionType
	{
		Both,
		Incoming,
		Outgoing
	}

	/// <summary>
	/// The IM features an access list can name; the appliance writes them in lower case, separated
	/// by commas.
	/// </summary>
	[Flags]
	public enum MsnpImBitmapType
	{
		Default = 0,
		FileTransfer = 1,
		WhiteBoard = 2,
		RemoteDesktop = 4,
		AppSharing = 8,
		Voice = 16,
		PhotoShow = 32,
		Nudge = 64,
		Wink = 128,
		FolderSharing = 256,
		NetMeeting = 512,
		Webcam = 1024
	}
}
