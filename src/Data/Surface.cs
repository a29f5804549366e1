/*
 * Component that links a scene object to a surface config asset.
 */
using UnityEngine;

namespace ElleLia.VF.Terrain.Data
{
    public class Surface : MonoBehaviour
    {
        [SerializeField] private SurfaceConfigSO _config;

        public SurfaceConfigSO Config => _config;
    }
}
