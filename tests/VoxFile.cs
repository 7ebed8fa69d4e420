using System;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using VoxDLL;
using Xunit;

// Resources and the console are shared by all tests.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Builds .vox bytes in the test and loads them as a game does.
/// </summary>
static class VoxFile
{
    /// <summary>
    /// Takes x, y, z and value of each voxel in MagicaVoxel's axes. Value 1 is red (dark), 2 yellow
    /// (light), 3 white; an nTRN chunk before SIZE is there to be skipped.
    /// </summary>
    public static byte[] Build(int sizeX, int sizeY, int sizeZ, params byte[] xyzi)
    {
        var palette = new byte[1024];
        new byte[] { 255, 0, 0, 255, 255, 255, 0, 255, 255, 255, 255, 255 }.CopyTo(palette, 0);
        var model = Concat(Chunk("nTRN", new byte[12]), Chunk("SIZE", Ints(sizeX, sizeY, sizeZ)),
            Chunk("XYZI", Concat(Ints(xyzi.Length / 4), xyzi)), Chunk("RGBA", palette));
        return Concat(Encoding.ASCII.GetBytes("VOX "), Ints(150), Chunk("MAIN", new byte[0], model));
    }

    public static VoxCubeContainer Load(byte[] bytes)
    {
        Resources.Add("Prefabs/MyCube", MyCubePrefab.Create());
        VoxCubeContainer loaded = null;
        new Loader3D(container => loaded = container).LoadAndGenerate(bytes);
        Assert.NotNull(loaded);
        return loaded;
    }

    /// <summary>
    /// Returns the lines that the action logged as errors.
    /// </summary>
    public static string[] Errors(Action action)
    {
        var console = Console.Error;
        var errors = new StringWriter();
        Console.SetError(errors);
        action();
        Console.SetError(console);
        return errors.ToString().Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries);
    }

    static byte[] Chunk(string id, byte[] content, byte[] children = null)
    {
        children = children ?? new byte[0];
        return Concat(Encoding.ASCII.GetBytes(id), Ints(content.Length, children.Length), content, children);
    }

    static byte[] Ints(params int[] values) => values.SelectMany(BitConverter.GetBytes).ToArray();

    static byte[] Concat(params byte[][] parts) => parts.SelectMany(part => part).ToArray();
}
