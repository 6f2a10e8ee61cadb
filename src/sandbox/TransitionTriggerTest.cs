/*
 * When N is pressed, sends a transition centred on this object's position to each material and to
 * the edge buffer component. Each material gets the current time, origin, speed and distance. The
 * component is then turned off and on so that its OnEnable runs again and rebuilds its buffers at
 * the new position.
 */
using UnityEngine;

public class TransitionTriggerTest : MonoBehaviour {

    public Material[] materials;
    public TransitionEdgeCommanBuffer bufferController;
    public float duration = 0.5f;
    public float dist = 100;
 

	// Update is called once per frame
	void Update () {
        if(Input.GetKeyDown(KeyCode.N))
        {
            // The Vector3 position converts to a Vector4 with w set to 0 for SetVector.
            Vector4 pos = this.transform.position;
            for (int i = 0; i < materials.Length; i++)
            {
                materials[i].SetFloat("_TimeOffset", Time.time);
                materials[i].SetVector("_TransitionOrigin", pos);
                // Same duration / dist speed as the buffer component sets, so materials and edge
                // mesh stay in step.
                materials[i].SetFloat("_Speed", duration / dist);
                materials[i].SetFloat("_Dist", dist);

            }
            // Setting enabled to true on a component that is already enabled does not call
            // OnEnable, so turning it off first forces the restart.
            if (bufferController.enabled)
                bufferController.enabled = false;
            // Assigning the Vector4 back to a Vector3 field drops w.
            bufferController.pos = pos;
            bufferController.duration = duration;
            bufferController.dist = dist;
            
            bufferController.enabled = true;
        }
	}
}
