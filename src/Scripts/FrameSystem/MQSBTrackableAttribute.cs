using System;
using UnityEngine;

/// <summary>
/// Indicates a field or property can be tracked in MQSBFrameData
/// </summary>
[AttributeUsage(AttributeTargets.All, Inherited = true, AllowMultiple = false)]
public class MQSBTrackableAttribute : System.Attribute
{
    private int _priority = 0;
    private bool _trackable = true;
    /// <summary>
    /// The constructor always overwrites this field, so an attribute declared without defaultValue
    /// holds null, not 0.
    /// </summary>
    private object _defaultValue = 0;

    /// <summary>
    /// Indicates a field or property can be tracked in MQSBFrameData
    /// </summary>
    /// <param name="trackable">Whether it should be tracked</param>
    /// <param name="priority">At the same level of nested structure / components, a lower priority means the data will be set earlier than higher. Allows to control precedence when multiple fields can interact in a way we need to control.</param>
    /// <param name="defaultValue">The default value to show in prefab (when not in play mode) when it has not been tracked yet. If not set, the current value of this variable is used in this case.</param>
    public MQSBTrackableAttribute(bool trackable = true, int priority = 0, System.Object defaultValue = null)
    {
        this.trackable = trackable;
        this.priority = priority;
        this.defaultValue = defaultValue;
    }

    public bool trackable
    {
        get { return _trackable; }
        set { _trackable = value; }
    }

    /// <summary>
    /// Ordering applies only among fields at the same nesting level. Lower values are set first.
    /// </summary>
    public int priority
    {
        get { return _priority; }
        set { _priority = value; }
    }

    public System.Object defaultValue
    {
        get { return _defaultValue; }
        set { _defaultValue = value; }
    }
}
