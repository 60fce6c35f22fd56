// Stand-in for SubjectNerd's ReorderableInspector (SubjectNerd.Utilities): inspector-only attributes, markers here.
using System;
using UnityEngine;

namespace SubjectNerd.Utilities
{
    /// <summary>Shows a list or array as a reorderable list in the inspector.</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class ReorderableAttribute : PropertyAttribute { }

    /// <summary>Shows a ScriptableObject field's own fields inline in the inspector.</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class EditScriptableAttribute : PropertyAttribute { }
}
