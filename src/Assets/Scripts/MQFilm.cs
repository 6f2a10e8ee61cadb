using UnityEngine;

//a roll of film; MQPhotoProjectorBehaviour projects its photo
public class MQFilm : MonoBehaviour
{
	/// <summary>
	/// Public so each roll's photo can be assigned in the Inspector.
	/// </summary>
	public Texture2D photo;
}
