/*
 * Gives access to the scene's terrain, finds surface data for a terrain point, and temporarily
 * clears detail layers under box colliders. CutoffDetails records colliders per publisher object
 * and saves every detail prototype layer in each collider's grid rectangle. It then zeroes the
 * cells whose positions fall inside the rotated box, and RestorePublisherOriginalDetails writes
 * the saved layers back. GetDetailsData turns a collider into a detail-grid rectangle for saving,
 * clearing and restoring alike, so all three address the same cells as long as the collider's
 * transform and the scale stay unchanged. GetSurfaceDataFromTerrainPoint picks the strongest splat
 * layer at a point and matches its texture against the config.
 */
using System.Collections.Generic;
using System.Linq;
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.Architecture.Logic;
using ElleLia.VF.Terrain.Data;
using Unity.AI.Navigation;
using UnityEngine;
using Zenject;

namespace ElleLia.VF.Terrain.Logic
{
    public class TerrainSceneManager : LogicManager<ISceneContainer>, ITerrainSceneManager
    {
        /// <summary>
        /// One entry per publisher; the same object is later passed as the key to
        /// RestorePublisherOriginalDetails.
        /// </summary>
        private Dictionary<object, CutoffDetailsData> _publisherCutoffData = new();

        public TerrainSceneConfigSO Config { get; }
        public UnityEngine.Terrain MainTerrain { get; }
        public NavMeshSurface NavMeshSurface { get; }

        private class CutoffDetailsData
        {
            /// <summary>
            /// For each collider, one saved detail array per prototype layer; the value stays null
            /// until SaveOriginalDetails fills it.
            /// </summary>
            public Dictionary<BoxCollider, int[][,]> CollidersToDetails { get; } = new();
            public float Scale { get; set; }
        }

        /// <summary>
        /// The Inject ids must match the ids bound in TerrainSceneInstaller.
        /// </summary>
        public TerrainSceneManager(ISceneContainer p_container, [Inject(Id = "Main Terrain")] UnityEngine.Terrain p_terrain,
            [Inject(Id = "NavMesh Surface")] NavMeshSurface p_navMeshSurface, TerrainSceneConfigSO p_config) :
            base(p_container)
        {
            MainTerrain = p_terrain;
            NavMeshSurface = p_navMeshSurface;
            Config = p_config;
        }

        public void DisposeElement()
        {
        }

        public void CutoffDetails(object p_publisher, BoxCollider[] p_colliders, float p_scale = 1f)
        {
            // A second call for the same publisher logs an error, then still goes on and replaces
            // the earlier entry.
            if (_publisherCutoffData.ContainsKey(p_publisher))
            {
                Debug.LogError($"Already registered cutoff details for publsher \"{p_publisher}\"");
            }

            var cutoffDetailsData = new CutoffDetailsData();

            cutoffDetailsData.Scale = p_scale;

            foreach (BoxCollider boxCollider in p_colliders)
            {
                // Duplicate colliders in the array collapse into one key.
                cutoffDetailsData.CollidersToDetails[boxCollider] = null;
            }

            _publisherCutoffData[p_publisher] = cutoffDetailsData;

            // Saving must come before clearing, or the saved layers would already hold the cleared
            // values.
            SaveOriginalDetails(cutoffDetailsData);
            ClearTerrainDetailsInArea(cutoffDetailsData);
        }

        public void RestorePublisherOriginalDetails(object p_publisher)
        {
            // Unknown publishers are ignored, and the entry stays in the map after restoring.
            if (_publisherCutoffData.TryGetValue(p_publisher, out CutoffDetailsData cutoffDetailsData))
            {
                RestoreOriginalDetails(cutoffDetailsData);
            }
        }

        /// <summary>
        /// Every prototype layer is saved, as clearing touches every one of them.
        /// </summary>
        private void SaveOriginalDetails(CutoffDetailsData p_data)
        {
            var terData = MainTerrain.terrainData;
            // The keys are copied to an array first because the loop writes into the same
            // dictionary.
            foreach (BoxCollider boxCollider in p_data.CollidersToDetails.Keys.ToArray())
            {
                var detailsData = GetDetailsData(boxCollider, p_data.Scale);
                // One array per detail prototype, each read over the collider's rectangle.
                var details = new int[terData.detailPrototypes.Length][,];
                for (int p = 0; p < details.Length; p++)
                {
                    details[p] = terData.GetDetailLayer(detailsData.PosX, detailsData.PosZ, detailsData.SizeX,
                        detailsData.SizeZ, p);
                }

                p_data.CollidersToDetails[boxCollider] = details;
            }
        }

