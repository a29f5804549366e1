// Stand-in for Unity.Mathematics: the vector types and the math that the module calls, computed for real.
using System;

namespace Unity.Mathematics
{
    public record struct int2(int x, int y);

    public record struct float3(float x, float y, float z)
    {
        public float3(UnityEngine.Vector3 p_vector) : this(p_vector.x, p_vector.y, p_vector.z)
        {
        }
    }

    public static class math
    {
        public static float floor(float p_value) => MathF.Floor(p_value);
        public static int min(int p_a, int p_b) => Math.Min(p_a, p_b);
        public static int max(int p_a, int p_b) => Math.Max(p_a, p_b);
    }
}
