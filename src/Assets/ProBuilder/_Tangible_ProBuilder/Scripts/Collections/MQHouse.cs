/*
 * Lists the Past1958 items by room: Category picks a room, and a nested enum with the same name
 * lists that room's items. GetItemNamesForCategory finds that enum through reflection under the
 * name MQHouse+ followed by the category. It returns the member names in declaration order. MQItem
 * stores an item as a position in this list, so inserting or reordering members changes which name
 * an existing saved index maps to.
 */
using UnityEngine;

public class MQHouse 
{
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
		OLD_Doors,
		Other
	}

	public enum Unknown
	{
		Unknown
	}

	public enum Hallway
	{
		HatStand,
		UmbrellaStand,
		Mirror,
		GrandfatherClock,
		OLD_ZoneGF,
		OLD_Zone1F,
		OLD_Zone2F,
		OLD_Zone3F,
		OLD_Zone4F,
		LightGF,
		Light1FA,
		Light1FB,
		Light2F,
		Light3F,
		Light4F,
		Telephone,
		TelephoneReceiver,
		DoorPlanks,
		Drawer3Unit,
		Drawer2Unit
	}
	
	public enum Kitchen
	{
		Sink,
		Table,
		Oven,
		OLD_Zone
	}

	public enum DiningRoom
	{
		DiningTable,
		DisplayUnit,
		DiningChairA,
		DiningChairB,
		OLD_Zone
	}
	
	public enum UtilityRoom
	{
		FuseBox,
		TrapDoor,
		OLD_Zone,
		Light
	}
	
	public enum LivingRoom
	{
		Sofa,
		ArmChairA,
		ArmChairB,
		RecordPlayer,
		OLD_Zone,
		TableLamp,
		FloorLamp,
		Fireplace
	}
	
	public enum ParentsBedroom
	{
		Bed,
		BedsideUnitA,
		BedsideUnitB,
		Dresser,
		DresserDrawerA,
		DresserDrawerB,
		LightSwitch,
		MainLight,
		OLD_Zone,
		BedsideLampA,
		BedsideLampB
	}

	public enum Bathroom
	{
		Bath,
		Toilet,
		OLD_Zone,
		MainLight,
		MainLightSwitch,
		CupboardDoorLeft,
		CupboardDoorRight,
		TowelsOnFloor,
		CabinetDoor,
		Mist,
		Mirror,
		CabinetBottle1,
		CabinetBottle2,
		CabinetBottle3
	}

	public enum Study
	{
		Desk,
		FilingCabinet,
		ArmChair,
		Fireplace,
		Lamp,
		LightSwitch,
		Typewriter,
		OLD_Zone,
		Light,
		DeskStackPapersFrontA,
		Radio
	}

	public enum SophiesBedroom
	{
		Bed,
		OLD_Zone
	}
	
	public enum Darkroom
	{
		OLD_Zone,
		MainLight,
		EnlargerBase
	}
	
	public enum Loft
	{
		Desk,
		OLD_Zone
	}
	
	public enum Other
	{
		OLD_MobilePhone,
		NewspaperClutter,
		FrontDoorBlockOut,
		ParentsBedroomDoorChapter1A,
		PolaroidTest,
		BrokenBathroomDoor,
		RainMaster
	}

	public static string[] GetItemNamesForCategory(Category cat)
	{
		string catname = cat.ToString();
		// Type.GetType with a bare name searches the calling assembly. OLD_Doors has no nested
		// enum here, so it takes the error path and returns null.
		var e = System.Type.GetType("MQHouse+"+catname);

		if(e == null)
		{
			Debug.LogError("Unable to get item names. Category \"" + cat + "\" not found");
			return null;
		}
		return System.Enum.GetNames(e);
	}
}
