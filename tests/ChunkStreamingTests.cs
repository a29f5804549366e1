/*
 * Checks chunk streaming through ExampleScene and ExampleChunkManager. StartScene builds a scene,
 * optionally adds an IChunkStreamer element before Start and registers a manager with a fresh
 * holder. Each test then plays frames and compares the cell arrays the manager last received. The
 * assertions describe a five-by-five window around the followed point, clipped to indexes 0 to 7,
 * with only cells entering or leaving the window passed to activate and deactivate.
 */
using System.Collections.Generic;
using ElleLia.VF.Terrain.Chunks.Logic;
using ElleLia.VF.Terrain.Example;
using Unity.Mathematics;
using UnityEngine;
using Xunit;

namespace ElleLia.VF.Terrain.Tests
{
    public class ChunkStreamingTests
    {
        private class Streamer : IChunkStreamer
        {
            public Transform Transform { get; } = new Transform();
        }

        /// <summary>
        /// Bounds are inclusive, with z in the outer loop and x in the inner, so the order matches
        /// the order the manager is expected to receive. For example, Square(1, 5, 1, 5) is the 25
        /// cells from (1,1) to (5,5).
        /// </summary>
        private static int2[] Square(int p_fromX, int p_toX, int p_fromZ, int p_toZ)
        {
            var cells = new List<int2>();
            for (int z = p_fromZ; z <= p_toZ; z++)
            {
                for (int x = p_fromX; x <= p_toX; x++)
                {
                    cells.Add(new int2(x, z));
                }
            }

            return cells.ToArray();
        }

        private static (ExampleScene, ExampleChunkManager) StartScene(IChunkStreamer p_streamer = null)
        {
            var scene = new ExampleScene();
            if (p_streamer != null) scene.SceneContainer.AddElement(p_streamer);
            scene.SceneContainer.Start();
            var manager = new ExampleChunkManager(scene.ChunksManager.CreateChunkHolder<ExampleChunk>());
            scene.ChunksManager.AddManager(manager);
            return (scene, manager);
        }

        [Fact]
        public void WindowIsCentredOnTheCameraAndOnlyItsChangesAreActivatedAndDeactivated()
        {
            (ExampleScene scene, ExampleChunkManager manager) = StartScene();

            scene.PlayFrameAt(400, 400);
            Assert.Equal(Square(1, 5, 1, 5), manager.Activated);
            Assert.Empty(manager.Deactivated);
            Assert.Equal(Square(1, 5, 1, 5), manager.Updated);

            scene.PlayFrameAt(528, 400);
            // Moving 128 units in x shifts the window by one cell: column 6 enters, column 1
            // leaves, and columns 2 to 6 are updated.
            Assert.Equal(Square(6, 6, 1, 5), manager.Activated);
            Assert.Equal(Square(1, 1, 1, 5), manager.Deactivated);
            Assert.Equal(Square(2, 6, 1, 5), manager.Updated);
        }

        [Fact]
        public void WindowIsClippedToTheGrid()
        {
            (ExampleScene scene, ExampleChunkManager manager) = StartScene();

            scene.PlayFrameAt(10, 10);
            // Near the origin the window would reach -2 but is clipped to 0 to 2; near the far
            // corner it is clipped to 5 to 7.
            Assert.Equal(Square(0, 2, 0, 2), manager.Updated);
            scene.PlayFrameAt(990, 990);
            Assert.Equal(Square(5, 7, 5, 7), manager.Updated);
        }

        [Fact]
        public void ManagerAddedTwiceIsToldOnceAndRemovedIsToldNothing()
        {
            (ExampleScene scene, ExampleChunkManager manager) = StartScene();
            scene.ChunksManager.AddManager(manager);

            scene.PlayFrameAt(400, 400);
            // A single UpdateChunks call in one frame shows the duplicate AddManager did not
            // register the manager again.
            Assert.Equal(1, manager.UpdateCount);
            scene.ChunksManager.RemoveManager(manager);
            scene.PlayFrameAt(400, 400);
            Assert.Equal(1, manager.UpdateCount);
        }

        [Fact]
        public void StreamerElementDecidesTheWindowInsteadOfTheCamera()
        {
            var streamer = new Streamer();
            // The streamer sits at the far corner while the camera stays near the origin, so a
            // window of cells 5 to 7 can come only from the streamer.
            streamer.Transform.position = new Vector3(900, 0, 900);
            (ExampleScene scene, ExampleChunkManager manager) = StartScene(streamer);

            scene.PlayFrameAt(10, 10);
            Assert.Equal(Square(5, 7, 5, 7), manager.Updated);
        }

        [Fact]
        public void HolderMapsCellsToChunksAndWorldPositionsToCells()
        {
            (ExampleScene scene, _) = StartScene();
            ChunksHolder<ExampleChunk> holder = scene.ChunksManager.CreateChunkHolder<ExampleChunk>();

            // (10, 0) and (2, 1) are expected to share a chunk, which fits a row-major index x + 8
            // * z giving 10 for both, while (1, 2) gives 17.
            Assert.Same(holder.GetChunk(new int2(10, 0)), holder.GetChunk(new int2(2, 1)));
            Assert.NotSame(holder.GetChunk(new int2(1, 2)), holder.GetChunk(new int2(2, 1)));
            int2[] cells = { new int2(2, 1), new int2(0, 0) };
            Assert.Equal(new[] { holder.GetChunk(cells[0]), holder.GetChunk(cells[1]) }, holder.GetChunks(ref cells));

            // x -0.5 must floor to -1 rather than truncate to 0; CalculateIndex returns cells off
            // the grid, and ValidateIndex rejects anything outside 0 to 7.
            Assert.Equal(new int2(-1, 2), holder.CalculateIndex(new Vector3(-0.5f, 0, 300)));
            Assert.False(holder.ValidateIndex(new int2(-1, 0)));
            Assert.False(holder.ValidateIndex(new int2(0, 8)));
        }
    }
}
