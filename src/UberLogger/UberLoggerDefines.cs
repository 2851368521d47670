using System;

namespace UberLogger
{
    /// <summary>
    /// Use attributes declared on Debug variants.
    /// Should be self defining but summary provided.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class StackTraceIgnore : Attribute { }
    /// <summary>
    /// Both are empty marker attributes, valid only on methods.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class LogUnityOnly : Attribute { }
}
