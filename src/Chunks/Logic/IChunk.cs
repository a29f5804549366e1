/*
 * Contract for a chunk: an update with the elapsed time, plus activation and deactivation
 * callbacks.
 */
namespace ElleLia.VF.Terrain.Chunks.Logic
{
    public interface IChunk
    {
        void OnUpdate(float p_deltaTime);
        void OnActive();
        void OnDeactive();
    }
}
