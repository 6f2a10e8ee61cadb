/*
 * Reflection helpers that find what carries an MQSBTrackableAttribute whose trackable flag is set.
 * These are the MonoBehaviours on a GameObject and the instance fields of a type, with the fields
 * ordered by the attribute's priority. GetTrackableAttribute returns a field's first such
 * attribute, or null if it has none.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public static class MQSBFrameDataEx
{
    public static MonoBehaviour[] GetTrackableComponents(this GameObject target)
    {
        List<MonoBehaviour> trackableBehaviours = new List<MonoBehaviour>();
        MonoBehaviour[] behaviours = target.GetComponents<MonoBehaviour>();
        for (int i = 0; i < behaviours.Length; i++)
        {
            // can be null if it's missing in the source code
            if (behaviours[i] == null) continue;

            Type behaviourType = behaviours[i].GetType();
            // Passing true for inherit means an attribute declared on a base class also makes the
            // behaviour trackable.
            MQSBTrackableAttribute attr = (MQSBTrackableAttribute)Attribute.GetCustomAttribute(behaviourType, typeof(MQSBTrackableAttribute), true);

            if (attr != null && attr.trackable)
            {
                trackableBehaviours.Add(behaviours[i]);
            }
        }

        return trackableBehaviours.ToArray();
    }

    public static FieldInfo[] GetTrackableFields(this Type target)
    {
        List<FieldInfo> trackableFields = new List<FieldInfo>();
        List<int> trackablePriorities = new List<int>();

        FieldInfo[] allFields = target.GetFields(
            BindingFlags.Public | 
            BindingFlags.NonPublic | 
            BindingFlags.Instance);

        for (int i = 0; i < allFields.Length; i++)
        {
            // Only attributes placed on the field itself are read here.
            MQSBTrackableAttribute[] attributes = (MQSBTrackableAttribute[])allFields[i].GetCustomAttributes(typeof(MQSBTrackableAttribute), false);

            for (int j = 0; j < attributes.Length; j++)
            {
                if (attributes[j].trackable)
                {
                    // insert fields based of priority (descending)
                    int trackIndex = 0;
                    // This scans back to the last stored priority that is less than or equal to
                    // the new one and inserts after it, so the list runs in ascending priority and
                    // ties keep declaration order. For example, with [1,3], inserting 2 gives
                    // index 1 and [1,2,3], while inserting 0 finds no match and goes to index 0.
                    for (int k = trackablePriorities.Count - 1; k >= 0; k--)
                    {
                        if (trackablePriorities[k] <= attributes[j].priority)
                        {
                            trackIndex = k + 1;
                            break;
                        }
                    }

                    trackableFields.Insert(trackIndex, allFields[i]);
                    trackablePriorities.Insert(trackIndex, attributes[j].priority);

                    // A field with several trackable attributes is added once, using the first
                    // one's priority.
                    break;
                }
            }
        }

        return trackableFields.ToArray();
    }

    public static MQSBTrackableAttribute GetTrackableAttribute(this FieldInfo self)
    {
        MQSBTrackableAttribute[] attributes = (MQSBTrackableAttribute[])self.GetCustomAttributes(typeof(MQSBTrackableAttribute), false);
        if (attributes.Length > 0)
        {
            return attributes[0];
        }

        return null;
    }
}
