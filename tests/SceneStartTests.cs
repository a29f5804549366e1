/*
 * Starts the example scene's container and checks that the terrain manager holds the scene's own
 * terrain, nav mesh surface and config, and that a chunk holder built from the chunks manager
 * accepts index (7,7) but rejects (8,0).
 */
using ElleLia.VF.Terrain.Example;
using ElleLia.VF.Terrain.Logic;
using Unity.Mathematics;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ElleLia.VF.Terrain.Tests
{
    public class SceneStartTests
    {
        [Fact]
        public void SceneStartsThroughBothInstallersAndSizesTheGridFromTheTerrain()
        {
            var scene = new ExampleScene();
            // The container is started before the manager or the chunks manager is queried.
            scene.SceneContainer.Start();

            ITerrainSceneManager terrainManager = scene.TerrainManager;
            Assert.Same(scene.Terrain, terrainManager.MainTerrain);
            Assert.Same(scene.NavMeshSurface, terrainManager.NavMeshSurface);
            Assert.Same(scene.Config, terrainManager.Config);
            var holder = scene.ChunksManager.CreateChunkHolder<ExampleChunk>();
            // (7,7) is accepted and (8,0) is not, so along x the accepted range ends between 7 and
            // 8.
            Assert.True(holder.ValidateIndex(new int2(7, 7)));
            Assert.False(holder.ValidateIndex(new int2(8, 0)));
        }
    }
}
