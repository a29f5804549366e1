/*
 * Holds a fixed grid of chunks in one flat array, all created at construction, and maps world
 * positions and grid indexes onto it. CalculateIndex turns a position's x and z into a grid cell,
 * ValidateIndex checks that cell against the grid bounds, and GetChunk or GetChunks then read the
 * array by row-major index. The lookups do no bounds check of their own, so indexes should be
 * validated first.
 */
using Unity.Mathematics;
using UnityEngine;

namespace ElleLia.VF.Terrain.Chunks.Logic
{
    public class ChunksHolder<TChunk> : IChunksHolder where TChunk : class, IChunk, new()
    {
        private readonly float _chunkSize;

        private readonly int2 _maxChunks;
        private readonly TChunk[] _chunks;

        internal ChunksHolder(float p_chunkSize, int2 p_maxChunks)
        {
            _chunkSize = p_chunkSize;
            _maxChunks = p_maxChunks;

            _chunks = new TChunk[_maxChunks.x * _maxChunks.y];

            CreateChunks();
        }

        private void CreateChunks()
        {
            for (int i = 0; i < _chunks.Length; i++)
            {
                _chunks[i] = new TChunk();
            }
        }

        public TChunk[] GetChunks(ref int2[] p_indexes)
        {
            if (p_indexes == null) return null;
            
            TChunk[] chunks = new TChunk[p_indexes.Length];

            for (int i = 0; i < p_indexes.Length; i++)
            {
                // Row-major flattening: with a 4 by 3 grid, index (1, 2) gives 1 + 2 * 4 = 9.
                int index = p_indexes[i].x + p_indexes[i].y * _maxChunks.x;
                chunks[i] = _chunks[index];
            }
			
            return chunks;
        }
        
        public TChunk GetChunk(int2 p_index)
        {
            int index = p_index.x + p_index.y * _maxChunks.x;
            return _chunks[index];
        }

        public int2 CalculateIndex(Vector3 p_position)
        {
            // Floor rather than truncation keeps negative positions out of cell zero: with chunk
            // size 10, x = -3 gives -1, which ValidateIndex rejects.
            return new int2(
                            (int)math.floor(p_position.x / _chunkSize),
                            (int)math.floor(p_position.z / _chunkSize)
                           );
        }

        public bool ValidateIndex(int2 p_index)
        {
            return p_index.x >= 0 && p_index.x < _maxChunks.x &&
                   p_index.y >= 0 && p_index.y < _maxChunks.y;
        }
    }
}
