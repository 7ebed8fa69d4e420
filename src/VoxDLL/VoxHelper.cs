/*
 * Grid utilities over byte voxel arrays in which 0 means empty. ValidateCubes tells empty cells
 * that are open to the outside apart from empty cells sealed inside the model.
 * GetStartPositionsOfAreas keeps asking GetNearCenterPos for the non-empty voxel nearest the grid
 * centre, then flood-fills and clears that voxel's 6-connected area. It returns one start point
 * per separate area and leaves the passed array all zero.
 */
using System.Collections.Generic;
using UnityEngine;

namespace VoxDLL
{
    public static class VoxHelper
    {
        public static bool[,,] ValidateCubes(byte[,,] threeDimensional)
        {
            // The copy is padded by one cell on every side and filled with -1, meaning outside, so
            // every original cell has six neighbours and the flood can enter from the border.
            int[,,] result = new int[threeDimensional.GetLength(0) + 2, threeDimensional.GetLength(1) + 2, threeDimensional.GetLength(2) + 2];

            // preparing
            for (int z = 0, sizeZ = result.GetLength(2); z < sizeZ; z++)
            {
                for (int y = 0, sizeY = result.GetLength(1); y < sizeY; y++)
                {
                    for (int x = 0, sizeX = result.GetLength(0); x < sizeX; x++)
                    {
                        result[x, y, z] = -1;
                    }
                }
            }

            // set non zero
            for (int z = 0, sizeZ = threeDimensional.GetLength(2); z < sizeZ; z++)
            {
                for (int y = 0, sizeY = threeDimensional.GetLength(1); y < sizeY; y++)
                {
                    for (int x = 0, sizeX = threeDimensional.GetLength(0); x < sizeX; x++)
                    {
                        // Voxel bytes are never negative, so after this copy only 0 cells can be
                        // reached by the flood from outside.
                        result[x + 1, y + 1, z + 1] = threeDimensional[x, y, z];
                    }
                }
            }

            // flood algorithm: passes repeat until one marks no more cells as outside, as each pass
            // moves only one cell toward -x, -y and -z
            for (var isChanged = true; isChanged; )
            {
                isChanged = false;
                // Only empty cells change, and only to -1, so each pass can only grow the outside
                // region and the loop ends.
                for (var z = 1; z < result.GetLength(2) - 1; z++)
                    for (var y = 1; y < result.GetLength(1) - 1; y++)
                        for (var x = 1; x < result.GetLength(0) - 1; x++)
                            if (result[x, y, z] == 0)
                                if (result[x + 1, y, z] == -1 ||
                                    result[x - 1, y, z] == -1 ||
                                    result[x, y + 1, z] == -1 ||
                                    result[x, y - 1, z] == -1 ||
                                    result[x, y, z + 1] == -1 ||
                                    result[x, y, z - 1] == -1)
                                {
                                    result[x, y, z] = -1;
                                    isChanged = true;
                                }
            }

            // The result is true for filled voxels and for empty cells reached from outside, and
            // false only for fully enclosed empty cells. For example, a 3×3×3 solid block with an
            // empty centre gives false at (1,1,1) and true everywhere else.
            var validatedArray = new bool[threeDimensional.GetLength(0), threeDimensional.GetLength(1), threeDimensional.GetLength(2)];

            for (var z = 1; z < result.GetLength(2) - 1; z++)
                for (var y = 1; y < result.GetLength(1) - 1; y++)
                    for (var x = 1; x < result.GetLength(0) - 1; x++)
                        validatedArray[x - 1, y - 1, z - 1] = result[x, y, z] != 0;

            return validatedArray;
        }

