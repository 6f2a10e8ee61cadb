/*
 * Animates a television screen built from two materials. Slot 0 shows the current channel's
 * texture, either scrolled through vertically stacked frames or played as a movie. Slot 1 is a
 * noise layer whose offset is randomised every update and whose alpha fades. Entering On shows the
 * renderer and starts any movie; leaving On hides it and resets the noise to full. ChangeChannel
 * only raises a flag, and On_Update fades the noise up, moves to the next channel and fades it
 * back down.
 */
using UnityEngine;

public class MQStateTelevision : MQUnseenStateBehaviour<TelevisionState> {
	// Screen variables
	private GameObject screen;
	private Renderer screenRenderer;

	private Material[] screenMats;

	private Texture screenTex;
	public Texture[] channelTex;
	public int[] channelFrames;

	private Vector2 screenNoiseOffset;
	private Color screenNoiseColor;
	private Vector2 screenPictureOffset;

	private float frame;

	public int channelNo;

	public float _maxAudioVolume = 0.2F;

	// Audio variables
	public AudioClip[] _channelAudioClips;

	private bool changeChannel;
	private bool changedChannel;

	private MQLightFlickerBehaviour _screenLight;

	protected override void OnStart () {

		_screenLight = transform.GetComponentInChildren<MQLightFlickerBehaviour> ();

		screen = transform.FindChild ("Television_01_Screen").gameObject;
		screenRenderer = screen.GetComponent<Renderer> ();

		screenMats = screen.GetComponent<Renderer> ().materials;
		
		screenNoiseOffset = new Vector2 (0, 0);
		screenNoiseColor = new Color (1, 1, 1, 1);
		screenRenderer.enabled = false;
		
		screenPictureOffset = new Vector2 (0, 0);
		
		// Sets the pictures to modify/scroll
		screenMats [0].mainTexture = channelTex [channelNo];
		// The scale shows one frame of a vertical strip. With channelFrames of 4 the texture scale
		// is (1, 0.25).
		screenMats [0].SetTextureScale ("_MainTex", new Vector2 (1, 1f / channelFrames [channelNo]));
		
		MovieTexture movie = screenMats [0].mainTexture as MovieTexture;
		
		if (movie) {
			movie.loop = true;
			movie.Play ();
		}
	}

	private void All_Update () {
		screenNoiseOffset.y = Random.Range (0f, 100f);
		
		screenMats [1].SetTextureOffset ("_MainTex", screenNoiseOffset);
	}

	private void Off_EnterState () {
		_screenLight.enableFlicker (false);
	}

	private void Off_Update () {
	}

	private void Off_ExitState () {
	}

	private void On_EnterState () {

		screenRenderer.enabled = true;
				
		MovieTexture movie = screenMats [0].mainTexture as MovieTexture;

		if (movie) {
			movie.loop = true;
			movie.Play ();
		}
	}

	private void On_Update () {
		// Used for the screen images to loop
		frame += 0.1f;
		if (frame >= channelFrames [channelNo]) {
			frame = 0;
		}
		
		int framesIndex = (int)frame;
		screenPictureOffset.y = (float)framesIndex / channelFrames [channelNo];
		
		screenMats [0].SetTextureOffset ("_MainTex", screenPictureOffset);
		screenMats [0].SetTextureScale ("_MainTex", new Vector2 (1, 1f / channelFrames [channelNo]));
		
		// Used for the noise when changing channels
		
		if (screenNoiseColor.a > 0) {
			screenNoiseColor.a -= 0.01f;
			
			screenMats [1].SetColor ("_Color", screenNoiseColor);
		}
		
		if (changeChannel) {
			if (!changedChannel) {
				
				// The noise alpha climbs to _maxAudioVolume before the swap, so that field also
				// caps how opaque the noise gets.
				if (screenNoiseColor.a < _maxAudioVolume) {
					screenNoiseColor.a += 0.05f;
					
					screenMats [1].SetColor ("_Color", screenNoiseColor);
				} else {
					screenMats [0].mainTexture = channelTex [channelNo];
					
					// Stop video texture if it's not already stopped
					MovieTexture movie = screenMats [0].mainTexture as MovieTexture;
					if (movie) {
						movie.Stop ();
					}
					
					changedChannel = true;
					
					channelNo++;
					
					// Wraps to channel 0 after the last texture, so channels cycle in array order.
					if (channelNo >= channelTex.Length) {
						channelNo = 0;
					}
					
					screenMats [0].mainTexture = channelTex [channelNo];
					
					movie = screenMats [0].mainTexture as MovieTexture;
					if (movie) {
						movie.loop = true;
						movie.Play ();
					}
				}
			} else {
				// After the swap the noise fades by 0.05 plus the general 0.01 per update until
				// alpha reaches zero. Both flags then clear so another change can start.
				if (screenNoiseColor.a > 0) {
					screenNoiseColor.a -= 0.05f;
					
					screenMats [1].SetColor ("_Color", screenNoiseColor);
				} else {
					changedChannel = false;
					changeChannel = false;
				}
			}
		}
	}

	private void On_ExitState () {
		screenRenderer.enabled = false;
		screenNoiseColor.a = 1.0f;
	}

	public void ChangeChannel () {
		// Requests made while the set is Off are ignored.
		if(activeState == TelevisionState.On){
			changeChannel = true;
		}
	}
}
