using System;
using System.Collections.Generic;
using UnityEngine;

//------------------------------------------------------------------------------
//	___info___
//	Registry of the MQItems: each item registers itself under its key
//	("Common+Characters.Lucy", see MQItem.GetKey) from its Awake.
//
//	___structure___
//	Items can wake up before the inventory does: their registrations wait in
//	the register queue until ProcessRegisterQueue (MQGameManager calls it once
//	the house has loaded). From its Awake on the inventory takes them directly.
//------------------------------------------------------------------------------

public class MQInventory : MonoBehaviour
{
	struct Registration
	{
		public MQItem item;
		public string key;
	}

	static MQInventory _instance;

	Dictionary<string, MQItem> _items = new Dictionary<string, MQItem>();
	List<Registration> _registerQueue = new List<Registration>();
	bool _awake;

	public static MQInventory instance
	{
		get
		{
			//items ask for the inventory from their own Awake, which may come before ours
			if (!_instance)
			{
				_instance = FindObjectOfType<MQInventory>();
			}

			if (!_instance)
			{
				GameObject holder = new GameObject("MQInventory");
				if (Application.isPlaying)
				{
					DontDestroyOnLoad(holder);
				}
				_instance = holder.AddComponent<MQInventory>();
			}

			return _instance;
		}
	}

	void Awake()
	{
		if (_instance && _instance != this)
		{
			Debug.LogWarning("MQInventory: an inventory is already in use, removing the one on \"" + gameObject.name + "\".");
			Destroy(this);
			return;
		}

		_instance = this;
		_awake = true;
	}

	public void RegisterItem(MQItem item, string key)
	{
		if (!item || string.IsNullOrEmpty(key))
		{
			return;
		}

		if (!_awake)
		{
			for (int i = 0; i < _registerQueue.Count; ++i)
			{
				if (_registerQueue[i].item == item && _registerQueue[i].key == key)
				{
					return;
				}
			}

			Registration registration = new Registration();
			registration.item = item;
			registration.key = key;
			_registerQueue.Add(registration);
			return;
		}

		AddItem(item, key);
	}

	public void ProcessRegisterQueue()
	{
		List<Registration> queue = _registerQueue;
		_registerQueue = new List<Registration>();

		for (int i = 0; i < queue.Count; ++i)
		{
			//items destroyed while they waited are gone
			if (queue[i].item)
			{
				AddItem(queue[i].item, queue[i].key);
			}
		}
	}

	public MQItem GetItemByKey(string key)
	{
		if (string.IsNullOrEmpty(key))
		{
			return null;
		}

		MQItem item;
		if (!_items.TryGetValue(key, out item))
		{
			return null;
		}

		if (!item)
		{
			_items.Remove(key);
			return null;
		}

		return item;
	}

	//id is a value of one of the item enums of MQCommonItems, MQHouse or MQModernHouse
	public MQItem GetItem<T>(T id)
	{
		Type itemType = typeof(T);
		Type catalogue = itemType.DeclaringType;
		MQItem.TimePeriod period;

		if (catalogue == typeof(MQCommonItems))
		{
			period = MQItem.TimePeriod.Common;
		}
		else if (catalogue == typeof(MQHouse))
		{
			period = MQItem.TimePeriod.Past1958;
		}
		else if (catalogue == typeof(MQModernHouse))
		{
			period = MQItem.TimePeriod.Modern;
		}
		else
		{
			Debug.LogError("MQInventory: \"" + itemType.Name + "\" is not an item category.");
			return null;
		}

		//the key as MQItem.GetKey forms it: period + "+" + category + "." + item name
		string itemName = Enum.GetNames(itemType)[Convert.ToInt32(id)];
		return GetItemByKey(period.ToString() + "+" + itemType.Name + "." + itemName);
	}

	void AddItem(MQItem item, string key)
	{
		MQItem current;
		if (_items.TryGetValue(key, out current) && current && current != item)
		{
			Debug.LogWarning("MQInventory: \"" + key + "\" was \"" + current.name + "\", now \"" + item.name + "\".");
		}

		_items[key] = item;
	}
}
