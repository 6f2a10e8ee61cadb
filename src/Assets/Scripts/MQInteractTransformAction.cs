/*
 * On interaction, starts the sibling MQTransformAction only if it exists and reports its action as
 * stopped.
 */
using UnityEngine;

public class MQInteractTransformAction : MQInteractableBehaviour
{
    protected override void OnInteract()
    {
        MQTransformAction action = GetComponent<MQTransformAction>();
        if (action && action.ActionStopped())
        {
            action.StartAction();
        }
    }
}
