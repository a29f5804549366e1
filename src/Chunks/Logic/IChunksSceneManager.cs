/*
 * The chunk scene manager's public surface, with its lifecycle hooks: it registers or drops
 * managers that receive chunk changes and creates holders sized to the same chunk grid.
 */
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.Architecture.Logic;

namespace ElleLia.VF.Terrain.Chunks.Logic
{
    public interface IChunksSceneManager : ILogicManager<ISceneContainer>, IInitializeElement, IDisposeElement, ITickElement
    {
        void AddManager(IChunkManager p_chunkManager);
        void RemoveManager(IChunkManager p_chunkManager);
        ChunksHolder<TChunk> CreateChunkHolder<TChunk>() where TChunk : class, IChunk, new();
    }
}
