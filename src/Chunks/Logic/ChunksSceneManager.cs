/*
 * Keeps a square block of terrain chunk indexes around a moving point and tells registered chunk
 * managers, once per tick, which chunks entered and which left that block. InitializeElement must
 * run first: it fetches the terrain and the optional streamer and sizes the chunk grid from the
 * terrain. TickElement builds the current block with a Burst job and diffs it against the block
 * kept from the previous tick with two more jobs. It then stores the new block and passes the
 * activate list, the deactivate list and the full block to each manager in registration order.
 * Each job is scheduled and completed at once, so all the work finishes inside the tick.
 */
using System;
using System.Collections.Generic;
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.Architecture.Logic;
using ElleLia.VF.Terrain.Logic;
using Unity.Burst;
using Unity.Collections;
using Unity.Jobs;
using Unity.Mathematics;
using UnityEngine;

namespace ElleLia.VF.Terrain.Chunks.Logic
{
    public class ChunksSceneManager : LogicManager<ISceneContainer>, IChunksSceneManager
    {
        private readonly List<IChunkManager> _chunkManagers = new List<IChunkManager>(12);

        /// <summary>
        /// These three fields are static, so every instance of the manager reads the same values,
        /// and CreateMaxChunks writes to the same shared grid extent.
        /// </summary>
        internal static float _chunkSize = 128;
        internal static int _chunkDistance = 2;
        /// <summary>
        /// Number of chunks along x and along z; valid indexes run from 0 to Max minus 1 on each
        /// axis.
        /// </summary>
        internal static int2 _maxChunks;

        private ITerrainSceneManager _terrainManager;
        private IChunkStreamer _chunkStreamer;

        internal int2[] ActiveIndexes => _activeIndexes;
        /// <summary>
        /// The block from the previous tick. It starts empty, so the first tick reports every chunk
        /// in range as newly active and none as deactivated.
        /// </summary>
        private int2[] _activeIndexes = Array.Empty<int2>();

        public ChunksSceneManager(ISceneContainer p_container) : base(p_container)
        {
        }

        public void InitializeElement()
        {
            _terrainManager = Container.GetElement<ITerrainSceneManager>(true);
            // The terrain manager is requested with true and the streamer with false; when no
            // streamer is returned, GetStreamerPosition falls back to the main camera.
            _chunkStreamer = Container.GetElement<IChunkStreamer>(false);

            CreateMaxChunks();
        }

        public void DisposeElement()
        {
        }

        private void CreateMaxChunks()
        {
            Vector3 size = _terrainManager.MainTerrain.terrainData.size;

            // One more than the number of whole chunks, so the partial chunk at the far edge gets
            // an index. A terrain 1000 wide with chunk size 128 gives floor(7.81) + 1 = 8, and one
            // exactly 1024 wide gives 9.
            _maxChunks = new int2((int)math.floor(size.x / _chunkSize) + 1,
                (int)math.floor(size.z / _chunkSize) + 1);
        }

        /// <summary>
        /// Call this after InitializeElement; before that, _maxChunks is still zero on both axes.
        /// </summary>
        public ChunksHolder<TChunk> CreateChunkHolder<TChunk>() where TChunk : class, IChunk, new()
        {
            return new ChunksHolder<TChunk>(_chunkSize, _maxChunks);
        }

        public void TickElement()
        {
            float deltaTime = Time.deltaTime;

            int2[] indexes = CreateChunksIndexes();

            (int2[] chunksToActivate, int2[] chunksToDeactivate) = CheckActiveChunksIntersection(ref indexes);

            // Each manager gets activation before deactivation, and UpdateChunks receives the
            // whole current block, not only the changes.
            foreach (IChunkManager chunkManager in _chunkManagers)
            {
                chunkManager.ActivateChunks(chunksToActivate);
                chunkManager.DeactivateChunks(chunksToDeactivate);
                chunkManager.UpdateChunks(deltaTime, indexes);
            }
        }

        /// <summary>
        /// Copies both sets into TempJob native arrays for the two diff jobs and disposes them
        /// afterwards. The new set replaces the stored one before any manager is notified. Example:
        /// previous {(0,0),(1,0)} and new {(1,0),(2,0)} give activate {(2,0)} and deactivate
        /// {(0,0)}.
        /// </summary>
        private (int2[], int2[]) CheckActiveChunksIntersection(ref int2[] p_newIndexes)
        {
            var activeIndexes = new NativeArray<int2>(_activeIndexes, Allocator.TempJob);
            var newIndexes = new NativeArray<int2>(p_newIndexes, Allocator.TempJob);

            int2[] chunksToActivate = GetChunksToActivate(ref activeIndexes, ref newIndexes);
            int2[] chunksToDeactivate = GetChunksToDeactivate(ref activeIndexes, ref newIndexes);

            _activeIndexes = p_newIndexes;
            activeIndexes.Dispose();
            newIndexes.Dispose();
            return (chunksToActivate, chunksToDeactivate);
        }

        private int2[] GetChunksToActivate(ref NativeArray<int2> p_activeIndexes, ref NativeArray<int2> p_newIndexes)
        {
            // The capacity is only a starting size; the list grows as the job adds entries.
            var result = new NativeList<int2>(_chunkDistance, Allocator.TempJob);

            var job = new ChunkIntersectActiveJob
            {
                ActiveIndexes = p_activeIndexes,
                Indexes = p_newIndexes,
                Active = result
            };

            // Scheduling and completing at once runs the job to the end here, so result is filled
            // before it is copied and disposed.
            JobHandle jobHandle = job.Schedule();
            jobHandle.Complete();

            int2[] intersect = result.AsArray().ToArray();
            result.Dispose();
            return intersect;
        }

