/*
 * Asset that describes a surface: whether projectiles stick, a Wwise switch, and a pool of hit
 * effects. GetRandomHitVfx picks one effect from the pool, or returns null when the pool is empty
 * or unset.
 */
using UnityEngine;

namespace ElleLia.VF.Terrain.Data
{
    [CreateAssetMenu(menuName = "Configs/Terrain/Surface Config")]
    public class SurfaceConfigSO : ScriptableObject
    {
        [SerializeField] private bool _stickProjectiles = true;

        [SerializeField] private AK.Wwise.Switch _surfaceSwitch;
        [SerializeField] private GameObject[] _hitVfxes;

        public AK.Wwise.Switch SurfaceSwitch => _surfaceSwitch;

        private bool HasHitVfx => _hitVfxes is { Length: > 0 };

        public bool StickProjectiles => _stickProjectiles;

        public GameObject GetRandomHitVfx()
        {
            if (HasHitVfx == false) return null;

            int id = Random.Range(0, _hitVfxes.Length);
            return _hitVfxes[id];
        }
    }
}
