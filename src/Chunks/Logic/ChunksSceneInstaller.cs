/*
 * Scene installer asset that binds IChunksSceneManager to one shared ChunksSceneManager, built
 * eagerly when the container is set up rather than on first request.
 */
using Zenject;
using UnityEngine;

namespace ElleLia.VF.Terrain.Chunks.Logic
{
    [CreateAssetMenu(menuName = "Installers/Terrain/Chunks Scene Installer", fileName = "Chunks_Scene_Installer")]
    public class ChunksSceneInstaller : ScriptableObjectInstaller
    {
        public override void InstallBindings()
        {
            Container.Bind<IChunksSceneManager>().To<ChunksSceneManager>().AsSingle().NonLazy();
        }
    }
}
