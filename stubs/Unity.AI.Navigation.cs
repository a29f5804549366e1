// Stand-in for Unity's AI Navigation package: an empty NavMeshSurface; navmesh baking is not rebuilt.
using UnityEngine;

namespace Unity.AI.Navigation
{
    public class NavMeshSurface : MonoBehaviour
    {
    }
}
