using Unity.Mathematics;
using UnityEngine;

namespace ElleLia.VF.Terrain.Chunks.Logic
{
    /// <summary>
    /// The grid of a ChunksHolder, whatever its chunk type.
    /// </summary>
    public interface IChunksHolder
    {
        int2 CalculateIndex(Vector3 p_position);
        bool ValidateIndex(int2 p_index);
    }
}
