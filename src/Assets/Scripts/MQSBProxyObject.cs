/*
 * Marks an inventory item by key and scene path, with settings for a proxy clone. At runtime it
 * deactivates each direct child and disables that child's Behaviours. UpdateScenePath refreshes
 * the stored scene path from the inventory.
 */
using UnityEngine;

public class MQSBProxyObject : MonoBehaviour, ISerializationCallbackReceiver
{
    public MQItem _item;
    [HideInInspector, UnityEngine.Serialization.FormerlySerializedAs("_gameObject")]
    public GameObject _proxyObjectClone;
    public bool _includeChildren;
    public bool _includeRenderers;
    public string _itemKey;
    public string _itemScene;

    public bool _ghostGizmo = true;
    public string[] _enabledComponentsFilter = new string[0];

    void ISerializationCallbackReceiver.OnBeforeSerialize()
    {
        // Clearing _item before every serialization keeps the item reference out of the saved
        // data, so the item is looked up again through _itemKey.
        _item = null;
    }

    void ISerializationCallbackReceiver.OnAfterDeserialize()
    {
        
    }

    private void Start()
    {
        // Iterating the Transform visits direct children only, so deeper descendants keep their
        // own active and enabled state.
        foreach (Transform child in transform)
        {
            child.gameObject.SetActive(false);

            foreach (Behaviour comp in child.GetComponents<Behaviour>())
            {
                if (comp != null)
                {
                    comp.enabled = false;
                }
            }
        }
    }

    /// <summary>
    /// Returns false and leaves _itemScene unchanged when the key is null or no inventory item
    /// matches it.
    /// </summary>
    public bool UpdateScenePath()
    {
        if (_itemKey != null)
        {
            MQItem item = MQInventory.instance.GetItemByKey(_itemKey);
            if (item != null)
            {
                _itemScene = item.gameObject.scene.path;
                return true;
            }
        }
        return false;
    }
}
