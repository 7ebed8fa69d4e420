/*
 * Checks a loaded cube's face markers, placing, neighbour lookup, highlighting, the Neighbor
 * helper, material and video-cube switches, and a cube set up by hand. Each test builds its own
 * container from the same bytes, so a test that changes cubes or the current colour leaves the
 * others untouched.
 */
using System.Linq;
using UnityEngine;
using VoxDLL;
using Xunit;

/// <summary>
/// The calls on the cubes of a loaded plus shape: a red centre with six arms, the +x arm yellow and
/// the others red, so red is colour index 0 and yellow 1.
/// </summary>
public class CubeTests
{
    /// <summary>
    /// The uv that every vertex of a face without a marker keeps.
    /// </summary>
    static readonly Vector2 BaseUv = new Vector2(0.03f, 0.03f);
    // Colour index 0 takes atlas cell 1 and index 1 cell 2, in the first column of the 5x5 grid.
    static readonly Vector2 RedCell = new Vector2(0, 0.2f);
    /// <summary>
    /// Each cell is 0.2 wide, so cell 2 starts at v 0.4.
    /// </summary>
    static readonly Vector2 YellowCell = new Vector2(0, 2 * 0.2f);

    /// <summary>
    /// The quadruples are x, y, z and value: the centre, five arms of value 1 and the arm at (2, 1,
    /// 1) of value 2. The arms lie on the axes, so the importer's swap of y and z moves none of
    /// them.
    /// </summary>
    readonly VoxCubeContainer m_container = VoxFile.Load(VoxFile.Build(3, 3, 3,
        1, 1, 1, 1, 0, 1, 1, 1, 2, 1, 1, 2, 1, 0, 1, 1, 1, 2, 1, 1, 1, 1, 0, 1, 1, 1, 2, 1));
    /// <summary>
    /// The matrix is indexed by x, y and z in Unity's axes.
    /// </summary>
    VoxCubeItem Centre => m_container.CubesMatrix[1, 1, 1];
    VoxCubeItem Right => m_container.CubesMatrix[2, 1, 1];

    [Fact]
    public void FaceMarkersShowTheNeighbourOrTheCubesOwnColour()
    {
        // The mesh getters return copies, so these arrays show the state right after loading.
        var uv = Centre.MeshFilter.mesh.uv;
        var colors = Centre.MeshFilter.mesh.colors;

        // Right face (vertices 23, 20, 22, 21): the yellow neighbour's cell, light, so alpha 1.
        Assert.Equal(new[] { YellowCell + new Vector2(0.2f, 0), YellowCell, YellowCell + new Vector2(0.2f, 0.2f), YellowCell + new Vector2(0, 0.2f) },
            new[] { uv[23], uv[20], uv[22], uv[21] });
        Assert.Equal(new Color(1, 1, 0, 1), colors[20]);
        // Left face: the red neighbour's cell, dark, so alpha 0.
        Assert.Equal(RedCell, uv[16]);
        // The rgb is the left neighbour's red. Only the alpha tells light from dark.
        Assert.Equal(new Color(1, 0, 0, 0), colors[16]);
        // The right arm has no neighbour on its right.
        Assert.Equal(BaseUv, Right.MeshFilter.mesh.uv[20]);
        // With no neighbour, the face keeps the base uv and the cube's own colour.
        Assert.Equal(Right.Color, Right.MeshFilter.mesh.colors[20]);
        // Markers are drawn only on the main mesh. The save and video meshes keep the base uv and
        // the cube's colour.
        Assert.All(Centre.SaveMeshFilter.mesh.uv.Concat(Centre.VideoMeshFilter.mesh.uv), point => Assert.Equal(BaseUv, point));
        Assert.All(Centre.SaveMeshFilter.mesh.colors, color => Assert.Equal(Centre.Color, color));
    }

    [Fact]
    public void PlaceCubeShowsAHiddenCubeOfTheCurrentColour()
    {
        // Red is now current. The centre is red and the right arm yellow.
        m_container.CurrentColorIndex = Centre.ColorIndex;

        Assert.True(Centre.PlaceCube());
        Assert.True(Centre.IsPlaced);
        // A cube already placed can't be placed again.
        Assert.False(Centre.PlaceCube());
        Assert.False(Right.PlaceCube());
        Assert.False(Right.IsPlaced);
        // With true, the yellow arm is placed even though red is current.
        Assert.True(Right.PlaceCube(true));
        Assert.True(Right.IsPlaced);
    }

    [Fact]
    public void GetNeighborByNormalStepsAcrossAFace()
    {
        var cubes = m_container.CubesMatrix;

        // Each axis normal steps one cell along that axis, so (0, 0, -1) from [1, 1, 1] gives [1,
        // 1, 0].
        Assert.Same(cubes[1, 1, 0], Centre.GetNeighborByNormal(new Vector3(0, 0, -1)));
        Assert.Same(cubes[1, 1, 2], Centre.GetNeighborByNormal(new Vector3(0, 0, 1)));
        Assert.Same(cubes[1, 2, 1], Centre.GetNeighborByNormal(Vector3.up));
        Assert.Same(cubes[1, 0, 1], Centre.GetNeighborByNormal(new Vector3(0, -1, 0)));
        Assert.Same(cubes[0, 1, 1], Centre.GetNeighborByNormal(new Vector3(-1, 0, 0)));
        Assert.Same(Right, Centre.GetNeighborByNormal(new Vector3(1, 0, 0)));
        // A normal along two axes gives no neighbour.
        Assert.Null(Centre.GetNeighborByNormal(new Vector3(1, 1, 0)));
        // A step off the grid gives null.
        Assert.Null(Right.GetNeighborByNormal(new Vector3(1, 0, 0)));
    }

