// Stand-in for SECTR (Procedural Worlds' sector/portal culling) SECTR_Member: holds its settings; no culling is done.
using UnityEngine;

public class SECTR_Member : MonoBehaviour
{
	public enum BoundsUpdateModes
	{
		Static
	}

	public enum ChildCullModes
	{
		Group
	}

	public BoundsUpdateModes BoundsUpdateMode;
	public ChildCullModes ChildCulling;

	public void ForceUpdate(bool updateChildren)
	{
	}
}
