using System;

// This doesn't make properties editable in the inspector, but at least allows the class to define the properties of active MonoBehaviours as editable instance variables.

[System.AttributeUsage(System.AttributeTargets.Property)]
public class ExposePropertyAttribute: System.Attribute {}
