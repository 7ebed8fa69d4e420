using System.IO;
using System.Text;
using UnityEngine;

namespace VoxDLL
{
    /// <summary>
    /// Reads the first model of a MagicaVoxel .vox file. MagicaVoxel's up axis is z and Unity's is
    /// y, so the voxel at MagicaVoxel (x, y, z) lands at voxels[x, z, y].
    /// </summary>
    public static class MVImporter
    {
        /// <summary>
        /// Returns null with an error log if the bytes are no .vox model.
        /// </summary>
        public static MVMainChunk LoadVOXFromData(byte[] data, bool isFillEmpties, bool generateFaces)
        {
            var mainChunk = new MVMainChunk();
            byte[] size = null;
            byte[] xyzi = null;
            byte[] rgba = null;

            try
            {
                var reader = new BinaryReader(new MemoryStream(data));
                if (ReadId(reader) != "VOX ")
                {
                    Debug.LogError("[MVImporter] Not a .vox file");
                    return null;
                }
                mainChunk.version = reader.ReadBytes(4);

                while (reader.BaseStream.Position < reader.BaseStream.Length)
                {
                    var id = ReadId(reader);
                    var contentSize = reader.ReadInt32();
                    var childrenSize = reader.ReadInt32();
                    var content = ReadExactly(reader, contentSize);

                    // The children of MAIN are the model's chunks, so they are read by this same
                    // loop; the children of any other chunk are skipped.
                    if (id != "MAIN")
                        reader.BaseStream.Seek(childrenSize, SeekOrigin.Current);

                    // Only the first model is read.
                    if (id == "SIZE" && size == null)
                        size = content;
                    else if (id == "XYZI" && xyzi == null)
                        xyzi = content;
                    else if (id == "RGBA")
                        rgba = content;
                }

                if (size == null || xyzi == null || rgba == null)
                {
                    Debug.LogError("[MVImporter] SIZE, XYZI or RGBA chunk is missing");
                    return null;
                }

                var sizeReader = new BinaryReader(new MemoryStream(size));
                mainChunk.sizeX = sizeReader.ReadInt32();
                mainChunk.sizeZ = sizeReader.ReadInt32();
                mainChunk.sizeY = sizeReader.ReadInt32();

                var voxels = new byte[mainChunk.sizeX, mainChunk.sizeY, mainChunk.sizeZ];
                var xyziReader = new BinaryReader(new MemoryStream(xyzi));
                for (int i = 0, count = xyziReader.ReadInt32(); i < count; i++)
                {
                    var voxel = ReadExactly(xyziReader, 4);
                    voxels[voxel[0], voxel[2], voxel[1]] = voxel[3];
                }
                mainChunk.voxelChunk = new MVVoxelChunk { voxels = voxels };

                // Entry i is the colour of voxel value i + 1.
                mainChunk.palatte = new Color[256];
                var rgbaReader = new BinaryReader(new MemoryStream(rgba));
                for (int i = 0; i < mainChunk.palatte.Length; i++)
                {
                    var color = ReadExactly(rgbaReader, 4);
                    mainChunk.palatte[i] = new Color32(color[0], color[1], color[2], color[3]);
                }
            }
            catch (EndOfStreamException)
            {
                Debug.LogError("[MVImporter] The .vox file is cut short");
                return null;
            }

            if (isFillEmpties)
                FillEmpties(mainChunk.voxelChunk.voxels);

            if (generateFaces)
                mainChunk.voxelChunk.faces = GenerateFaces(mainChunk.voxelChunk.voxels);

            return mainChunk;
        }

        private static string ReadId(BinaryReader reader)
        {
            return Encoding.ASCII.GetString(ReadExactly(reader, 4));
        }

        private static byte[] ReadExactly(BinaryReader reader, int count)
        {
            var bytes = reader.ReadBytes(count);
            if (bytes.Length < count)
                throw new EndOfStreamException();
            return bytes;
        }

        /// <summary>
        /// Each empty cell that the model encloses takes the value of its x - 1 neighbour. x is the
        /// innermost loop, so that neighbour is the shell or a cell filled just before.
        /// </summary>
        private static void FillEmpties(byte[,,] voxels)
        {
            var validated = VoxHelper.ValidateCubes(voxels);

            for (int z = 0; z < voxels.GetLength(2); z++)
                for (int y = 0; y < voxels.GetLength(1); y++)
                    for (int x = 0; x < voxels.GetLength(0); x++)
                        if (!validated[x, y, z])
                            voxels[x, y, z] = voxels[x - 1, y, z];
        }

        /// <summary>
        /// Each face collection holds a voxel's value where that face of it is exposed, that is where
        /// the next cell in that direction is empty or outside the grid, else 0.
        /// </summary>
        private static MVFaceCollection[] GenerateFaces(byte[,,] voxels)
        {
            // Steps in the order of MVFaceDir: XPos, XNeg, YPos, YNeg, ZPos, ZNeg.
            int[] stepX = { 1, -1, 0, 0, 0, 0 };
            int[] stepY = { 0, 0, 1, -1, 0, 0 };
            int[] stepZ = { 0, 0, 0, 0, 1, -1 };
            int sizeX = voxels.GetLength(0);
            int sizeY = voxels.GetLength(1);
            int sizeZ = voxels.GetLength(2);

            var faces = new MVFaceCollection[6];
            for (int dir = 0; dir < faces.Length; dir++)
            {
                faces[dir].colorIndices = new byte[sizeX, sizeY, sizeZ];

                for (int x = 0; x < sizeX; x++)
                    for (int y = 0; y < sizeY; y++)
                        for (int z = 0; z < sizeZ; z++)
                        {
                            int nx = x + stepX[dir];
                            int ny = y + stepY[dir];
                            int nz = z + stepZ[dir];
                            bool isOutside = nx < 0 || ny < 0 || nz < 0 || nx >= sizeX || ny >= sizeY || nz >= sizeZ;
                            if (isOutside || voxels[nx, ny, nz] == 0)
                                faces[dir].colorIndices[x, y, z] = voxels[x, y, z];
                        }
            }

            return faces;
        }
    }
}
