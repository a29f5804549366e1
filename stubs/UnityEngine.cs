// Stand-in for UnityEngine, the engine, which is not rebuilt here: only the members that the module
// and its example call. What it is given is kept and returned; Vector3 and Quaternion do real math.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name { get; set; }
    }

    public class GameObject : Object
    {
    }

    public class ScriptableObject : Object
    {
    }

    public class Component : Object
    {
        private Transform _transform;

        /// <summary>
        /// Each component here lazily makes its own Transform, so two components never share one;
        /// in Unity every component on a GameObject returns that object's single Transform.
        /// </summary>
        public Transform transform => _transform ??= this as Transform ?? new Transform();
    }

    public class MonoBehaviour : Component
    {
    }

    public class Transform : Component
    {
        public Vector3 position { get; set; }
        public Quaternion rotation { get; set; } = Quaternion.identity;
        public Vector3 lossyScale { get; set; } = new Vector3(1, 1, 1);
    }

    public class Camera : Component
    {
        /// <summary>
        /// Settable here; in Unity Camera.main is read-only and finds the enabled camera tagged
        /// MainCamera.
        /// </summary>
        public static Camera main { get; set; }
    }

    public class BoxCollider : Component
    {
        public Vector3 size { get; set; } = new Vector3(1, 1, 1);
    }

    public class Texture : Object
    {
    }

    public class TerrainLayer : Object
    {
        public Texture diffuseTexture { get; set; }
    }

    public class DetailPrototype
    {
    }

    public class Terrain : MonoBehaviour
    {
        public TerrainData terrainData { get; set; }
    }

    /// <summary>
    /// Keeps one int grid per detail prototype and an alphamap with a weight per terrain layer, both
    /// indexed [z, x] as Unity's are.
    /// </summary>
    public class TerrainData : Object
    {
        private readonly List<int[,]> _details = new List<int[,]>();
        private float[,,] _alphamaps;

        public Vector3 size { get; set; }
        public int detailWidth { get; private set; }
        public int detailHeight => detailWidth;
        public DetailPrototype[] detailPrototypes { get; set; } = Array.Empty<DetailPrototype>();
        public TerrainLayer[] terrainLayers { get; set; } = Array.Empty<TerrainLayer>();
        public int alphamapResolution { get; set; }
        public int alphamapWidth => alphamapResolution;
        public int alphamapHeight => alphamapResolution;

        private float[,,] Alphamaps => _alphamaps ??= new float[alphamapResolution, alphamapResolution, terrainLayers.Length];

        /// <summary>
        /// p_resolutionPerPatch is ignored here, while Unity uses it to set how detail is divided
        /// into patches.
        /// </summary>
        public void SetDetailResolution(int p_detailResolution, int p_resolutionPerPatch)
        {
            detailWidth = p_detailResolution;
            _details.Clear();
        }

        private int[,] DetailLayer(int p_layer)
        {
            while (_details.Count <= p_layer)
            {
                _details.Add(new int[detailHeight, detailWidth]);
            }

            return _details[p_layer];
        }

        public int[,] GetDetailLayer(int p_xBase, int p_yBase, int p_width, int p_height, int p_layer)
        {
            int[,] layer = DetailLayer(p_layer);
            var details = new int[p_height, p_width];
            for (int z = 0; z < p_height; z++)
            {
                for (int x = 0; x < p_width; x++)
                {
                    details[z, x] = layer[p_yBase + z, p_xBase + x];
                }
            }

            return details;
        }

        public void SetDetailLayer(int p_xBase, int p_yBase, int p_layer, int[,] p_details)
        {
            int[,] layer = DetailLayer(p_layer);
            for (int z = 0; z < p_details.GetLength(0); z++)
            {
                for (int x = 0; x < p_details.GetLength(1); x++)
                {
                    layer[p_yBase + z, p_xBase + x] = p_details[z, x];
                }
            }
        }

        public float[,,] GetAlphamaps(int p_x, int p_y, int p_width, int p_height)
        {
            var alphamaps = new float[p_height, p_width, terrainLayers.Length];
            for (int z = 0; z < p_height; z++)
            {
                for (int x = 0; x < p_width; x++)
                {
                    for (int l = 0; l < terrainLayers.Length; l++)
                    {
                        alphamaps[z, x, l] = Alphamaps[p_y + z, p_x + x, l];
                    }
                }
            }

            return alphamaps;
        }

        public void SetAlphamaps(int p_x, int p_y, float[,,] p_map)
        {
            for (int z = 0; z < p_map.GetLength(0); z++)
            {
                for (int x = 0; x < p_map.GetLength(1); x++)
                {
                    for (int l = 0; l < terrainLayers.Length; l++)
                    {
                        Alphamaps[p_y + z, p_x + x, l] = p_map[z, x, l];
                    }
                }
            }
        }
    }

    /// <summary>
    /// Equality here is the record's exact field comparison; Unity's == on Vector3 and on
    /// Quaternion is approximate and treats nearly equal values as equal.
    /// </summary>
    public record struct Vector3(float x, float y, float z)
    {
        public static Vector3 operator +(Vector3 p_a, Vector3 p_b) => new Vector3(p_a.x + p_b.x, p_a.y + p_b.y, p_a.z + p_b.z);
        public static Vector3 operator -(Vector3 p_a, Vector3 p_b) => new Vector3(p_a.x - p_b.x, p_a.y - p_b.y, p_a.z - p_b.z);
        public static Vector3 operator *(Vector3 p_a, float p_d) => new Vector3(p_a.x * p_d, p_a.y * p_d, p_a.z * p_d);
        public static Vector3 operator /(Vector3 p_a, float p_d) => new Vector3(p_a.x / p_d, p_a.y / p_d, p_a.z / p_d);

        public static Vector3 Scale(Vector3 p_a, Vector3 p_b) => new Vector3(p_a.x * p_b.x, p_a.y * p_b.y, p_a.z * p_b.z);

        public static Vector3 Min(Vector3 p_a, Vector3 p_b) =>
            new Vector3(Math.Min(p_a.x, p_b.x), Math.Min(p_a.y, p_b.y), Math.Min(p_a.z, p_b.z));

        public static Vector3 Max(Vector3 p_a, Vector3 p_b) =>
            new Vector3(Math.Max(p_a.x, p_b.x), Math.Max(p_a.y, p_b.y), Math.Max(p_a.z, p_b.z));

        internal static Vector3 Cross(Vector3 p_a, Vector3 p_b) =>
            new Vector3(p_a.y * p_b.z - p_a.z * p_b.y, p_a.z * p_b.x - p_a.x * p_b.z, p_a.x * p_b.y - p_a.y * p_b.x);
    }

    public record struct Quaternion(float x, float y, float z, float w)
    {
        public static Quaternion identity => new Quaternion(0, 0, 0, 1);

        public static Quaternion AngleAxis(float p_angle, Vector3 p_axis)
        {
            float half = p_angle * MathF.PI / 360f;
            Vector3 axis = p_axis / MathF.Sqrt(p_axis.x * p_axis.x + p_axis.y * p_axis.y + p_axis.z * p_axis.z) * MathF.Sin(half);
            return new Quaternion(axis.x, axis.y, axis.z, MathF.Cos(half));
        }

        /// <summary>
        /// The conjugate, which is the inverse of the unit rotations that a Transform holds.
        /// </summary>
        public static Quaternion Inverse(Quaternion p_rotation) =>
            new Quaternion(-p_rotation.x, -p_rotation.y, -p_rotation.z, p_rotation.w);

        public static Vector3 operator *(Quaternion p_rotation, Vector3 p_point)
        {
            var axis = new Vector3(p_rotation.x, p_rotation.y, p_rotation.z);
            Vector3 twice = Vector3.Cross(axis, p_point) * 2f;
            return p_point + twice * p_rotation.w + Vector3.Cross(axis, twice);
        }
    }

    public static class Mathf
    {
        public static float Abs(float p_value) => Math.Abs(p_value);
        public static int FloorToInt(float p_value) => (int)Math.Floor(p_value);
        public static int CeilToInt(float p_value) => (int)Math.Ceiling(p_value);
        public static int Clamp(int p_value, int p_min, int p_max) => Math.Clamp(p_value, p_min, p_max);
    }

    public static class Random
    {
        /// <summary>
        /// A random int from p_min up to, not including, p_max.
        /// </summary>
        public static int Range(int p_min, int p_max) => System.Random.Shared.Next(p_min, p_max);
    }

    public static class Time
    {
        /// <summary>
        /// Settable here so a fixed step can be given; Unity's Time.deltaTime is read-only and
        /// measured each frame.
        /// </summary>
        public static float deltaTime { get; set; }
    }

    public static class Debug
    {
        public static void LogWarning(object p_message) => Console.WriteLine("Warning: " + p_message);
        public static void LogError(object p_message) => Console.Error.WriteLine("Error: " + p_message);
    }

    /// <summary>
    /// Stand-in only: sets a [SerializeField] field as Unity does when it loads a scene or an asset.
    /// </summary>
    public static class SerializedFields
    {
        public static T With<T>(this T p_target, string p_field, object p_value)
        {
            p_target.GetType().GetField(p_field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(p_target, p_value);
            return p_target;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SpaceAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class CreateAssetMenuAttribute : Attribute
    {
        public string menuName { get; set; }
        public string fileName { get; set; }
    }
}
