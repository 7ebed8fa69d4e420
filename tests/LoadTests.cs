/*
 * Checks MVImporter's parsing, filling, face data and rejection of bad bytes, then Loader3D's
 * grid, palette, neighbours, start cubes and error paths, using .vox bytes built in the tests.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using VoxDLL;
using Xunit;

public class LoadTests
{
    /// <summary>
    /// Built from Color32, as the importer builds its palette, so 255 becomes exactly 1 and exact
    /// Color equality holds.
    /// </summary>
    static readonly Color Red = new Color32(255, 0, 0, 255);
    static readonly Color Yellow = new Color32(255, 255, 0, 255);

    [Fact]
    public void ReadsSizesWithZUpAsYPaletteAndVoxels()
    {
        // Sizes and voxels are in MagicaVoxel order. Size (3, 1, 2) becomes x 3, y 2, z 1, and the
        // voxel (2, 0, 1) lands at [2, 1, 0].
        var mainChunk = MVImporter.LoadVOXFromData(VoxFile.Build(3, 1, 2, 0, 0, 0, 1, 2, 0, 1, 2), false, false);

        Assert.Equal(new[] { 3, 2, 1 }, new[] { mainChunk.sizeX, mainChunk.sizeY, mainChunk.sizeZ });
        Assert.Equal(new[] { 3, 2, 1 }, new[] { mainChunk.voxelChunk.sizeX, mainChunk.voxelChunk.sizeY, mainChunk.voxelChunk.sizeZ });
        Assert.Equal(1, mainChunk.voxelChunk.voxels[0, 0, 0]);
        Assert.Equal(2, mainChunk.voxelChunk.voxels[2, 1, 0]);
        Assert.Equal(0, mainChunk.voxelChunk.voxels[2, 0, 0]);
        // Entry 0 is the colour of value 1 and entry 1 that of value 2.
        Assert.Equal(new[] { Red, Yellow, Color.white }, mainChunk.palatte.Take(3));
        Assert.Equal(256, mainChunk.palatte.Length);
        Assert.Equal(new byte[] { 150, 0, 0, 0 }, mainChunk.version);
        // No faces are generated when the last argument is false.
        Assert.Null(mainChunk.voxelChunk.faces);
    }

    [Fact]
    public void FillsTheCellsThatAShellEnclosesFromTheirXNeighbour()
    {
        // A hollow 3x3x3 shell of red, with yellow on the x - 1 side of the hole.
        var shell = new List<byte>();
        // Every cell but the centre. The cell before the hole in x gets value 2.
        for (byte x = 0; x < 3; x++)
            for (byte y = 0; y < 3; y++)
                for (byte z = 0; z < 3; z++)
                    if (x != 1 || y != 1 || z != 1)
                        shell.AddRange(new byte[] { x, y, z, (byte)(x == 0 && y == 1 && z == 1 ? 2 : 1) });
        var bytes = VoxFile.Build(3, 3, 3, shell.ToArray());

        // The hole takes its x - 1 neighbour at [0, 1, 1], which holds 2.
        Assert.Equal(2, MVImporter.LoadVOXFromData(bytes, true, false).voxelChunk.voxels[1, 1, 1]);
        // Without filling, the enclosed cell stays empty.
        Assert.Equal(0, MVImporter.LoadVOXFromData(bytes, false, false).voxelChunk.voxels[1, 1, 1]);

        // A cup open at the top, deeper than the grid is wide, is not enclosed.
        var cup = new List<byte>();
        for (byte x = 0; x < 3; x++)
            for (byte y = 0; y < 3; y++)
                for (byte z = 0; z < 6; z++)
                    if (x != 1 || y != 1 || z == 0)
                        cup.AddRange(new byte[] { x, y, z, 1 });

        // The grid becomes 3 wide, 6 high and 3 deep. [1, 1, 1] is the empty column cell one above
        // the floor, and the column is open at its top.
        Assert.Equal(0, MVImporter.LoadVOXFromData(VoxFile.Build(3, 3, 6, cup.ToArray()), true, false).voxelChunk.voxels[1, 1, 1]);
    }

    [Fact]
    public void FacesHoldTheValueWhereTheFaceIsExposed()
    {
        var faces = MVImporter.LoadVOXFromData(VoxFile.Build(2, 1, 1, 0, 0, 0, 1, 1, 0, 0, 2), false, true).voxelChunk.faces;

        // In the order of MVFaceDir: XPos, XNeg, YPos, YNeg, ZPos, ZNeg.
        Assert.Equal(new byte[] { 0, 1, 1, 1, 1, 1 }, faces.Select(face => face.colorIndices[0, 0, 0]));
        // The second voxel's XNeg face is 0 because the first voxel fills that side. Every other
        // face meets the grid's edge.
        Assert.Equal(new byte[] { 2, 0, 2, 2, 2, 2 }, faces.Select(face => face.colorIndices[1, 0, 0]));
    }

    [Fact]
    public void BytesThatAreNoVoxModelGiveNullAndAnError()
    {
        var bytes = VoxFile.Build(1, 1, 1, 0, 0, 0, 1);
        var wrongMagic = Encoding.ASCII.GetBytes("VOY ").Concat(bytes.Skip(4)).ToArray();
        // Dropping 10 bytes cuts into the 1024-byte palette, so the read ends early.
        var cutShort = bytes.Take(bytes.Length - 10).ToArray();
        // The RGBA chunk is 12 header bytes plus 256 times 4 palette bytes, 1036 in all, so this
        // drops exactly that chunk.
        var noRgba = bytes.Take(bytes.Length - 1036).ToArray();

        var errors = VoxFile.Errors(() =>
        {
            Assert.Null(MVImporter.LoadVOXFromData(wrongMagic, true, true));
            Assert.Null(MVImporter.LoadVOXFromData(cutShort, true, true));
            Assert.Null(MVImporter.LoadVOXFromData(noRgba, true, true));
        });
        // One error for each rejected input.
        Assert.Equal(3, errors.Length);
    }

    [Fact]
    public void LoadAndGenerateBuildsTheCubeGrid()
    {
        // Red and yellow side by side, and a white voxel apart from them.
        var container = VoxFile.Load(VoxFile.Build(3, 1, 2, 0, 0, 0, 1, 1, 0, 0, 2, 2, 0, 1, 3));
        var cubes = container.CubesMatrix;
        var red = cubes[0, 0, 0];
        var yellow = cubes[1, 0, 0];
        var white = cubes[2, 1, 0];

        Assert.Equal(new[] { 3, 2, 1 }, new[] { cubes.GetLength(0), cubes.GetLength(1), cubes.GetLength(2) });
        Assert.Equal(new[] { red, yellow, white }, container.CubesAll);
        Assert.Equal(new[] { 2, 1, 0 }, new[] { white.X, white.Y, white.Z });
        Assert.All(container.CubesAll, cube => Assert.False(cube.IsPlaced));
        Assert.Same(yellow, red.NeighborRight);
        Assert.Same(red, yellow.NeighborLeft);
        // [2, 0, 0] below the white cube is empty.
        Assert.Null(white.NeighborBottom);
        // White is no palette entry, so the white voxel takes entry 0.
        Assert.Equal(new[] { Red, Yellow }, container.Palette);
        Assert.Equal(new[] { 0, 1, 0 }, new[] { red.ColorIndex, yellow.ColorIndex, white.ColorIndex });
        Assert.Equal(new[] { red, white }, container.CubesByColors[0]);
        Assert.Equal(new[] { yellow }, container.CubesByColors[1]);
        // Red and yellow touch and white stands apart, and red and white are the start cubes here.
        Assert.Equal(new[] { red, white }, container.StartedCubes);
        Assert.Equal(Vector3.zero, container.Pivot.position);
        // (0.5, 0, -0.5) equals the index [2, 1, 0] less half the grid size (1.5, 1, 0.5).
        Assert.Equal(new Vector3(0.5f, 0, -0.5f), white.transform.position);
    }

    [Fact]
    public void LoadAndGenerateStopsWithAnErrorAndNoCallback()
    {
        var isCalled = false;
        var loader = new Loader3D(container => isCalled = true);

        var errors = VoxFile.Errors(() =>
        {
            // A valid prefab is registered first, so the first two failures come from the data
            // alone.
            Resources.Add("Prefabs/MyCube", MyCubePrefab.Create());
            loader.LoadAndGenerate(null);
            loader.LoadAndGenerate(Encoding.ASCII.GetBytes("no vox"));
            // A null asset makes the prefab lookup fail for otherwise valid bytes.
            Resources.Add("Prefabs/MyCube", null);
            loader.LoadAndGenerate(VoxFile.Build(1, 1, 1, 0, 0, 0, 1));
        });

        Assert.False(isCalled);
        // Bytes that are no .vox log two errors, the importer's and then the loader's, so three
        // calls give four.
        Assert.Equal(new[] { "[Loader3D] Invalid file data", "[MVImporter] Not a .vox file",
            "[Loader3D] Failed to load mainChunk", "[Loader3D] Failed to load prefab" }, errors);
    }

    [Fact]
    public void EachAreaGetsOneStartCube()
    {
        // One voxel at the centre of an 8x8x8 grid and one in its corner.
        var corner = VoxFile.Load(VoxFile.Build(8, 8, 8, 4, 4, 4, 1, 0, 0, 0, 2));
        // Two voxels far apart give two start cubes.
        Assert.Equal(new[] { corner.CubesMatrix[4, 4, 4], corner.CubesMatrix[0, 0, 0] }, corner.StartedCubes);

        // A grid narrower in y and z than in x.
        var narrow = VoxFile.Load(VoxFile.Build(10, 2, 3, 0, 0, 0, 1, 9, 1, 2, 2));
        // The grid becomes 10 by 3 by 2, and the voxel (9, 1, 2) lands at [9, 2, 1].
        Assert.Equal(new[] { narrow.CubesMatrix[9, 2, 1], narrow.CubesMatrix[0, 0, 0] }, narrow.StartedCubes);
    }
}