        private void RestoreOriginalDetails(CutoffDetailsData p_data)
        {
            // A destroyed terrain compares equal to null in Unity, so restoring is skipped once
            // the terrain is gone.
            if (MainTerrain == null) return;

            var terData = MainTerrain.terrainData;
            foreach (var boxColliderToDetail in p_data.CollidersToDetails)
            {
                if (boxColliderToDetail.Key == null)
                {
                    Debug.LogError("Found null collider on restoring original terrain details!!");
                    continue;
                }

                if (boxColliderToDetail.Value == null)
                {
                    Debug.LogWarning("No original detail data found for this collider: " + boxColliderToDetail.Key.name);
                    continue;
                }

                var boxCollider = boxColliderToDetail.Key;
                // The rectangle is recomputed from the collider's current transform and the stored
                // scale, so it lines up with the saved arrays only if neither has changed since
                // saving.
                var detailsData = GetDetailsData(boxCollider, p_data.Scale);

                for (int p = 0; p < boxColliderToDetail.Value.Length; p++)
                {
                    // SetDetailLayer writes the whole saved array from the rectangle's origin, and
                    // the array's dimensions give the size.
                    terData.SetDetailLayer(detailsData.PosX, detailsData.PosZ, p, boxColliderToDetail.Value[p]);
                }
            }
        }

        private void ClearTerrainDetailsInArea(CutoffDetailsData p_data)
        {
            var terData = MainTerrain.terrainData;
            var terTransform = MainTerrain.transform;

            foreach (var item in p_data.CollidersToDetails)
            {
                var boxCollider = item.Key;
                // World size of the box on each axis: its local size times its lossy scale times
                // the extra scale.
                var calcSize = Vector3.Scale(boxCollider.size,
                    boxCollider.transform.lossyScale * p_data.Scale);
                var detailsData = GetDetailsData(boxCollider, p_data.Scale);

                // World-space center of the detail rectangle at the collider's height. The
                // rectangle bounds the rotated box symmetrically, so this point differs from the
                // collider's center only by cell rounding.
                var colliderCenter = new Vector3(
                    terTransform.position.x + (detailsData.PosX + detailsData.SizeX / 2f) * terData.size.x /
                    terData.detailWidth,
                    boxCollider.transform.position.y,
                    terTransform.position.z + (detailsData.PosZ + detailsData.SizeZ / 2f) * terData.size.z /
                    terData.detailHeight);

                // A mask value of 1 keeps a cell and 0 clears it. Each cell is tested at its
                // corner position in world space, rotated into the collider's frame.
                var detailsMask = new int[detailsData.SizeX, detailsData.SizeZ];
                for (int i = 0; i < detailsData.SizeX; i++)
                {
                    for (int j = 0; j < detailsData.SizeZ; j++)
                    {
                        var point = new Vector3(
                            terTransform.position.x + (i + detailsData.PosX) * terData.size.x / terData.detailWidth,
                            boxCollider.transform.position.y,
                            terTransform.position.z + (j + detailsData.PosZ) * terData.size.z / terData.detailHeight);

                        var inverseColliderRotation = Quaternion.Inverse(boxCollider.transform.rotation);
                        var localPoint = inverseColliderRotation * (point - colliderCenter);

                        // Only x and z are compared, so the box's height plays no part. A limit of
                        // 0.51 of the full size reaches slightly past the half extent, so cells on
                        // the border also count as inside.
                        bool isInCollider = Mathf.Abs(localPoint.x) <= calcSize.x * 0.51f &&
                                            Mathf.Abs(localPoint.z) <= calcSize.z * 0.51f;

                        detailsMask[i, j] = isInCollider ? 0 : 1;
                    }
                }

                // Every prototype layer is cleared with the same mask.
                for (int p = 0; p < terData.detailPrototypes.Length; p++)
                {
                    var details = terData.GetDetailLayer(detailsData.PosX, detailsData.PosZ, detailsData.SizeX,
                        detailsData.SizeZ, p);

                    for (int i = 0; i < detailsData.SizeX; i++)
                    {
                        for (int j = 0; j < detailsData.SizeZ; j++)
                        {
                            // Layers are indexed z first, so mask [i, j] lines up with layer [j,
                            // i]; multiplying by 0 removes all detail in that cell.
                            details[j, i] *= detailsMask[i, j];
                        }
                    }

                    terData.SetDetailLayer(detailsData.PosX, detailsData.PosZ, p, details);
                }
            }
        }

