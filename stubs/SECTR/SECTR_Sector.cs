// Stand-in for SECTR's SECTR_Sector: a sector member holding its bounds settings; no culling is done.
using UnityEngine;

public class SECTR_Sector : SECTR_Member
{
	public bool OverrideBounds;
	public Bounds BoundsOverride;
	public bool NeverJoin;
}
