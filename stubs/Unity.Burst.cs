// Stand-in for Unity.Burst: the attribute only; jobs run as plain C#.
using System;

namespace Unity.Burst
{
    [AttributeUsage(AttributeTargets.Struct | AttributeTargets.Class | AttributeTargets.Method)]
    public class BurstCompileAttribute : Attribute
    {
    }
}
