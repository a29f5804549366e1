using ElleLia.Core.Architecture.Data;
using ElleLia.Core.Architecture.Logic;
using ElleLia.VF.Terrain.Data;
using Unity.AI.Navigation;
using UnityEngine;

namespace ElleLia.VF.Terrain.Logic
{
    public interface ITerrainSceneManager : ILogicManager<ISceneContainer>, IDisposeElement
    {
        TerrainSceneConfigSO Config { get; }
        UnityEngine.Terrain MainTerrain { get; }
        NavMeshSurface NavMeshSurface { get; }

        /// <summary>
        /// Clears grass under the colliders and saves every detail layer so it can be restored
        /// later by publisher.
        /// </summary>
        void CutoffDetails(object p_publisher, BoxCollider[] p_colliders, float p_scale = 1f);
        void RestorePublisherOriginalDetails(object p_publisher);
        /// <summary>
        /// Returns null if the dominant texture has no config entry.
        /// </summary>
        TerrainSurfaceData GetSurfaceDataFromTerrainPoint(Vector3 p_terrainPoint);
    }
}