        /// <summary>
        /// Rotates the box's four horizontal corners by the collider's rotation, places them in
        /// world space, takes their axis-aligned bounds and converts those to detail cells.
        /// Example: a terrain 1000 wide with detailWidth 1024 and bounds from x 100 to 110 relative
        /// to the terrain gives PosX floor(102.4) = 102 and SizeX ceil(10.24) = 11.
        /// </summary>
        private DetailsData GetDetailsData(BoxCollider p_boxCollider, float p_scale = 1f)
        {
            var terData = MainTerrain.terrainData;
            var terTransform = MainTerrain.transform;

            var calcSize = Vector3.Scale(p_boxCollider.size,
                p_boxCollider.transform.lossyScale * p_scale);

            var colliderRotation = p_boxCollider.transform.rotation;
            var halfSize = calcSize / 2f;

            var corners = new Vector3[4]
            {
                new Vector3(-halfSize.x, 0, -halfSize.z),
                new Vector3(halfSize.x, 0, -halfSize.z),
                new Vector3(-halfSize.x, 0, halfSize.z),
                new Vector3(halfSize.x, 0, halfSize.z),
            };

            for (int i = 0; i < corners.Length; i++)
            {
                corners[i] = p_boxCollider.transform.position + colliderRotation * corners[i];
            }

            Vector3 boundsMin = corners[0];
            Vector3 boundsMax = corners[0];

            foreach (var corner in corners)
            {
                boundsMin = Vector3.Min(boundsMin, corner);
                boundsMax = Vector3.Max(boundsMax, corner);
            }

            var terrainSpaceMin = boundsMin - terTransform.position;
            var terrainSpaceMax = boundsMax - terTransform.position;

            var detailsMinX = Mathf.FloorToInt(terrainSpaceMin.x / terData.size.x * terData.detailWidth);
            var detailsMinZ = Mathf.FloorToInt(terrainSpaceMin.z / terData.size.z * terData.detailHeight);
            var detailsSizeX = Mathf.CeilToInt((terrainSpaceMax.x - terrainSpaceMin.x) / terData.size.x *
                                               terData.detailWidth);
            var detailsSizeZ = Mathf.CeilToInt((terrainSpaceMax.z - terrainSpaceMin.z) / terData.size.z *
                                               terData.detailHeight);

            return new DetailsData() { PosX = detailsMinX, PosZ = detailsMinZ, SizeX = detailsSizeX, SizeZ = detailsSizeZ };
        }

        public TerrainSurfaceData GetSurfaceDataFromTerrainPoint(Vector3 p_terrainPoint)
        {
            Vector3 terrainLocalPos = p_terrainPoint - MainTerrain.transform.position;
            Vector3 mapPos = new Vector3(terrainLocalPos.x / MainTerrain.terrainData.size.x, 0,
                terrainLocalPos.z / MainTerrain.terrainData.size.z);

            // The position is normalized to 0 to 1 across the terrain and then scaled to alphamap
            // cells, clamped so a point on the far edge or outside reads the nearest edge cell.
            var xCoord = Mathf.Clamp(Mathf.FloorToInt(mapPos.x * MainTerrain.terrainData.alphamapWidth), 0,
                MainTerrain.terrainData.alphamapWidth - 1);
            var zCoord = Mathf.Clamp(Mathf.FloorToInt(mapPos.z * MainTerrain.terrainData.alphamapHeight), 0,
                MainTerrain.terrainData.alphamapHeight - 1);

            // Reads a 1 by 1 block, which gives an array of shape [1, 1, layers], so its Length
            // equals the layer count.
            var alphamaps = MainTerrain.terrainData.GetAlphamaps(xCoord, zCoord, 1, 1);

            // The strongest layer wins, and on equal weights the lower index is kept because the
            // comparison is strict. Example: weights 0.2, 0.5 and 0.3 give index 1.
            var index = 0;
            for (var i = 0; i < alphamaps.Length; i++)
                if (alphamaps[0, 0, i] > alphamaps[0, 0, index])
                    index = i;

            // The match is by texture reference, so the config entry must use the same texture
            // asset as the terrain layer.
            var texture = MainTerrain.terrainData.terrainLayers[index].diffuseTexture;

            for (var i = 0; i < Config.TerrainSurfaceDatas.Length; i++)
                if (Config.TerrainSurfaceDatas[i].TerrainTexture == texture)
                    return Config.TerrainSurfaceDatas[i];

            // Null when no config entry uses that texture.
            return null;
        }

        /// <summary>
        /// A rectangle in detail-grid cells: its origin and size on x and z.
        /// </summary>
        private struct DetailsData
        {
            public int PosX;
            public int PosZ;
            public int SizeX;
            public int SizeZ;
        }
    }
}
