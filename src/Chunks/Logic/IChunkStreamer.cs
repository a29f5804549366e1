/*
 * Supplies the transform whose position centers the active chunk block.
 */
using UnityEngine;

namespace ElleLia.VF.Terrain.Chunks.Logic
{
    public interface IChunkStreamer
    {
        Transform Transform { get; }
    }
}
