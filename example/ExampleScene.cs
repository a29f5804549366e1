/*
 * Builds a scene the terrain module can run in outside the editor: a TerrainData with two detail
 * layers and a two-texture alphamap, the main camera, a fixed frame step and one surface entry per
 * texture. The container then receives the SceneContainer binding, both installers' bindings and
 * ResolveRoots. After that, the managers are read back from SceneContainer by interface.
 */
using System.Linq;
using ElleLia.Core.Architecture.Data;
using ElleLia.VF.Terrain.Chunks.Logic;
using ElleLia.VF.Terrain.Data;
using ElleLia.VF.Terrain.Logic;
using Unity.AI.Navigation;
using UnityEngine;
using Zenject;

namespace ElleLia.VF.Terrain.Example
{
    /// <summary>
    /// Plays Unity's and Zenject's part: builds the scene as Unity loads it, runs both installers
    /// and builds the container. Start and Update of SceneContainer are left to the caller.
    /// </summary>
    public class ExampleScene
    {
        public const int DETAIL_RESOLUTION = 1000;
        /// <summary>
        /// Each alphamap texel covers 10 by 10 units of the 1000-unit terrain, so texel column 50
        /// starts at world x 500.
        /// </summary>
        public const int ALPHAMAP_RESOLUTION = 100;

        public readonly SceneContainer SceneContainer = new SceneContainer();
        public readonly Camera Camera = new Camera();
        public readonly UnityEngine.Terrain Terrain = new UnityEngine.Terrain();
        public readonly NavMeshSurface NavMeshSurface = new NavMeshSurface();
        public readonly TerrainSceneConfigSO Config = new TerrainSceneConfigSO();
        public readonly Texture[] Textures = { new Texture { name = "Grass" }, new Texture { name = "Rock" } };

        public ExampleScene()
        {
            // A 1000 by 1000 terrain, one detail cell per unit: layer p holds p + 1 grass everywhere.
            // The alphamap has Grass strongest on the half x < 500 and Rock on the other.
            var terrainData = new TerrainData
            {
                size = new Vector3(1000, 100, 1000),
                detailPrototypes = new[] { new DetailPrototype(), new DetailPrototype() },
                terrainLayers = Textures.Select(t => new TerrainLayer { diffuseTexture = t }).ToArray(),
                alphamapResolution = ALPHAMAP_RESOLUTION
            };
            // Must come before SetDetailLayer, since in this program's TerrainData it clears every
            // detail layer; the patch argument 16 is ignored there.
            terrainData.SetDetailResolution(DETAIL_RESOLUTION, 16);
            for (int p = 0; p < terrainData.detailPrototypes.Length; p++)
            {
                var grass = new int[DETAIL_RESOLUTION, DETAIL_RESOLUTION];
                for (int z = 0; z < DETAIL_RESOLUTION; z++)
                {
                    for (int x = 0; x < DETAIL_RESOLUTION; x++)
                    {
                        grass[z, x] = p + 1;
                    }
                }

                terrainData.SetDetailLayer(0, 0, p, grass);
            }

            var alphamaps = new float[ALPHAMAP_RESOLUTION, ALPHAMAP_RESOLUTION, 2];
            for (int z = 0; z < ALPHAMAP_RESOLUTION; z++)
            {
                for (int x = 0; x < ALPHAMAP_RESOLUTION; x++)
                {
                    // 100 / 2 is 50, so columns 0 to 49 get Grass 0.7 and Rock 0.3, and columns 50
                    // to 99 get the reverse.
                    alphamaps[z, x, 0] = x < ALPHAMAP_RESOLUTION / 2 ? 0.7f : 0.3f;
                    alphamaps[z, x, 1] = 1f - alphamaps[z, x, 0];
                }
            }

            // Comes after terrainLayers is set, because TerrainData sizes its alphamap from the
            // layer count on first use.
            terrainData.SetAlphamaps(0, 0, alphamaps);
            Terrain.terrainData = terrainData;

            Camera.main = Camera;
            Time.deltaTime = 1f / 60f;
            // Fills the config's private fields by reflection: one TerrainSurfaceData per texture,
            // each with a hit VFX named after its texture, such as "Grass Hit".
            Config.With("_terrainSurfaceDatas", Textures.Select(t => new TerrainSurfaceData()
                .With("_terrainTexture", t)
                .With("_surfaceSwitch", new AK.Wwise.Switch())
                .With("_hitVfxes", new[] { new GameObject { name = t.name + " Hit" } })).ToArray());

            var container = new DiContainer();
            container.Bind<ISceneContainer>().FromInstance(SceneContainer);
            new TerrainSceneInstaller { Container = container }
                .With("_config", Config)
                .With("_terrain", Terrain)
                .With("_navMeshSurface", NavMeshSurface)
                .InstallBindings();
            new ChunksSceneInstaller { Container = container }.InstallBindings();
            // Only NonLazy bindings are created here; the properties below find a manager only
            // once it exists and the LogicManager constructor has added it to SceneContainer.
            container.ResolveRoots();
        }

        public ITerrainSceneManager TerrainManager => SceneContainer.GetElement<ITerrainSceneManager>(true);
        public IChunksSceneManager ChunksManager => SceneContainer.GetElement<IChunksSceneManager>(true);

        /// <summary>
        /// Moves the camera to the point and plays one frame.
        /// </summary>
        public void PlayFrameAt(float p_x, float p_z)
        {
            Camera.transform.position = new Vector3(p_x, 0, p_z);
            // Ticks each ITickElement once; Start is not run here, so initialization is left to
            // the caller's SceneContainer.Start.
            SceneContainer.Update();
        }
    }
}
