using UnityEngine;


//-------------------------------------------------------------------------------------------

/*
    NOTES ON USE:

    Best used when there is no control over the camera - i.e. the player is controlled by an outside source.
    E.g. In a cut scene, this script can be attached to the cut camera so that it takes the place of the main camera.


    WORKING NOTES:

    Should only be attached to the camera you want to take the place of the main camera.

    Should be attached so that the camera's layer can be offset
    thus providing different post processing effects for the two cameras.

*/

//-------------------------------------------------------------------------------------------
 


public class MQCameraBookmarker : MonoBehaviour
{
    private Camera _camMain;
    private Camera _camThis;
   
    private Vector3 _bookmarkedPosition		= Vector3.zero;
    private Quaternion _bookmarkedRotation 	= Quaternion.identity;

    public bool 	 _lockInPlace = false;


    //This function is for swapping to a new camera. GUI options need to disabled, etc.
    public void EnableCamera(bool enable)
    {		
        // The GUI is shown exactly when this camera is off. The main camera and this camera are
        // never enabled together.
        MQGameManager.instance.EnableEntireGUI(!enable);

        _camMain.enabled = !enable;
        _camThis.enabled = enable;
        // Enabling the component also starts the per-frame lock or tracking in Update.
        enabled = enable;
    }

    public void GoToMain()
    {
        // Snaps to the main camera and makes that pose the new bookmark.
        _bookmarkedPosition = transform.position 	= _camMain.transform.position;
        _bookmarkedRotation = transform.rotation 	= _camMain.transform.rotation;
    }


    // Runtime
    // This script will inherit the most recent main camera transform, but be locked in place
    // There is no functionality to move it around (besides from the GoToMain function).
    private	void Awake()
    {
        // Camera.main must already be another camera at Awake, or the starting pose cannot be
        // copied.
        _camMain = Camera.main;
        _camThis = GetComponent<Camera>();

        _bookmarkedPosition = transform.position = _camMain.transform.position;
        _bookmarkedRotation = transform.rotation = _camMain.transform.rotation;
    }

    void Update()
    {
        // While locked, the bookmark is forced back every frame. Otherwise the bookmark follows
        // any movement of the transform.
        if ( _lockInPlace )
        {
            transform.position = _bookmarkedPosition;
            transform.rotation = _bookmarkedRotation;
        }
        else
        {
            if ( transform.hasChanged )
            {
                _bookmarkedPosition = transform.position;
                _bookmarkedRotation = transform.rotation;
            }
        }
    }//Update()
}