    [Fact]
    public void HighlightDarkensFacesOfTheCurrentColourOnMainAndLoupe()
    {
        // Snapshot taken before the highlight, to show that the save mesh is left alone.
        var saveColors = Centre.SaveMeshFilter.mesh.colors;
        m_container.CurrentColorIndex = Right.ColorIndex;

        Centre.SetHighLightColorByFaceCube(true);

        // Yellow (1, 1, 0, 1) times 0.85 is (0.85, 0.85, 0, 0.85). The alpha is then set back to
        // 1.
        var dark = Right.Color * .85f;
        dark.a = 1;
        Assert.Equal(dark, Centre.MeshFilter.mesh.colors[20]);
        Assert.Equal(dark, Centre.LoupeMeshFilter.mesh.colors[20]);
        // The left face is red, not the current colour, so it keeps its unhighlighted value.
        Assert.Equal(new Color(1, 0, 0, 0), Centre.MeshFilter.mesh.colors[16]);
        Assert.Equal(saveColors, Centre.SaveMeshFilter.mesh.colors);

        m_container.CurrentColorIndex = Centre.ColorIndex;
        Centre.SetHighLightColorByFaceCube(false);
        // With red current, switching off leaves the face darkened for yellow as it was.
        Assert.Equal(dark, Centre.MeshFilter.mesh.colors[20]);
    }

    [Fact]
    public void NeighborDrawsItsOwnFaceAndDarkensItOnlyWhileHighlighted()
    {
        var mesh = Centre.SaveMeshFilter.mesh;
        // The marker is drawn on the save mesh, which has no markers after loading, so every
        // change comes from this object.
        var neighbor = new Neighbor(Right, NeighborDirections.Right, Centre.Color);
        int[] face = { 23, 20, 22, 21 };

        // The first call draws the marker, and the other faces keep their colours.
        neighbor.UpdateRenderForMesh(mesh, Right.ColorIndex);
        Assert.Equal(YellowCell, mesh.uv[20]);
        Assert.Equal(Centre.Color, mesh.colors[16]);

        neighbor.UpdateRenderForMesh(mesh, Right.ColorIndex, isHighlighted: true);
        // Highlighted, yellow is scaled by 0.8, not the 0.85 the cube highlight uses.
        Assert.All(face, i => Assert.Equal((0.8f, 0.8f, 0f), (mesh.colors[i].r, mesh.colors[i].g, mesh.colors[i].b)));

        neighbor.UpdateRenderForMesh(mesh, Right.ColorIndex, isHighlighted: false);
        Assert.All(face, i => Assert.Equal((1f, 1f, 0f), (mesh.colors[i].r, mesh.colors[i].g, mesh.colors[i].b)));

        // Hiding numbers with force restores the base uv and the base colour given to the
        // constructor.
        neighbor.UpdateRenderForMesh(mesh, Right.ColorIndex, isNumbers: false, isForce: true);
        Assert.All(face, i => Assert.Equal(BaseUv, mesh.uv[i]));
        Assert.All(face, i => Assert.Equal(Centre.Color, mesh.colors[i]));

        // Numbers shown again after being hidden come back.
        neighbor.UpdateRenderForMesh(mesh, Right.ColorIndex);
        Assert.Equal(YellowCell, mesh.uv[20]);
    }

    [Fact]
    public void MaterialAndVideoCubeFollowTheirCalls()
    {
        Centre.SetTransparentColorByOffsetZ(0.25f);
        // All cubes copied from one prefab share this material, so the value applies to every
        // cube, not only the centre.
        Assert.Equal(0.25f, Centre.MeshRenderer.sharedMaterial.GetFloat("_Gray"));

        Centre.SetEnabledVideoCubes(false, true);
        Assert.False(Centre.VideoRenderTransform.gameObject.activeSelf);
        Centre.SetEnabledVideoCubes(false, false);
        Assert.True(Centre.VideoRenderTransform.gameObject.activeSelf);
        // Hidden first, then the call with true shows it again although the second argument is
        // true.
        Centre.SetEnabledVideoCubes(false, true);
        Centre.SetEnabledVideoCubes(true, true);
        Assert.True(Centre.VideoRenderTransform.gameObject.activeSelf);
    }

    [Fact]
    public void InitWithAllDataSetsUpACubeThatInitRenderDraws()
    {
        // A fresh prefab's Cube child serves as the render, so nothing loaded is touched.
        var render = MyCubePrefab.Create().transform.Find("Cube");
        var cube = new GameObject("Cube").AddComponent<VoxCubeItem>();

        // The neighbour arguments set top to the centre and right to the right arm, and the four
        // between them are null.
        cube.InitWithAllData(new Color(1, 1, 0, 1), 1, new Vector3(4, 5, 6), render, render.GetComponent<MeshRenderer>(),
            render.GetComponent<MeshFilter>(), Centre, null, null, null, null, Right);

        Assert.False(cube.IsPlaced);
        Assert.Equal(new[] { 1, 4, 5, 6 }, new[] { cube.ColorIndex, cube.X, cube.Y, cube.Z });
        Assert.Same(Centre, cube.NeighborTop);
        Assert.Same(Right, cube.NeighborRight);
        Assert.Null(cube.NeighborLeft);

        cube.InitRender();
        var uv = cube.MeshFilter.mesh.uv;
        // Vertex 5 lies on the top face and takes the red cell of the top neighbour, vertex 20
        // takes the yellow right neighbour's cell, and the left face has no neighbour, so it keeps
        // the base uv.
        Assert.Equal(new[] { RedCell, YellowCell, BaseUv }, new[] { uv[5], uv[20], uv[16] });
    }
}
