// Stand-in for Unity's script attributes (HideInInspector, SerializeField, RequireComponent, ExecuteInEditMode)
// and the SendMessageOptions enum.
using System;

namespace UnityEngine
{
    // Inspector-only: the field is still serialized (and so copied by Instantiate).
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute
    {
    }

    // A private field that is serialized (copied by Instantiate).
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    // AddComponent adds the required component first when it is missing.
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;

        public RequireComponent(Type requiredComponent)
        {
            m_Type0 = requiredComponent;
        }
    }

    // Editor-only behaviour; a player ignores it.
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute
    {
    }

    public enum SendMessageOptions
    {
        RequireReceiver = 0,
        DontRequireReceiver = 1
    }
}
