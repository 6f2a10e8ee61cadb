/*
 * Freezes the Animator on a single pose: Start sets the speed to zero, jumps to animationName at
 * the normalized time, and evaluates it at once with Update(0). ExecuteInEditMode lets the pose
 * also show in the editor.
 */
using UnityEngine;

[ExecuteInEditMode()]
public class MQMannequinPose : MonoBehaviour
{
	public string		animationName	= null;
    [Range( 0, 1 )]
	public float		time            = 0.0f;

    
    #region MonoBehaviour
	private void Start()
	{
		SetPose();
	}
	
	private void SetPose()
	{
		Animator animator = GetComponent <Animator>();
		
		if ( animator )
		{
			animator.speed = 0;
			animator.Play ( animationName, -1, time );
			animator.Update ( 0 );
		}
	}
    #endregion
}
