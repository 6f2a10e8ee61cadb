// Stand-in for SECTR's SECTR_Portal: holds its flags and the two sectors it joins; no culling is done.
using System;
using UnityEngine;

public class SECTR_Portal : MonoBehaviour
{
	[Flags]
	public enum PortalFlags
	{
		Closed = 1
	}

	public PortalFlags Flags;
	public SECTR_Sector FrontSector;
	public SECTR_Sector BackSector;
}
