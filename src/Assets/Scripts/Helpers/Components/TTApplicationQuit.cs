using UnityEngine;

// Marker added to the game manager's object by MQGameManager.QuitGame just before Application.Quit
public class TTApplicationQuit : MonoBehaviour
{
}
