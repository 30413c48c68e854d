// Stand-in for the InspectorButton editor attribute script: draws a button in the Unity inspector; nothing reads it here.
using System;

[AttributeUsage(AttributeTargets.Field)]
public class InspectorButtonAttribute : Attribute
{
    public readonly string MethodName;

    public InspectorButtonAttribute(string MethodName)
    {
        this.MethodName = MethodName;
    }
}
