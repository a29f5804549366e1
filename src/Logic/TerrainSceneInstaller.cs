/*
 * Binds the scene's terrain and NavMesh surface under the ids that TerrainSceneManager's
 * constructor injects. It also binds ITerrainSceneManager to a single, eagerly created
 * TerrainSceneManager that receives the config asset as an extra argument.
 */
using ElleLia.VF.Terrain.Data;
using Unity.AI.Navigation;
using UnityEngine;
using Zenject;

namespace ElleLia.VF.Terrain.Logic
{
    public class TerrainSceneInstaller : MonoInstaller
    {
        [SerializeField] private TerrainSceneConfigSO _config;

        [Space]
        [SerializeField] private UnityEngine.Terrain _terrain;

        [SerializeField] private NavMeshSurface _navMeshSurface;

        public override void InstallBindings()
        {
            Container.Bind<UnityEngine.Terrain>().WithId("Main Terrain").FromInstance(_terrain);
            Container.Bind<NavMeshSurface>().WithId("NavMesh Surface").FromInstance(_navMeshSurface);

            Container.Bind<ITerrainSceneManager>().To<TerrainSceneManager>().AsSingle()
                .WithArguments(_config)
                .NonLazy();
        }
    }
}
