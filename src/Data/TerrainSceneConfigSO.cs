/*
 * Config assets for terrain audio and surfaces: shared Wwise hit and footstep events, plus a list
 * that maps terrain textures to per-surface data. TerrainSceneManager finds an entry by comparing
 * its TerrainTexture with the diffuse texture of the dominant terrain layer at a point, so each
 * entry must reference the same texture asset as its layer. Each entry also carries a Wwise switch
 * and pools of hit and footstep effects.
 */
using System;
using UnityEngine;

namespace ElleLia.VF.Terrain.Data
{
    [CreateAssetMenu(menuName = "Configs/Terrain/Terrain Scene Config SO")]
    public class TerrainSceneConfigSO : ScriptableObject
    {
        public const int TERRAIN_LAYER_ID = 9;

        [SerializeField] private AK.Wwise.Event _hitEvent;
        [SerializeField] private AK.Wwise.Event _footstepEvent;

        [SerializeField] private TerrainSurfaceData[] _terrainSurfaceDatas;

        public AK.Wwise.Event HitEvent => _hitEvent;
        public AK.Wwise.Event FootstepEvent => _footstepEvent;
        public TerrainSurfaceData[] TerrainSurfaceDatas => _terrainSurfaceDatas;
    }

    [Serializable]
    public class TerrainSurfaceData
    {
        [SerializeField] private Texture _terrainTexture;
        [SerializeField] private Texture _textureMaskMap;
        [SerializeField] private AK.Wwise.Switch _surfaceSwitch;

        [SerializeField] private GameObject[] _hitVfxes;
        [SerializeField] private GameObject[] _footstepVfxes;

        public Texture TerrainTexture => _terrainTexture;
        public Texture MaskMap => _textureMaskMap;

        public AK.Wwise.Switch SurfaceSwitch => _surfaceSwitch;

        private bool HasHitVfx => _hitVfxes is { Length: > 0 };
        private bool HasFootstepVfx => _footstepVfxes is { Length: > 0 };

        public GameObject GetRandomHitVfx()
        {
            if (HasHitVfx == false) return null;

            // With int bounds, Random.Range excludes the upper bound, so id stays between 0 and
            // Length minus 1.
            int id = UnityEngine.Random.Range(0, _hitVfxes.Length);
            return _hitVfxes[id];
        }

        public GameObject GetRandomFootstepVfx()
        {
            if (HasFootstepVfx == false) return null;

            int id = UnityEngine.Random.Range(0, _footstepVfxes.Length);
            return _footstepVfxes[id];
        }
    }
}
