/*
 * Plain serializable holders for a parsed model: the palette, the grid sizes and a byte grid whose
 * non-zero values are 1-based palette positions.
 */
using UnityEngine;

namespace VoxDLL {

    [System.Serializable]
    public class MVMainChunk {
        public MVVoxelChunk voxelChunk;
        public Color[] palatte;

        public int sizeX;
        public int sizeY;
        public int sizeZ;

        public byte[] version;
    }

    [System.Serializable]
    public class MVVoxelChunk {
        public byte[,,] voxels;
        public MVFaceCollection[] faces;

        public int x;
        public int y;
        public int z;

        /// <summary>
        /// The sizes come from the array's dimensions, so voxels must be assigned before they are
        /// read.
        /// </summary>
        public int sizeX {
            get {
                return voxels.GetLength(0);
            }
        }

        public int sizeY {
            get {
                return voxels.GetLength(1);
            }
        }

        public int sizeZ {
            get {
                return voxels.GetLength(2);
            }
        }
    }

}
