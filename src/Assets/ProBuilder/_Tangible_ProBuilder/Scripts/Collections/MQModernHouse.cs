/*
 * Lists the Modern-period items by room in the same shape as MQHouse, where every Category member
 * has a nested enum of the same name. GetItemNamesForCategory finds that enum through reflection
 * and returns its member names in declaration order for MQItem to index. A name with no match logs
 * an error and returns null.
 */
using UnityEngine;

public class MQModernHouse
{
	//MODERN/2018 AESTHETIC

	public enum Category
	{
		Unknown,
		Hallway,
		Kitchen,
		DiningRoom,
		UtilityRoom,
		LivingRoom,
		ParentsBedroom,
		Bathroom,
		Study,
		SophiesBedroom,
		Darkroom,
		Loft,
		Other
	}

	public enum Unknown
	{
		Unknown
	}

	public enum Hallway
	{
		Mirror,
		Newspaper,
		WaterTank
	}
	
	public enum Kitchen
	{
		Sink,
		Table,
		Oven
	}

	public enum DiningRoom
	{
		DiningTable
	}
	
	public enum UtilityRoom
	{
		FuseBox,
		TrapDoor
	}
	
	public enum LivingRoom
	{
		Sofa,
		Picture
	}
	
	public enum ParentsBedroom
	{
		Bed,
		LightSwitch,
		Light
	}

	public enum Bathroom
	{
		Bath,
		Toilet
	}

	public enum Study
	{
		Something
	}
	
	public enum SophiesBedroom
	{
		Something
	}
	
	public enum Darkroom
	{
		Something
	}
	
	public enum Loft
	{
		Something
	}
	
	public enum Other
	{
		Something
	}

	public static string[] GetItemNamesForCategory(Category cat)
	{
		string catname = cat.ToString();
		var e = System.Type.GetType("MQModernHouse+"+catname);
		
		if(e == null)
		{
			Debug.LogError("Unable to get item names. Category \"" + cat + "\" not found");
			return null;
		}
		return System.Enum.GetNames(e);
	}
}