        /// <summary>
        /// Destructive: the passed array is cleared as areas are found, and the loop stops only
        /// once GetNearCenterPos finds no non-zero cell.
        /// </summary>
        public static Vector3[] GetStartPositionsOfAreas(byte[,,] threeDimensional)
        {
            var sizeX = threeDimensional.GetLength(0);
            var sizeY = threeDimensional.GetLength(1);
            var sizeZ = threeDimensional.GetLength(2);

            var listPoints = new List<Vector3>();

            Vector3 centerPoint;

            while (GetNearCenterPos(threeDimensional, out centerPoint))
            {
                listPoints.Add(centerPoint);

                // A breadth-first fill over the six face neighbours. Cells are zeroed when queued,
                // so each is queued at most once, and cells that touch only diagonally start a new
                // area: voxels at (0,0,0) and (1,1,0) give two start points.
                var nearPoints = new List<Vector3>();

                nearPoints.Add(centerPoint);

                while (nearPoints.Count > 0)
                {
                    var x = (int)nearPoints[0].x;
                    var y = (int)nearPoints[0].y;
                    var z = (int)nearPoints[0].z;

                    nearPoints.RemoveAt(0);

                    // Clears the start cell, which no neighbour check queued.
                    threeDimensional[x, y, z] = 0;

                    if (x - 1 >= 0 && threeDimensional[x - 1, y, z] > 0)
                    {
                        nearPoints.Add(new Vector3(x - 1, y, z));
                        threeDimensional[x - 1, y, z] = 0;
                    }

                    if (x + 1 < sizeX && threeDimensional[x + 1, y, z] > 0)
                    {
                        nearPoints.Add(new Vector3(x + 1, y, z));
                        threeDimensional[x + 1, y, z] = 0;
                    }

                    if (y - 1 >= 0 && threeDimensional[x, y - 1, z] > 0)
                    {
                        nearPoints.Add(new Vector3(x, y - 1, z));
                        threeDimensional[x, y - 1, z] = 0;
                    }

                    if (y + 1 < sizeY && threeDimensional[x, y + 1, z] > 0)
                    {
                        nearPoints.Add(new Vector3(x , y + 1, z));
                        threeDimensional[x, y + 1, z] = 0;
                    }

                    if (z - 1 >= 0 && threeDimensional[x, y, z - 1] > 0)
                    {
                        nearPoints.Add(new Vector3(x , y, z - 1));
                        threeDimensional[x, y, z - 1] = 0;
                    }

                    if (z + 1 < sizeZ && threeDimensional[x, y, z + 1] > 0)
                    {
                        nearPoints.Add(new Vector3(x, y, z + 1));
                        threeDimensional[x, y, z + 1] = 0;
                    }
                }
            }

            return listPoints.ToArray();
        }

        /// <summary>
        /// Searches cubes of growing half-width i around the grid centre until they cover the whole
        /// grid on all three axes; positions outside the grid are passed over.
        /// </summary>
        public static bool GetNearCenterPos(byte[,,] threeDimensional, out Vector3 centerPoint)
        {
            // On a 4×4×4 grid the centre is (2,2,2) and i runs up to 2, reaching indices 0 to 4;
            // index 4 lies outside the grid and is passed over.
            int centerX = threeDimensional.GetLength(0) / 2;
            int centerY = threeDimensional.GetLength(1) / 2;
            int centerZ = threeDimensional.GetLength(2) / 2;

            var isFind = false;

            // The point stays zero when nothing is found, so callers must check the return value.
            centerPoint = Vector3.zero;

            // Each i scans its full cube, inner cells included, in x, then y, then z order
            // starting from -i. The first non-zero cell met ends every loop through the !isFind
            // conditions.
            for (int i = 0; !isFind && i <= Mathf.Max(centerX, Mathf.Max(centerY, centerZ)); i++)
                for (int jx = -i; !isFind && jx <= i; jx++)
                    for (int jy = -i; !isFind && jy <= i; jy++)
                        for (int jz = -i; !isFind && jz <= i; jz++)
                        {
                            if (centerX + jx < 0 || centerY + jy < 0 || centerZ + jz < 0 ||
                                centerX + jx >= threeDimensional.GetLength(0) ||
                                centerY + jy >= threeDimensional.GetLength(1) ||
                                centerZ + jz >= threeDimensional.GetLength(2))
                                continue;

                            if (threeDimensional[centerX + jx, centerY + jy, centerZ + jz] > 0)
                            {
                                centerPoint.x = centerX + jx;
                                centerPoint.y = centerY + jy;
                                centerPoint.z = centerZ + jz;

                                isFind = true;
                                break;
                            }
                        }

            return isFind;
        }
    }
}