        private int2[] GetChunksToDeactivate(ref NativeArray<int2> p_activeIndexes, ref NativeArray<int2> p_newIndexes)
        {
            var result = new NativeList<int2>(_chunkDistance, Allocator.TempJob);

            var job = new ChunkIntersectDeactiveJob
            {
                ActiveIndexes = p_activeIndexes,
                Indexes = p_newIndexes,
                Deactive = result
            };

            JobHandle jobHandle = job.Schedule();
            jobHandle.Complete();

            int2[] intersect = result.AsArray().ToArray();
            result.Dispose();
            return intersect;
        }

        internal float3 GetStreamerPosition()
        {
            // Without a streamer, the main camera's position becomes the center of the chunk
            // block.
            if (_chunkStreamer == null) return new float3(Camera.main.transform.position);
            return new float3(_chunkStreamer.Transform.position);
        }

        private int2[] CreateChunksIndexes()
        {
            float3 center = GetStreamerPosition();

            // The list grows past 24 if needed; the default distance of 2 yields at most a 5 by 5
            // block, so 25 entries.
            var result = new NativeList<int2>(24, Allocator.TempJob);

            var job = new ChunkJob
            {
                Center = center,
                ChunkSize = _chunkSize,
                Max = _maxChunks,
                Distance = _chunkDistance,
                Result = result
            };

            JobHandle jobHandle = job.Schedule();
            jobHandle.Complete();


            int2[] array = result.AsArray().ToArray();
            result.Dispose();
            return array;
        }

        /// <summary>
        /// Center is divided as given, with no terrain offset subtracted, and the block is clamped
        /// to the grid. With Max.x 8 and center index 7, x runs from 5 to 7. A position of x -300
        /// with size 128 floors to -3, so end becomes 0 and the result is empty.
        /// </summary>
        [BurstCompile]
        private struct ChunkJob : IJob
        {
            [ReadOnly] public float3 Center;
            [ReadOnly] public int2 Max;
            [ReadOnly] public float ChunkSize;
            [ReadOnly] public int Distance;

            public NativeList<int2> Result;

            /// <summary>
            /// The block is centred: with Distance 2 and center index 5, x runs from 3 to 7.
            /// </summary>
            public void Execute()
            {
                var centerIndex = new int2(
                    (int)math.floor(Center.x / ChunkSize),
                    (int)math.floor(Center.z / ChunkSize)
                );

                var start = new int2(
                    math.max(centerIndex.x - Distance, 0),
                    math.max(centerIndex.y - Distance, 0)
                );
                var end = new int2(
                    math.min(centerIndex.x + Distance + 1, Max.x),
                    math.min(centerIndex.y + Distance + 1, Max.y)
                );

                for (int z = start.y; z < end.y; z++)
                {
                    for (int x = start.x; x < end.x; x++)
                    {
                        Result.Add(new int2(x, z));
                    }
                }
            }
        }

        /// <summary>
        /// Collects the new indexes that are absent from the previous set, in the order of the new
        /// set. Each entry is checked by a linear search, so the cost grows with the product of
        /// both lengths.
        /// </summary>
        [BurstCompile]
        private struct ChunkIntersectActiveJob : IJob
        {
            [ReadOnly] public NativeArray<int2> ActiveIndexes;
            [ReadOnly] public NativeArray<int2> Indexes;
            public NativeList<int2> Active;

            public void Execute()
            {
                for (int i = 0; i < Indexes.Length; i++)
                {
                    bool isExist = false;

                    for (int j = 0; j < ActiveIndexes.Length; j++)
                    {
                        if (Indexes[i].x == ActiveIndexes[j].x && Indexes[i].y == ActiveIndexes[j].y)
                        {
                            isExist = true;
                            break;
                        }
                    }

                    if (isExist == false)
                    {
                        Active.Add(Indexes[i]);
                    }
                }
            }
        }

        /// <summary>
        /// The mirror of the job above: it collects previous indexes that are missing from the new
        /// set.
        /// </summary>
        [BurstCompile]
        private struct ChunkIntersectDeactiveJob : IJob
        {
            [ReadOnly] public NativeArray<int2> ActiveIndexes;
            [ReadOnly] public NativeArray<int2> Indexes;
            public NativeList<int2> Deactive;

            public void Execute()
            {
                for (int i = 0; i < ActiveIndexes.Length; i++)
                {
                    bool isExist = false;

                    for (int j = 0; j < Indexes.Length; j++)
                    {
                        if (Indexes[j].x == ActiveIndexes[i].x && Indexes[j].y == ActiveIndexes[i].y)
                        {
                            isExist = true;
                            break;
                        }
                    }

                    if (isExist == false)
                    {
                        Deactive.Add(ActiveIndexes[i]);
                    }
                }
            }
        }

        /// <summary>
        /// Duplicates are ignored. A manager added while chunks are already active gets no
        /// ActivateChunks call for them and only sees them in the indexes passed to UpdateChunks.
        /// </summary>
        public void AddManager(IChunkManager p_chunkManager)
        {
            if (_chunkManagers.Contains(p_chunkManager) == false)
            {
                _chunkManagers.Add(p_chunkManager);
            }
        }

        /// <summary>
        /// Removing an absent manager does nothing, and removal sends no DeactivateChunks call for
        /// the chunks that manager had active.
        /// </summary>
        public void RemoveManager(IChunkManager p_chunkManager)
        {
            _chunkManagers.Remove(p_chunkManager);
        }
    }
}
