/*
 * Builds a string key for a scene object from its time period, category index and item index, and
 * registers the object with the MQInventory singleton under that key. Awake and OnValidate both
 * register, and ExecuteInEditMode makes this run in the editor as well as in play mode. Some
 * Common items are also registered under a second Past1958 key.
 */
using UnityEngine;

[ExecuteInEditMode]
public class MQItem : MonoBehaviour
{
	public enum TimePeriod
	{
		Past1958,
		Modern,
		Common
	}

	[HideInInspector, SerializeField]public TimePeriod _timePeriod;
	[SerializeField, HideInInspector]public int _category;	
	[SerializeField, HideInInspector]public int _index;
	[SerializeField]public Component[] _cloneComponents = new Component[0];

	string _itemKey = string.Empty;

	// Use this for initialization
	void Awake ()
	{
		RegisterItem();
	}

	void OnValidate()
	{
		RegisterItem();
	}

	/// <summary>
	/// The key is cached in _itemKey and rebuilt only when it is empty or forceUpdate is set. The
	/// int category is cast to the matching collection's Category enum, and _index picks from that
	/// category's item names in declaration order. Example: Past1958 with _category 2 and _index 1
	/// gives Kitchen, whose names are Sink, Table, Oven and OLD_Zone, so the key is
	/// Past1958+Kitchen.Table.
	/// </summary>
	public string GetKey(bool forceUpdate = false)
	{
		if (_itemKey == string.Empty || forceUpdate)
		{
			string[] keyArray;
			string catname;

			if (_timePeriod == TimePeriod.Modern)
			{
				MQModernHouse.Category modernCategory = (MQModernHouse.Category)_category;
				keyArray = MQModernHouse.GetItemNamesForCategory (modernCategory);
				catname = modernCategory.ToString ();
			}
			else if (_timePeriod == TimePeriod.Past1958)
			{
				MQHouse.Category category = (MQHouse.Category)_category;
				keyArray = MQHouse.GetItemNamesForCategory (category);
				catname = category.ToString ();
			}
			else
			{
				MQCommonItems.Category commonCategory = (MQCommonItems.Category)_category;
				keyArray = MQCommonItems.GetItemNamesForCategory (commonCategory);
				catname = commonCategory.ToString ();
			}

			string period = _timePeriod.ToString ();
			string itemName = keyArray [_index];

			_itemKey = period + "+" + catname + "." + itemName;
		}

		return _itemKey;
	}

	public void RegisterItem()
	{
		// Objects whose scene has no path return here without registering.
		if(gameObject.scene.path == null || gameObject.scene.path.Length == 0)
		{
			return;
		}

		if (_category >= 0 && _index >= 0)
		{
			string key = GetKey(true);

			if (key != null && key.Length > 0)
			{
				MQInventory.instance.RegisterItem(this, key);
				
				if(_timePeriod == TimePeriod.Common)
				{
					//HACK - DOORS, ZONES AND THE PHONE ARE ALSO REGISTERED UNDER A PAST1958 KEY
					if(_category == (int)MQCommonItems.Category.Doors)
					{
						key = key.Replace("Common+", "Past1958+");
						MQInventory.instance.RegisterItem(this, key);
					}
					//HACK: Copy Zones in as Hallway
					else if(_category == (int)MQCommonItems.Category.Zones)
					{
						// Zone key example: Common+Zones.HallwayGF becomes
						// Past1958+Zones.HallwayGF, then Past1958+HallwayGF, then
						// Past1958+HallwayGF.Zone, and finally Past1958+Hallway.ZoneGF. A
						// non-hallway zone such as Kitchen ends as Past1958+Kitchen.Zone.
						key = key.Replace("Common+", "Past1958+");
						key = key.Replace("Zones.", string.Empty);
						key = key+".Zone";
						key = key.Replace("HallwayGF.Zone", "Hallway.ZoneGF");
						key = key.Replace("Hallway1F.Zone", "Hallway.Zone1F");
						key = key.Replace("Hallway2F.Zone", "Hallway.Zone2F");
						key = key.Replace("Hallway3F.Zone", "Hallway.Zone3F");
						key = key.Replace("Hallway4F.Zone", "Hallway.Zone4F");
						MQInventory.instance.RegisterItem(this, key);
					}
					else if(_category == (int)MQCommonItems.Category.Common && _index == (int)MQCommonItems.Common.MobilePhone)
					{
						MQInventory.instance.RegisterItem(this, "Past1958+Other.MobilePhone");
					}
				}
			}
		}
	}
}
