using UnityEngine;

/// <summary>
/// Contract returning the GameObject that owns an observer.
/// </summary>
public interface TTIObserver
{
    GameObject GetObserverOwnerGameObject();
}
