/*
 * Turns raw .vox bytes into a populated VoxCubeContainer and hands it to the constructor's
 * callback. LoadAndGenerate parses the bytes and creates one hidden cube per non-empty voxel. It
 * then links each cube to its six grid neighbours, centres the model on the world origin, groups
 * the cubes by palette index while building their faces, and records one starting cube per
 * connected area. The order matters because rendering reads the neighbour links and finding the
 * areas erases the voxel array.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace VoxDLL
{
    /// <summary>
    /// Loads .vox file and prepares the game to navigate it
    /// </summary>
    public class Loader3D
    {
        /// <summary>
        /// Handlers cannot be added from outside, so only the constructor's callback, if one was
        /// given, receives the container.
        /// </summary>
        private event Action<VoxCubeContainer> OnLoaded;

        public Loader3D(Action<VoxCubeContainer> onLoadedCallback)
        {
            if (onLoadedCallback != null)
            {
                OnLoaded += onLoadedCallback;
            }
        }

        /// <summary>
        /// Each failure logs an error and returns without creating a container or invoking the
        /// callback.
        /// </summary>
        public void LoadAndGenerate(byte[] voxBytes, bool isFillEmpties = true, bool generateFaces = true)
        {
            if (voxBytes == null)
            {
                Debug.LogError("[Loader3D] Invalid file data");
                return;
            }
            // The prefab is loaded by its Resources path and must contain the named child objects
            // that VoxCubeItem.Initialize looks up.
            var prefab = Resources.Load<GameObject>("Prefabs/MyCube");
            if (prefab == null)
            {
                Debug.LogError("[Loader3D] Failed to load prefab");
                return;
            }
            var mainChunk = MVImporter.LoadVOXFromData(voxBytes, isFillEmpties, generateFaces);
            if (mainChunk == null)
            {
                Debug.LogError("[Loader3D] Failed to load mainChunk");
                return;
            }
            var container = new GameObject("3DVoxContainer").AddComponent<VoxCubeContainer>();

            // The matrix comes before the palette, and both come before the cubes, because
            // Initialize reads the filtered palette and CreateCubes stores cubes into the matrix.
            container.InitCubeMatrix(mainChunk.sizeX, mainChunk.sizeY, mainChunk.sizeZ);
            container.SetPalette(mainChunk.palatte);

            CreateCubes(mainChunk, container, prefab);

            SortAndOrder(container);
            // This must come after CreateCubes, because the call zeroes every voxel in mainChunk
            // while flood-filling. Each returned position was a non-empty voxel, so the matrix
            // holds a cube there.
            var startPositions = VoxHelper.GetStartPositionsOfAreas(mainChunk.voxelChunk.voxels);

            foreach(var pos in startPositions)
            {
                container.StartedCubes.Add(container.CubesMatrix[(int)pos.x, (int)pos.y, (int)pos.z]);
            }
            OnLoaded?.Invoke(container);
        }

        private void CreateCubes(MVMainChunk mainChunk, 
            VoxCubeContainer container, 
            GameObject cubePrefab)
        {
            for (int y = 0; y < mainChunk.sizeY; y++)
            {
                for (int z = 0; z < mainChunk.sizeZ; z++)
                {
                    for (int x = 0; x < mainChunk.sizeX; x++)
                    {
                        // Voxel values are 1-based positions in the unfiltered chunk palette, so
                        // the value 3 picks palatte[2]. Cubes are placed at their grid coordinates
                        // while the container still sits at the origin.
                        if (mainChunk.voxelChunk.voxels[x, y, z] != 0)
                        {
                            Vector3 sPos = new Vector3(x, y, z);

                            // AddComponent attaches VoxCubeItem at runtime, so the prefab does not
                            // need to carry it. The container pointer must be set before
                            // Initialize runs.
                            var cubeItem = UnityEngine.Object.Instantiate(cubePrefab, sPos, Quaternion.identity, container.transform).AddComponent<VoxCubeItem>(); 
                            // container ptr
                            cubeItem.CubeContainerPtr = container;
                            // init
                            cubeItem.Initialize(mainChunk.palatte[mainChunk.voxelChunk.voxels[x, y, z] - 1], sPos);
                            container.CubesAll.Add(cubeItem);
                            container.CubesMatrix[x, y, z] = cubeItem;
                        }
                    }
                }
            }

            // Далее все остальное
            for (int x = 0; x < mainChunk.sizeX; x++)
            {
                // This second pass runs only after every cube exists, so a link can point to a
                // cube created later in the first loop. An empty or out-of-range side leaves that
                // neighbour null.
                for (int y = 0; y < mainChunk.sizeY; y++)
                {
                    for (int z = 0; z < mainChunk.sizeZ; z++)
                    {
                        if (container.CubesMatrix[x, y, z] == null)
                            continue;

                        // front, back, left, right, top, bottom

                        // left
                        if (x != 0)
                        {
                            if (container.CubesMatrix[x - 1, y, z] != null)
                            {
                                container.CubesMatrix[x, y, z].NeighborLeft = container.CubesMatrix[x - 1, y, z];
                            }
                        }

                        // Right
                        if (x != mainChunk.sizeX - 1)
                        {
                            if (container.CubesMatrix[x + 1, y, z] != null)
                            {
                                container.CubesMatrix[x, y, z].NeighborRight = container.CubesMatrix[x + 1, y, z];
                            }
                        }

                        // Bottom
                        if (y != 0)
                        {
                            if (container.CubesMatrix[x, y - 1, z] != null)
                            {
                                container.CubesMatrix[x, y, z].NeighborBottom = container.CubesMatrix[x, y - 1, z];
                            }
                        }


                        // Top
                        if (y != mainChunk.sizeY - 1)
                        {
                            if (container.CubesMatrix[x, y + 1, z] != null)
                            {
                                container.CubesMatrix[x, y, z].NeighborTop = container.CubesMatrix[x, y + 1, z];
                            }
                        }

                        // Back
                        if (z != 0)
                        {
                            if (container.CubesMatrix[x, y, z - 1] != null)
                            {
                                container.CubesMatrix[x, y, z].NeighborBack = container.CubesMatrix[x, y, z - 1];
                            }
                        }


                        // Front
                        if (z != mainChunk.sizeZ - 1)
                        {
                            if (container.CubesMatrix[x, y, z + 1] != null)
                            {
                                container.CubesMatrix[x, y, z].NeighborFront = container.CubesMatrix[x, y, z + 1];
                            }
                        }
                    }
                }
            }
            // For a 10×20×10 grid, the pivot is placed at world (5, 10, 5) while the container is
            // at the origin, and SetParent keeps that world position. Moving the container to (-5,
            // -10, -5) then brings the pivot and the model's centre to the world origin.
            var pivot = new GameObject("Pivot");
            pivot.transform.position = new Vector3(mainChunk.sizeX / 2.0f, mainChunk.sizeY / 2.0f, mainChunk.sizeZ / 2.0f);
            pivot.transform.SetParent(container.transform);
            container.Pivot = pivot.transform;
            container.transform.position = new Vector3(-mainChunk.sizeX / 2.0f, -mainChunk.sizeY / 2.0f, -mainChunk.sizeZ / 2.0f);
        }

        /// <summary>
        /// Groups cubes in CubesAll order, keyed by their filtered-palette index. Each cube's
        /// render meshes are built here because all neighbour links are set by now.
        /// </summary>
        private void SortAndOrder(VoxCubeContainer container)
        {
            // Далее сортируем по цветам
            foreach (var cube in container.CubesAll)
            {
                if (!container.CubesByColors.ContainsKey(cube.ColorIndex))
                {
                    container.CubesByColors.Add(cube.ColorIndex, new List<VoxCubeItem>());
                }
                container.CubesByColors[cube.ColorIndex].Add(cube);
                // Иннициализируем рендеринг
                cube.InitRender();
            }
        }
    }
}
