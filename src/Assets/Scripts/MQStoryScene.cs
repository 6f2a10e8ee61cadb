/*
 * Holds per-scene story settings: a player spawn zone and an _autoStartStory flag.
 */
using UnityEngine;
#pragma warning disable 0649 // variable never assigned to

public class MQStoryScene : MonoBehaviour
{
    public MQZoneManager.Zone _playerSpawn;
    public bool _autoStartStory;
}
