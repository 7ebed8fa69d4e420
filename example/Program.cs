/*
 * Registers a blank cube prefab, loads the file named on the command line through Loader3D and, in
 * its callback, prints the grid size, cube count, palette, cubes per colour index, start cubes and
 * pivot. A missing argument or file ends with exit code 1.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using VoxDLL;

// Loads the .vox file named on the command line as a game would, and prints what came back.
if (args.Length == 0 || !File.Exists(args[0]))
{
    Console.WriteLine($"No such file: {args.FirstOrDefault()}");
    return 1;
}

// Registration comes first because the loader looks up this path, and with no prefab there it logs
// an error and never calls back.
Resources.Add("Prefabs/MyCube", MyCubePrefab.Create());
new Loader3D(container =>
{
    var matrix = container.CubesMatrix;
    Console.WriteLine($"Grid: {matrix.GetLength(0)} x {matrix.GetLength(1)} x {matrix.GetLength(2)}");
    Console.WriteLine($"Cubes: {container.CubesAll.Count}");
    Console.WriteLine($"Palette: {string.Join(", ", container.Palette)}");
    foreach (var colorCubes in container.CubesByColors)
    {
        Console.WriteLine($"Colour index {colorCubes.Key}: {colorCubes.Value.Count} cubes");
    }
    Console.WriteLine($"Start cubes: {string.Join(", ", container.StartedCubes.Select(cube => $"({cube.X}, {cube.Y}, {cube.Z})"))}");
    var pivot = container.Pivot.position;
    Console.WriteLine($"Pivot: ({pivot.x}, {pivot.y}, {pivot.z})");
}).LoadAndGenerate(File.ReadAllBytes(args[0]));
return 0;
