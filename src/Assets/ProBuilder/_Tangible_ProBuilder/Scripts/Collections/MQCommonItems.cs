/*
 * Holds item names for objects that are not tied to a period, with one nested enum for each
 * Category member under the same name. GetItemNamesForCategory uses reflection to look up the
 * nested enum named after the category. It returns that enum's member names in declaration order,
 * which MQItem indexes with _index. A category without a matching nested enum logs an error and
 * returns null.
 */
using UnityEngine;

public class MQCommonItems
{
	public enum Category
	{
		Unknown,
		Common,
		Characters,
		Doors,
		Zones,
		Story
	}

	public enum Unknown
	{
		Unknown
	}

	public enum Common
	{
		Unknown,
		Player,
		MainCamera,
		FadeToBlack,
		MobilePhone
	}

	public enum Characters
	{
		Unknown,
		Rose,
		Linton,
		Sophie,
		Annette,
		Gordon,
		John,
		Lucy,
		LucyHeadArea
	}

	public enum Doors
	{
		Unknown,
		EntranceHall,
		DiningRoom,
		Kitchen,
		UtilityRoom,
		UtilityRoomToKitchen,
		FrontDoor,
		LivingRoomA,
		LivingRoomB,
		ParentsBedroom,
		Bathroom,
		SophiesBedroom,
		Study,
		Darkroom,
		Loft,
		BathroomHandle
	}

	public enum Zones
	{
		Unknown,
		HallwayGF,
		Hallway1F,
		Hallway2F,
		Hallway3F,
		Hallway4F,
		Kitchen,
		DiningRoom,
		UtilityRoom,
		LivingRoom,
		ParentsBedroom,
		Bathroom,
		Study,
		SophiesBedroom,
		Darkroom,
		Loft
	}
	
	public enum Story
	{
		Unknown,
		RollOfFilm
	}

	public static string[] GetItemNamesForCategory(Category cat)
	{
		string catname = cat.ToString();
		var e = System.Type.GetType("MQCommonItems+"+catname);
		
		if(e == null)
		{
			Debug.LogError("Unable to get item names. Category \"" + cat + "\" not found");
			return null;
		}
		return System.Enum.GetNames(e);
	}
}
