/*
 * Re-registers every MQItem beneath this object, inactive ones included, on Start or whenever
 * RefreshChildItems is called.
 */
using UnityEngine;

[ExecuteInEditMode]
public class MQItemEnabler : MonoBehaviour 
{
	// Use this for initialization
	public void Start () 
	{
		RefreshChildItems();
	}

	public void RefreshChildItems()
	{
		MQItem[] items = GetComponentsInChildren<MQItem>(true);
		for (int i=0; i<items.Length; i++)
		{
			items [i].RegisterItem();
		}
	}
}
