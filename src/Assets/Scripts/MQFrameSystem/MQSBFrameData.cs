/*
 * Stores and restores one object as a delta against earlier frames. SnapshotObject captures
 * everything and flags the parts that differ from the previous frame's data.
 * UpdateNonChangedObjectData can then fill the unflagged parts from that earlier data.
 * RestoreObject writes back only the flagged parts, unless it is forced. Entries are matched
 * across frames by state machine type name, or by component type name plus field name, and each
 * entry has its own changed flag that feeds the States and Components bits.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

// A frame's record of one object: where it is (local to its parent), its parent, whether it is active,
// the states of its state machines and the values of its [MQSBTrackable] fields.
// _changed says which of these the frame changes; the rest is kept up to date from the previous frames.
[Serializable]
public class MQSBFrameData
{
    [Flags]
    public enum Changed
    {
        None = 0,
        Position = 1 << 0,
        Rotation = 1 << 1,
        Scale = 1 << 2,
        Parent = 1 << 3,
        Active = 1 << 4,
        States = 1 << 5,
        Components = 1 << 6,
        All = Position | Rotation | Scale | Parent | Active | States | Components
    }

    [Serializable]
    public class StateData
    {
        public string _stateMachine;
        public object _state;
        public bool _changed;
    }

    [Serializable]
    public class ComponentFieldData
    {
        public string _component;
        public string _field;
        public object _value;
        public bool _changed;
    }

    public int _frameIndex;
    public Changed _changed;
    /// <summary>
    /// Marks data for an inventory item seen as its proxy clone. RestoreParent may then keep the
    /// object under its own parent.
    /// </summary>
    public bool _isProxyObject;

    [SerializeField]
    Vector3 _localPosition;
    [SerializeField]
    Quaternion _localRotation = Quaternion.identity;
    [SerializeField]
    Vector3 _localScale = Vector3.one;
    [SerializeField]
    Transform _parent;
    [SerializeField]
    bool _active;
    [SerializeField]
    List<StateData> _states = new List<StateData>();
    [SerializeField]
    List<ComponentFieldData> _fields = new List<ComponentFieldData>();

    public Changed SnapshotObject(GameObject obj, MQSBFrameData lastData, bool isProxyObject)
    {
        Transform objTransform = obj.transform;

        _isProxyObject = isProxyObject;
        _localPosition = objTransform.localPosition;
        _localRotation = objTransform.localRotation;
        _localScale = objTransform.localScale;
        _parent = objTransform.parent;
        _active = obj.activeSelf;

        // States and fields are rebuilt on each snapshot, so entries for machines or fields that
        // are no longer present are dropped.
        _states.Clear();
        foreach (TTStateMachineBehaviour stateMachine in obj.GetComponents<TTStateMachineBehaviour>())
        {
            object stateValue = GetStateMachineState(stateMachine);
            // A machine with neither a current nor a pending state is not recorded.
            if (stateValue == null)
            {
                continue;
            }

            var stateData = new StateData();
            stateData._stateMachine = stateMachine.GetType().Name;
            stateData._state = stateValue;
            _states.Add(stateData);
        }

        _fields.Clear();
        foreach (MonoBehaviour component in obj.GetTrackableComponents())
        {
            foreach (FieldInfo field in component.GetType().GetTrackableFields())
            {
                var fieldData = new ComponentFieldData();
                fieldData._component = component.GetType().Name;
                fieldData._field = field.Name;
                fieldData._value = field.GetValue(component);
                _fields.Add(fieldData);
            }
        }

        _changed = Changed.None;
        // With no earlier data, every part counts as changed, including States and Components even
        // when the object has no states or fields.
        if (lastData == null)
        {
            _changed = Changed.All;
        }
        else
        {
            // Unity's == on Vector3 and Quaternion is approximate, so very small drifts are not
            // flagged.
            if (_localPosition != lastData._localPosition) _changed |= Changed.Position;
            if (_localRotation != lastData._localRotation) _changed |= Changed.Rotation;
            if (_localScale != lastData._localScale) _changed |= Changed.Scale;
            if (_parent != lastData._parent) _changed |= Changed.Parent;
            if (_active != lastData._active) _changed |= Changed.Active;
        }

        foreach (StateData stateData in _states)
        {
            StateData lastState = lastData != null ? lastData.FindState(stateData._stateMachine) : null;
            // A machine missing from the earlier data counts as changed. The static Equals also
            // handles a null on either side.
            stateData._changed = lastState == null || !Equals(stateData._state, lastState._state);
        }

        foreach (ComponentFieldData fieldData in _fields)
        {
            ComponentFieldData lastField = lastData != null ? lastData.FindField(fieldData._component, fieldData._field) : null;
            fieldData._changed = lastField == null || !Equals(fieldData._value, lastField._value);
        }

        // This runs only after a comparison with earlier data; otherwise the All flags set above
        // stay as they are.
        if (lastData != null)
        {
            UpdateStateAndComponentFlags();
        }
        return _changed;
    }

    public void RestoreObject(GameObject obj, bool forceRestore)
    {
        // Forcing restores every part and every state and field entry, whatever their flags say.
        Changed restore = forceRestore ? Changed.All : _changed;
        Transform objTransform = obj.transform;

        // The parent is restored first so that the local values written next are relative to it.
        if ((restore & Changed.Parent) != 0)
        {
            RestoreParent(obj);
        }
        if ((restore & Changed.Position) != 0)
        {
            objTransform.localPosition = _localPosition;
        }
        if ((restore & Changed.Rotation) != 0)
        {
            objTransform.localRotation = _localRotation;
        }
        if ((restore & Changed.Scale) != 0)
        {
            objTransform.localScale = _localScale;
        }
        if ((restore & Changed.Active) != 0 && obj.activeSelf != _active)
        {
            obj.SetActive(_active);
        }

        // fields before states: some fields (e.g. MQZone._blendNextTransition) say how the next state change happens
        foreach (ComponentFieldData fieldData in _fields)
        {
            if (forceRestore || fieldData._changed)
            {
                RestoreField(obj, fieldData);
            }
        }

        foreach (StateData stateData in _states)
        {
            if (forceRestore || stateData._changed)
            {
                // The machine is looked up by its stored type name. When none matches, a warning
                // is logged and the remaining entries are still restored.
                TTStateMachineBehaviour stateMachine = obj.GetComponent(stateData._stateMachine) as TTStateMachineBehaviour;
                if (stateMachine == null)
                {
                    Debug.LogWarning("State machine " + stateData._stateMachine + " not found on " + obj.name, obj);
                    continue;
                }
                stateMachine.currentState = stateData._state;
            }
        }
    }

    /// <summary>
    /// Carries forward from an earlier frame's data every part that this frame did not flag, so the
    /// data can stand on its own. Entries found only in the earlier data are added; their flag
    /// starts false, so they take the earlier value.
    /// </summary>
    public void UpdateNonChangedObjectData(MQSBFrameData frameData)
    {
        if (frameData == null)
        {
            return;
        }

        if ((_changed & Changed.Position) == 0) _localPosition = frameData._localPosition;
        if ((_changed & Changed.Rotation) == 0) _localRotation = frameData._localRotation;
        if ((_changed & Changed.Scale) == 0) _localScale = frameData._localScale;
        if ((_changed & Changed.Parent) == 0) _parent = frameData._parent;
        if ((_changed & Changed.Active) == 0) _active = frameData._active;

        foreach (StateData otherState in frameData._states)
        {
            StateData stateData = FindState(otherState._stateMachine);
            if (stateData == null)
            {
                stateData = new StateData();
                stateData._stateMachine = otherState._stateMachine;
                _states.Add(stateData);
            }
            if (!stateData._changed)
            {
                stateData._state = otherState._state;
            }
        }

        foreach (ComponentFieldData otherField in frameData._fields)
        {
            ComponentFieldData fieldData = FindField(otherField._component, otherField._field);
            if (fieldData == null)
            {
                fieldData = new ComponentFieldData();
                fieldData._component = otherField._component;
                fieldData._field = otherField._field;
                _fields.Add(fieldData);
            }
            if (!fieldData._changed)
            {
                fieldData._value = otherField._value;
            }
        }
    }

    /// <summary>
    /// Clears the given bits. Clearing States or Components also clears every entry's own flag, so
    /// UpdateStateAndComponentFlags cannot set those bits again. For example, All minus Position
    /// returns the other six bits.
    /// </summary>
    public Changed RemoveChanges(Changed changes)
    {
        if ((changes & Changed.States) != 0)
        {
            foreach (StateData stateData in _states)
            {
                stateData._changed = false;
            }
        }
        if ((changes & Changed.Components) != 0)
        {
            foreach (ComponentFieldData fieldData in _fields)
            {
                fieldData._changed = false;
            }
        }

        _changed &= ~changes;
        return _changed;
    }

    /// <summary>
    /// The States bit stays set only while another state entry is still flagged.
    /// </summary>
    public Changed RemoveStateChange(string stateMachine)
    {
        StateData stateData = FindState(stateMachine);
        if (stateData != null)
        {
            stateData._changed = false;
        }

        UpdateStateAndComponentFlags();
        return _changed;
    }

    public Changed RemoveComponentChange(string component, string field)
    {
        ComponentFieldData fieldData = FindField(component, field);
        if (fieldData != null)
        {
            fieldData._changed = false;
        }

        UpdateStateAndComponentFlags();
        return _changed;
    }

    // The data of the real inventory item, seen as its proxy clone: the proxy holder stands where the item's parent is
    public static MQSBFrameData GenerateFrameDataForProxyOriginal(MQSBProxyObject proxy)
    {
        // MQInventory.instance must exist here. A missing item logs an error and gives null.
        MQItem item = MQInventory.instance.GetItemByKey(proxy._itemKey);
        if (item == null)
        {
            Debug.LogError("Proxy object with item key not found: " + proxy._itemKey);
            return null;
        }

        var frameData = new MQSBFrameData();
        // With no earlier data, every part of the snapshot is flagged as changed.
        frameData.SnapshotObject(item.gameObject, null, true);
        // The parent is replaced after the snapshot, so the stored parent is the proxy holder;
        // RestoreParent uses this to recognise the proxy.
        frameData._parent = proxy.transform;
        return frameData;
    }

    // The state of a state machine; before it has started, the state it will start in
    internal static object GetStateMachineState(TTStateMachineBehaviour stateMachine)
    {
        object stateValue = stateMachine.currentState;
        if (stateValue == null)
        {
            // The property is looked up by name on the runtime type. A type without it leaves the
            // value null.
            PropertyInfo activeState = stateMachine.GetType().GetProperty("activeState");
            if (activeState != null)
            {
                stateValue = activeState.GetValue(stateMachine, null);
            }
        }
        return stateValue;
    }

    void RestoreParent(GameObject obj)
    {
        if (_isProxyObject && _parent != null)
        {
            MQSBProxyObject proxy = _parent.GetComponent<MQSBProxyObject>();
            // When obj is the proxy's own clone, or the holder has no MQSBProxyObject, the parent
            // is set as usual.
            if (proxy != null && proxy._proxyObjectClone != obj)
            {
                // the real item restored in place of its proxy clone: it stays under its own parent, where the proxy holder stands
                return;
            }
        }

        if (obj.transform.parent != _parent)
        {
            obj.transform.SetParent(_parent, false);
        }
    }

    void RestoreField(GameObject obj, ComponentFieldData fieldData)
    {
        Component component = obj.GetComponent(fieldData._component);
        if (component == null)
        {
            Debug.LogWarning("Component " + fieldData._component + " not found on " + obj.name, obj);
            return;
        }

        // Only trackable fields are matched, so a stored field that is no longer trackable gets
        // the warning below instead of being set.
        foreach (FieldInfo field in component.GetType().GetTrackableFields())
        {
            if (field.Name == fieldData._field)
            {
                field.SetValue(component, fieldData._value);

                // Components implementing MQSBTrackableCallback are told about each field after it
                // has been set.
                var callback = component as MQSBTrackableCallback;
                if (callback != null)
                {
                    callback.TrackableFieldUpdated(fieldData._field, fieldData._value);
                }
                return;
            }
        }

        Debug.LogWarning("Trackable field " + fieldData._component + "." + fieldData._field + " not found on " + obj.name, obj);
    }

    StateData FindState(string stateMachine)
    {
        return _states.Find(s => s._stateMachine == stateMachine);
    }

    ComponentFieldData FindField(string component, string field)
    {
        return _fields.Find(f => f._component == component && f._field == field);
    }

    /// <summary>
    /// Recomputes only these two bits from the entry flags. For example, with one field still
    /// flagged and no state flagged, Components is set and States is cleared.
    /// </summary>
    void UpdateStateAndComponentFlags()
    {
        _changed &= ~(Changed.States | Changed.Components);
        if (_states.Exists(s => s._changed))
        {
            _changed |= Changed.States;
        }
        if (_fields.Exists(f => f._changed))
        {
            _changed |= Changed.Components;
        }
    }
}
