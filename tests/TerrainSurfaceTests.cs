/*
 * Exercises the terrain manager on a fresh example scene: clearing grass under box colliders per
 * publisher, scaling and restoring those footprints, logging a repeated publisher, picking a
 * surface entry from the strongest texture, and drawing random VFX. Small helpers read single
 * detail cells, build 10 by 10 colliders at a position and yaw, and count cleared cells along a
 * row.
 */
using System;
using System.IO;
using ElleLia.VF.Terrain.Data;
using ElleLia.VF.Terrain.Example;
using ElleLia.VF.Terrain.Logic;
using UnityEngine;
using Xunit;

namespace ElleLia.VF.Terrain.Tests
{
    public class TerrainSurfaceTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test starts from an unmodified
        /// scene.
        /// </summary>
        private readonly ExampleScene _scene = new ExampleScene();
        private ITerrainSceneManager Manager => _scene.TerrainManager;

        /// <summary>
        /// Reads a 1 by 1 patch of the given detail layer, so the single value sits at [0, 0]; 0
        /// means the cell was cleared.
        /// </summary>
        private int Grass(int p_x, int p_z, int p_layer = 0) =>
            _scene.Terrain.terrainData.GetDetailLayer(p_x, p_z, 1, 1, p_layer)[0, 0];

        private static BoxCollider Collider(float p_x, float p_z, float p_angle = 0)
        {
            var collider = new BoxCollider { size = new Vector3(10, 2, 10) };
            collider.transform.position = new Vector3(p_x, 0, p_z);
            // AngleAxis takes degrees and turns the box about the vertical axis.
            collider.transform.rotation = Quaternion.AngleAxis(p_angle, new Vector3(0, 1, 0));
            return collider;
        }

        private int ClearedInRow(int p_z)
        {
            int cleared = 0;
            for (int x = 0; x < ExampleScene.DETAIL_RESOLUTION; x++)
            {
                if (Grass(x, p_z) == 0) cleared++;
            }

            return cleared;
        }

        [Fact]
        public void GrassUnderCollidersIsClearedInEveryLayerAndTheCellsAroundStay()
        {
            Manager.CutoffDetails("unrotated", new[] { Collider(250, 250) });
            Manager.CutoffDetails("turned", new[] { Collider(600, 600, 45) });

            // A box centred on 250 with width 10 clears cells 245 to 254 in both layers.
            Assert.Equal((0, 0, 0, 0), (Grass(245, 245), Grass(254, 254, 1), Grass(600, 600), Grass(600, 600, 1)));
            // Cells 244 and 255 just outside keep their values, and layer 1 keeps its 2, so
            // untouched cells are left as they were.
            Assert.Equal((1, 1, 2, 1), (Grass(244, 250), Grass(255, 250), Grass(250, 255, 1), Grass(250, 244)));
            // The corner of the turned box's bounding square lies outside the box itself.
            Assert.Equal((1, 1, 0), (Grass(594, 594), Grass(607, 600), Grass(606, 600)));
            // Cells 245 to 254 are ten.
            Assert.Equal(10, ClearedInRow(250));
        }

        [Fact]
        public void ScaleMultipliesTheWidthAndLength()
        {
            // Scale 2 makes the box 20 wide, clearing 240 to 259; scale 0.5 makes it 5, clearing
            // 597 to 601 around 600.
            Manager.CutoffDetails("doubled", new[] { Collider(250, 250) }, 2f);
            Manager.CutoffDetails("halved", new[] { Collider(250, 600) }, 0.5f);

            Assert.Equal(20, ClearedInRow(250));
            Assert.Equal((0, 1, 0, 1), (Grass(250, 240), Grass(250, 239), Grass(250, 259), Grass(250, 260)));
            Assert.Equal(5, ClearedInRow(600));
            Assert.Equal((0, 1, 0, 1), (Grass(250, 597), Grass(250, 596), Grass(250, 601), Grass(250, 602)));
        }

        [Fact]
        public void RestoreBringsBackOnlyThePublishersOwnFootprint()
        {
            // The second box spans 265 to 274 and does not overlap the first one at 245 to 254.
            Manager.CutoffDetails("first", new[] { Collider(250, 250) });
            Manager.CutoffDetails("second", new[] { Collider(270, 250) });

            Manager.RestorePublisherOriginalDetails("first");
            // Restoring "first" returns layer 0 to 1 and layer 1 to 2, while the second
            // publisher's cells stay cleared.
            Assert.Equal((1, 2, 1, 0), (Grass(245, 245), Grass(245, 245, 1), Grass(254, 254), Grass(270, 250)));

            // An unknown publisher changes nothing.
            Manager.RestorePublisherOriginalDetails("unknown");
            Assert.Equal((1, 0), (Grass(250, 250), Grass(270, 250)));
        }

        [Fact]
        public void SecondCutoffForTheSamePublisherLogsAnError()
        {
            // Console.Error is process-wide, which is why the assembly turns off parallel tests
            // and the finally block puts the old writer back.
            TextWriter error = Console.Error;
            var log = new StringWriter();
            Console.SetError(log);
            try
            {
                Manager.CutoffDetails("twice", new[] { Collider(250, 250) });
                Assert.Empty(log.ToString());
                Manager.CutoffDetails("twice", new[] { Collider(250, 250) });
                Assert.Contains("twice", log.ToString());
            }
            finally
            {
                Console.SetError(error);
            }
        }

        [Fact]
        public void SurfaceIsTheEntryOfTheStrongestTextureOrNull()
        {
            TerrainSurfaceData[] entries = _scene.Config.TerrainSurfaceDatas;

            // The strongest texture at x 100 maps to entry 0 and at x 900 to entry 1.
            Assert.Same(entries[0], Manager.GetSurfaceDataFromTerrainPoint(new Vector3(100, 0, 500)));
            Assert.Same(entries[1], Manager.GetSurfaceDataFromTerrainPoint(new Vector3(900, 0, 500)));
            _scene.Config.With("_terrainSurfaceDatas", new[] { entries[0] });
            // With only entry 0 left, the point that matched entry 1 has no entry and yields null.
            Assert.Null(Manager.GetSurfaceDataFromTerrainPoint(new Vector3(900, 0, 500)));
        }

        [Fact]
        public void RandomVfxIsOneOfThoseAssignedOrNull()
        {
            GameObject[] vfxes = { new GameObject(), new GameObject(), new GameObject() };
            var terrainSurface = new TerrainSurfaceData().With("_hitVfxes", vfxes);
            var surface = new Surface().With("_config", new SurfaceConfigSO().With("_hitVfxes", vfxes));

            // Thirty draws give the random pick many chances to return something outside the
            // assigned set.
            for (int i = 0; i < 30; i++)
            {
                Assert.Contains(terrainSurface.GetRandomHitVfx(), vfxes);
                Assert.Contains(surface.Config.GetRandomHitVfx(), vfxes);
            }

            // No footstep VFX were assigned, so the pick is null.
            Assert.Null(terrainSurface.GetRandomFootstepVfx());
            Assert.Null(new Surface().With("_config", new SurfaceConfigSO()).Config.GetRandomHitVfx());
        }
    }
}
