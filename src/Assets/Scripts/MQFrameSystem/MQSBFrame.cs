/*
 * Holds one frame of a story: a set of per-object diffs, plus the dialog lines, transition
 * condition groups and start/end events that belong to that frame. Changes are kept in two
 * parallel lists, _diffListObjects and _diffListData, where entry i of one pairs with entry i of
 * the other, so every insert and removal here touches both at the same index. SnapshotObject
 * records how an object differs from an earlier frame's data. RestoreFrame drops empty or dead
 * entries and reapplies the rest in list order. The Delete methods strip changes and push the
 * object back to a given prior state, and in play mode references to proxy clones are swapped for
 * the real inventory items before restoring.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


[Serializable]
public class MQSBFrame
{
    /// <summary>
    /// Names a method to call on comp; the controller looks the method up by name when the frame
    /// starts or ends, so only the component and the method name are stored.
    /// </summary>
    [Serializable]
    public class FrameEvent
    {
        [SerializeField]
        public Component comp;

        [SerializeField]
        public string method;
    }

    /// <summary>
    /// Identifies one line to play; the frame's whole list is handed to the dialog player when the
    /// frame starts.
    /// </summary>
    [Serializable]
    public class DialogLine
    {
        public string lineID;
        public float duration;
        public float playOffset;
        public float playPosition = 1f;
    }
    /// <summary>
    /// Object/data pair returned by DescribeChanges so callers can read a frame's diffs without
    /// touching the parallel lists.
    /// </summary>
    public struct DiffListChange
    {
        public GameObject obj;
        public MQSBFrameData data;
    }

    /// <summary>
    /// Copied into each new MQSBFrameData created here and shown in purge log messages;
    /// SetDebugFrameIndex keeps both in step.
    /// </summary>
    public int _frameIndex;

    [SerializeField]
    public string _frameName = string.Empty;
    [SerializeField]
    public TextAsset _dialogAsset;
    [SerializeField]
    List<GameObject> _diffListObjects = new List<GameObject>();
    [SerializeField]
    List<MQSBFrameData> _diffListData = new List<MQSBFrameData>();

    [SerializeField]
    public List<DialogLine> _dialogLines = new List<DialogLine>();

    [SerializeField]
    public List<MQSBTransitionConditionGroup> _transitionConditions = new List<MQSBTransitionConditionGroup>();

    [SerializeField]
    public List<FrameEvent> _startOfFrameEvent = new List<FrameEvent>();

    [SerializeField]
    public List<FrameEvent> _endOfFrameEvent = new List<FrameEvent>();

    /// <summary>
    /// Reassigns this frame's index and stamps the same value on every stored diff, so existing
    /// diffs match the frame's position.
    /// </summary>
    public void SetDebugFrameIndex(int frameIndex)
    {
        _frameIndex = frameIndex;
        foreach (var diffChangeData in _diffListData)
        {
            diffChangeData._frameIndex = frameIndex;
        }
    }

    /// <summary>
    /// Only acts in play mode. Each entry whose object is a proxy clone is replaced in place by the
    /// inventory item found under the holder's _itemKey, so index i stays paired with the same
    /// data. If no item has that key, the error is logged and the clone reference stays. Condition
    /// groups are then given the same treatment.
    /// </summary>
    public void UpdateProxyReferences()
    {
        if (Application.isPlaying)
        {
            for (int i = 0; i < _diffListObjects.Count; ++i)
            {
                GameObject diffObj = _diffListObjects[i];

                if (diffObj != null && IsObjectProxyClone(diffObj))
                {
                    MQSBProxyObject proxScript = diffObj.transform.parent.GetComponent<MQSBProxyObject>();
                    MQItem itemRef = MQInventory.instance.GetItemByKey(proxScript._itemKey);

                    if (itemRef == null)
                    {
                        Debug.LogError("Proxy object with item key not found: " + proxScript._itemKey);
                        continue;
                    }

                    _diffListObjects[i] = itemRef.gameObject;
                }
            }
            for (int i = 0; i < _transitionConditions.Count; ++i)
            {
                MQSBTransitionConditionGroup condGroup = _transitionConditions[i];
                condGroup.UpdateProxyReferences();
            }
        }
    }

    /// <summary>
    /// True when obj's direct parent carries an MQSBProxyObject, meaning obj is the clone a proxy
    /// holder wraps; grandparents are not checked. obj itself must not be null.
    /// </summary>
    public static bool IsObjectProxyClone(GameObject obj)
    {
        if (obj.transform.parent != null)
        {
            GameObject diffPar = obj.transform.parent.gameObject;
            MQSBProxyObject proxScript = diffPar.GetComponent<MQSBProxyObject>();

            if (proxScript != null)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Records obj's state into this frame. Null entries are purged first so IndexOf and the paired
    /// lists line up with live objects. An object already in the frame has its existing data
    /// updated in place; otherwise a fresh data object stamped with this frame's index is compared
    /// against lastChangeFrame's data for obj, which is null when there is no earlier frame or it
    /// has no entry.
    /// </summary>
    public void SnapshotObject(GameObject obj, MQSBFrame lastChangeFrame, bool isProxyObject)
    {
        PurgeDeletedObjects();

        MQSBFrameData thisData = null;
        int diffIndex = _diffListObjects.IndexOf(obj);

        if (diffIndex != -1)
        {
            // An existing entry stays in the lists even if the new snapshot reports no change;
            // PurgeUnchangedObjects in RestoreFrame removes it later.
            thisData = _diffListData[diffIndex];
        }
        else
        {
            thisData = new MQSBFrameData();
            thisData._frameIndex = _frameIndex;
        }
        MQSBFrameData lastData = null;
        if (lastChangeFrame != null)
        {
            lastData = lastChangeFrame.GetObjectFrameData(obj);
        }
        MQSBFrameData.Changed changed = thisData.SnapshotObject(obj, lastData, isProxyObject);

        //add it into the list, but make sure it's added after the proxy holder object! else we'll lose the position, status, parent, etc.
        if (diffIndex == -1 && changed != MQSBFrameData.Changed.None)
        {
            // A new entry is stored only if something changed. Example: with list [A, Holder, B]
            // and obj a child of Holder, proxyHolderDiffIndex is 1 and obj goes in at 2, giving
            // [A, Holder, obj, B]. With no parent, or a parent not in the list, it is appended.
            int proxyHolderDiffIndex = obj.transform.parent != null ? _diffListObjects.IndexOf(obj.transform.parent.gameObject) : -1;
            if (proxyHolderDiffIndex == -1)
            {
                _diffListObjects.Add(obj);
                _diffListData.Add(thisData);
            }
            else
            {
                _diffListObjects.Insert(proxyHolderDiffIndex + 1, obj);
                _diffListData.Insert(proxyHolderDiffIndex + 1, thisData);
            }
        }
    }

    /// <summary>
    /// Fills the fields obj did not change in this frame from objFrameData and returns this frame's
    /// data, or null if obj has no entry here; the controller chains the returned data into later
    /// frames.
    /// </summary>
    public MQSBFrameData UpdateNonChangedObjectData(GameObject obj, MQSBFrameData objFrameData)
    {
        MQSBFrameData frameData = GetObjectFrameData(obj);

        if (frameData != null)
        {
            frameData.UpdateNonChangedObjectData(objFrameData);
        }

        return frameData;
    }
    
    public bool DoesObjectExistInFrame(GameObject obj)
    {
        return _diffListObjects.Contains(obj);
    }

    /// <summary>
    /// Returns the data paired with obj, or null when obj has no entry in this frame.
    /// </summary>
    public MQSBFrameData GetObjectFrameData(GameObject obj)
    {
        int objIndex = _diffListObjects.IndexOf(obj);
        if (objIndex == -1)
        {
            return null;
        }
        return _diffListData[objIndex];
    }

    /// <summary>
    /// In play mode proxy clones are remapped first, and forceRestore is overridden to false
    /// whatever the caller passed. Unchanged and destroyed entries are then dropped and the
    /// remaining data is applied in list order, which is why proxy holders are placed before their
    /// clones.
    /// </summary>
    public void RestoreFrame(bool forceRestore = true)
    {
        if (Application.isPlaying)
        {
            UpdateProxyReferences();
            forceRestore = false; //we don't need to force restore items as the OnStart is called before this which gets the right state
        }

        //purge the objects that haven't changed
        PurgeUnchangedObjects();
        PurgeDeletedObjects();

        for (int i = 0; i < _diffListObjects.Count; i++)
        {
            // A failing object is logged and skipped, so the rest of the frame is still restored.
            try
            {
                _diffListData[i].RestoreObject(_diffListObjects[i], forceRestore);
            }
            catch (System.Exception ex)
            {
                Debug.LogError(ex.ToString());
            }
        }
    }

    /// <summary>
    /// Removes entries whose object has been destroyed, which Unity reports as null, and returns
    /// how many were removed.
    /// </summary>
    public int PurgeDeletedObjects()
    {
        int purgeCount = 0;
        for (int i = 0; i < _diffListObjects.Count; i++)
        {
            GameObject obj = _diffListObjects[i];
            if (obj == null)
            {
                _diffListObjects.RemoveAt(i);
                _diffListData.RemoveAt(i);
                // Steps back so the entry that shifted into slot i is checked too; e.g. with nulls
                // at 2 and 3, removing 2 moves the other null into slot 2, which is then removed
                // on the next pass.
                --i;
                ++purgeCount;
            }
        }
        if (purgeCount > 0)
        {
            Debug.Log("Purged " + purgeCount + " objects from frame " + _frameIndex);
        }
        return purgeCount;
    }

    /// <summary>
    /// Removes entries for proxy holder objects themselves (those carrying MQSBProxyObject) and
    /// leaves their clones; null objects are skipped, not removed.
    /// </summary>
    public int PurgeProxyHolderObjects()
    {
        int purgeCount = 0;
        for (int i = 0; i < _diffListObjects.Count; i++)
        {
            GameObject obj = _diffListObjects[i];
            if (obj != null)
            {
                MQSBProxyObject holder = obj.GetComponent<MQSBProxyObject>();
                if (holder != null)
                {
                    _diffListObjects.RemoveAt(i);
                    _diffListData.RemoveAt(i);
                    --i;
                    ++purgeCount;
                }
            }
        }
        if (purgeCount > 0)
        {
            Debug.Log("Purged " + purgeCount + " proxy holder objects from frame " + _frameIndex);
        }
        return purgeCount;
    }

    /// <summary>
    /// Removes entries whose data reports no change; the object is not inspected, so a null object
    /// whose data has changes stays until PurgeDeletedObjects.
    /// </summary>
    public int PurgeUnchangedObjects()
    {
        int purgeCount = 0;
        for (int i = 0; i < _diffListObjects.Count; i++)
        {
            MQSBFrameData objData = _diffListData[i];
            if (objData._changed == MQSBFrameData.Changed.None)
            {
                _diffListObjects.RemoveAt(i);
                _diffListData.RemoveAt(i);
                --i;
                ++purgeCount;
            }
        }
        if (purgeCount > 0)
        {
            Debug.Log("Purged " + purgeCount + " unchanged objects from frame " + _frameIndex);
        }
        return purgeCount;
    }

    /// <summary>
    /// Resets the frame to an empty state, dropping its diffs, dialog, conditions and events and
    /// setting its index back to 0.
    /// </summary>
    public void Clear()
    {
        _frameName = string.Empty;

        _diffListObjects.Clear();
        _diffListData.Clear();
        _frameIndex = 0;
        _dialogAsset = null;
        _dialogLines.Clear();
        _transitionConditions.Clear();
        _startOfFrameEvent.Clear();
        _endOfFrameEvent.Clear();
    }

    /// <summary>
    /// Drops obj's whole entry, then, when restoreData is given, forces obj back to that state;
    /// with null restoreData the object is left as it currently is. Nothing happens if obj has no
    /// entry.
    /// </summary>
    public void DeleteObjectFromFrame(GameObject obj, MQSBFrameData restoreData)
    {
        int objIndex = _diffListObjects.IndexOf(obj);
        if (objIndex == -1)
        {
            return;
        }

        _diffListObjects.RemoveAt(objIndex);
        _diffListData.RemoveAt(objIndex);

        if (restoreData == null)
        {
            return;
        }

        //restore to what it was in the preceeding frame or default
        restoreData.RestoreObject(obj, true);
    }

    /// <summary>
    /// Removes the given change flags from obj's data; if none remain, the entry is deleted
    /// outright.
    /// </summary>
    public void DeleteChangeToObjectInFrame(GameObject obj, MQSBFrameData.Changed deleteChanges, MQSBFrameData restoreData)
    {
        DeleteChangeToObjectInFrame(obj, restoreData, (MQSBFrameData frameData) =>
            {
                return frameData.RemoveChanges(deleteChanges);
            }
        );
    }

    /// <summary>
    /// Removes a single named state change from obj's data.
    /// </summary>
    public void DeleteStateChangeToObjectInFrame(GameObject obj, string deleteState, MQSBFrameData restoreData)
    {
        DeleteChangeToObjectInFrame(obj, restoreData, (MQSBFrameData frameData) =>
            {
                return frameData.RemoveStateChange(deleteState);
            }
        );
    }

    /// <summary>
    /// Removes the change recorded for one field of one component on obj.
    /// </summary>
    public void DeleteComponentChangeToObjectInFrame(GameObject obj, string component, string field, MQSBFrameData restoreData)
    {
        DeleteChangeToObjectInFrame(obj, restoreData, (MQSBFrameData frameData) =>
            {
                return frameData.RemoveComponentChange(component, field);
            }
        );
    }

    /// <summary>
    /// Shared by the three public overloads: deleteAction strips something from obj's data and
    /// returns the changes that remain. With none left, the entry is removed and obj is restored to
    /// restoreData. Otherwise obj is reset to restoreData, the fields this frame no longer changes
    /// are refilled from it, and the frame's remaining changes are reapplied without forcing, so
    /// obj shows the earlier state plus this frame's leftover edits.
    /// </summary>
    private void DeleteChangeToObjectInFrame(GameObject obj, MQSBFrameData restoreData, System.Func<MQSBFrameData, MQSBFrameData.Changed> deleteAction)
    {
        int objIndex = _diffListObjects.IndexOf(obj);
        if (objIndex == -1)
        {
            return;
        }

        MQSBFrameData frameData = _diffListData[objIndex];
        MQSBFrameData.Changed outOfChanges = deleteAction(frameData);

        if (outOfChanges == MQSBFrameData.Changed.None)
        {
            DeleteObjectFromFrame(obj, restoreData);
        }
        else
        {
            //restore to what it was in the preceeding frame or default
            restoreData.RestoreObject(obj, true);

            //update any changes in the frame data with the data from the preceeding frame or default
            frameData.UpdateNonChangedObjectData(restoreData);
            frameData.RestoreObject(obj, false);
        }
    }

    /// <summary>
    /// Returns a fresh array of object/data pairs in list order, skipping destroyed objects;
    /// editing the array leaves the frame's lists alone, though the data objects are shared.
    /// </summary>
    public DiffListChange[] DescribeChanges()
    {
        var changes = new List<DiffListChange>();
        for (int i = 0; i < _diffListObjects.Count; i++)
        {
            GameObject obj = _diffListObjects[i];
            if (obj == null)
            {
                continue;
            }

            MQSBFrameData frameData = _diffListData[i];
            DiffListChange change = new DiffListChange();
            change.obj = obj;
            change.data = frameData;
            changes.Add(change);
        }

        return changes.ToArray();
    }

    /// <summary>
    /// Returns false for an empty frame, or for one where every entry is either a proxy object or
    /// has _changed equal to Changed.All.
    /// </summary>
    public bool NeedsDataRebuild()
    {
        // The only reason we need to rebuild data is if server objects may have been altered
        // if there are any diffs that are not proxy objects, they MAY have been altered, so we need to rebuild 
        for (int d = 0; d < _diffListObjects.Count; ++d)
        {
            MQSBFrameData objData = _diffListData[d];
            if (!objData._isProxyObject && objData._changed != MQSBFrameData.Changed.All) 
            {
                return true;
            }
        }
        return false;
    }
}
