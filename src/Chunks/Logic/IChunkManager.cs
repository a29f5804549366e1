/*
 * Receives each tick's chunk changes from ChunksSceneManager: the indexes entered, the indexes
 * left and the whole current set.
 */
using Unity.Mathematics;

namespace ElleLia.VF.Terrain.Chunks.Logic
{
    public interface IChunkManager
    {
        IChunksHolder ChunksHolder { get; }

        void ActivateChunks(int2[] p_chunksIndexes);
        void DeactivateChunks(int2[] p_chunksIndexes);
        void UpdateChunks(float p_deltaTime, int2[] p_chunksIndexes);
    }
}
