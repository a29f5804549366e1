/*
 * Runs the module as a console program. It starts the example scene, registers a game-side chunk
 * manager, plays three frames with the camera moving along x and prints the cells handed over in
 * each frame. It then cuts and restores grass under a box collider for one publisher and samples
 * the surface on both sides of the alphamap split. ExampleChunkManager only records the latest
 * index arrays, which the printing and the tests read; ExampleChunk's hooks are empty.
 */
using System;
using System.Linq;
using ElleLia.VF.Terrain.Chunks.Logic;
using ElleLia.VF.Terrain.Data;
using Unity.Mathematics;
using UnityEngine;

namespace ElleLia.VF.Terrain.Example
{
    public class ExampleChunk : IChunk
    {
        public void OnUpdate(float p_deltaTime)
        {
        }

        public void OnActive()
        {
        }

        public void OnDeactive()
        {
        }
    }

    /// <summary>
    /// The game's side of streaming: keeps the cells it was last told, and its chunks in a holder.
    /// </summary>
    public class ExampleChunkManager : IChunkManager
    {
        private readonly ChunksHolder<ExampleChunk> _holder;

        public ExampleChunkManager(ChunksHolder<ExampleChunk> p_holder)
        {
            _holder = p_holder;
        }

        public IChunksHolder ChunksHolder => _holder;
        /// <summary>
        /// Each holds the array from the latest call of its method and is null until that method
        /// has run.
        /// </summary>
        public int2[] Activated { get; private set; }
        public int2[] Deactivated { get; private set; }
        public int2[] Updated { get; private set; }
        /// <summary>
        /// Counts UpdateChunks calls, so a test can tell whether a manager added twice is updated
        /// once per frame.
        /// </summary>
        public int UpdateCount { get; private set; }

        public void ActivateChunks(int2[] p_chunksIndexes)
        {
            Activated = p_chunksIndexes;
            // Activated is stored before GetChunks, which takes the array by ref and could replace
            // the parameter's reference; Activated keeps the caller's array either way.
            foreach (ExampleChunk chunk in _holder.GetChunks(ref p_chunksIndexes)) chunk.OnActive();
        }

        public void DeactivateChunks(int2[] p_chunksIndexes)
        {
            Deactivated = p_chunksIndexes;
            foreach (ExampleChunk chunk in _holder.GetChunks(ref p_chunksIndexes)) chunk.OnDeactive();
        }

        public void UpdateChunks(float p_deltaTime, int2[] p_chunksIndexes)
        {
            Updated = p_chunksIndexes;
            UpdateCount++;
            foreach (ExampleChunk chunk in _holder.GetChunks(ref p_chunksIndexes)) chunk.OnUpdate(p_deltaTime);
        }
    }

    public static class Program
    {
        private static string Cells(int2[] p_cells) => string.Join(" ", p_cells.Select(c => $"({c.x},{c.y})"));

        public static void Main()
        {
            var scene = new ExampleScene();
            scene.SceneContainer.Start();

            var chunkManager = new ExampleChunkManager(scene.ChunksManager.CreateChunkHolder<ExampleChunk>());
            scene.ChunksManager.AddManager(chunkManager);
            for (int frame = 0; frame < 3; frame++)
            {
                // Camera x goes 400, 528, 656 at z 400; the tests expect the first step to move
                // the window by one cell.
                scene.PlayFrameAt(400 + frame * 128, 400);
                // CalculateIndex is used only to print the camera's cell; nothing here passes it
                // to the managers.
                Console.WriteLine($"frame {frame}: camera in cell {Cells(new[] { chunkManager.ChunksHolder.CalculateIndex(scene.Camera.transform.position) })}");
                Console.WriteLine($"  activate {Cells(chunkManager.Activated)}");
                Console.WriteLine($"  deactivate {Cells(chunkManager.Deactivated)}");
                Console.WriteLine($"  update {chunkManager.Updated.Length} cells");
            }

            // Reads the single detail cell of layer 0 at x 250, z 250, which holds 1 before the
            // cut.
            int GrassAtCollider() => scene.Terrain.terrainData.GetDetailLayer(250, 250, 1, 1, 0)[0, 0];
            var collider = new BoxCollider { size = new Vector3(10, 2, 10) };
            collider.transform.position = new Vector3(250, 0, 250);
            // Any object can serve as the key that ties a cut-off to its later restore; a string
            // is used here.
            object publisher = "house";
            Console.WriteLine($"grass at (250, 250) before the cut-off: {GrassAtCollider()}");
            scene.TerrainManager.CutoffDetails(publisher, new[] { collider });
            Console.WriteLine($"grass at (250, 250) after the cut-off: {GrassAtCollider()}");
            scene.TerrainManager.RestorePublisherOriginalDetails(publisher);
            Console.WriteLine($"grass at (250, 250) after the restore: {GrassAtCollider()}");

            // x 100 lies in alphamap column 10, where Grass weighs 0.7, and x 900 lies in column
            // 90, where Rock does.
            foreach (Vector3 point in new[] { new Vector3(100, 0, 500), new Vector3(900, 0, 500) })
            {
                TerrainSurfaceData surface = scene.TerrainManager.GetSurfaceDataFromTerrainPoint(point);
                Console.WriteLine($"surface at {point}: {surface?.TerrainTexture.name ?? "none"}, hit VFX {surface?.GetRandomHitVfx()?.name ?? "none"}");
            }

            scene.SceneContainer.OnDestroy();
        }
    }
}
