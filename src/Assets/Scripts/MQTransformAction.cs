/*
 * Abstract contract for actions that have a forward start, a reverse start, a stopped query and a
 * finished-callback delegate.
 */
using UnityEngine;

public abstract class MQTransformAction : MonoBehaviour
{
    public abstract void StartAction();
    public abstract void StartReverseAction();
    public abstract bool ActionStopped();

    public ActionFinishedDelegate actionFinishedDel;
    public delegate void ActionFinishedDelegate();
}
