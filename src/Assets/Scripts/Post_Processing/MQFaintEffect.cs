using UnityEngine;

//the blurred memory image effect on the main camera (MQGameManager turns it off when the player comes round)
public class MQFaintEffect : MonoBehaviour
{
}
