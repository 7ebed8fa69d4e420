/*
 * Sets the UV coordinates and vertex colours of one four-vertex face of a cube mesh to show a
 * neighbouring cube's colour index. The constructor stores the neighbour and a base colour. Init
 * then picks the face's vertex indices for the given direction and derives a normal and a
 * highlighted tint from the neighbour's colour. UpdateRenderForMesh either resets the face to the
 * base colour or maps it to a tile of a 5×5 texture atlas. It writes back to the mesh only when
 * the cached highlight state changes.
 */
using UnityEngine;

namespace VoxDLL
{
    public class Neighbor
    {
        #region --Language
        /// <summary>
        /// Holds the highlight state last written to the mesh; null means nothing has been written
        /// yet or the face was reset, so the next numbered update always writes.
        /// </summary>
        bool? m_isHighlited;
        #endregion


        #region --Misc Methods
        public Neighbor(VoxCubeItem neighbor, NeighborDirections neighborDirection, Color baseColor)
        {
            m_neighborCube = neighbor;
            m_baseColor = baseColor;
            Init(neighborDirection);
        }
        public void UpdateRenderForMesh(Mesh mesh, int currentColorIndex, bool isNumbers = true, bool isHighlighted = false, bool isForce = false)
        {
            // Without a neighbour, nothing is drawn unless forced, and a forced call takes the
            // reset branch below.
            if (!m_isInited && !isForce) return;

            // The other faces of the mesh keep the colours they already have.
            var colors = mesh.colors;
            // A fresh array is used when the mesh has no per-vertex colours to match its vertices.
            if (colors.Length != mesh.vertices.Length) colors = new Color[mesh.vertices.Length];
            var uv = mesh.uv;
            if (!m_isInited || !isNumbers)
            {
                foreach (var uvIndex in m_uvIndexes)
                {
                    // This point lies in atlas tile 0, which SetUvs never selects because it
                    // offsets ColorIndex by one.
                    uv[uvIndex] = new Vector2(0.03f, 0.03f);
                    colors[uvIndex] = m_baseColor;
                }

                mesh.uv = uv;
                mesh.colors = colors;
                m_isHighlited = null;
                return;
            }

            // The face is highlighted only when the neighbour has the currently selected colour
            // index.
            var newIsHighlited = isHighlighted && m_neighborCube.ColorIndex == currentColorIndex;
            // The mesh is written on the first call, after a reset, and then only when the highlight
            // state changes.
            if (newIsHighlited != m_isHighlited)
            {
                SetUvs(uv, colors, newIsHighlited);
                mesh.uv = uv;
                mesh.colors = colors;
                m_isHighlited = newIsHighlited;
            }
        }
        void Init(NeighborDirections neighborDirection)
        {
            switch (neighborDirection)
            {
                case NeighborDirections.Front:
                    // The order matters because SetUvs assigns the tile corners by position:
                    // right-bottom, origin, far corner, then top.
                    m_uvIndexes = new[]
                    {
                        1,
                        0,
                        3,
                        2,
                    };
                    break;
                case NeighborDirections.Back:
                    m_uvIndexes = new[]
                    {
                        6,
                        7,
                        10,
                        11,
                    };
                    break;
                case NeighborDirections.Right:
                    m_uvIndexes = new[]
                    {
                        23,
                        20,
                        22,
                        21,
                    };
                    break;
                case NeighborDirections.Left:
                    m_uvIndexes = new[]
                    {
                        19,
                        16,
                        18,
                        17,
                    };
                    break;
                case NeighborDirections.Top:
                    m_uvIndexes = new[]
                    {
                        4,
                        5,
                        8,
                        9,
                    };
                    break;
                case NeighborDirections.Bottom:
                    m_uvIndexes = new[]
                    {
                        13,
                        14,
                        12,
                        15,
                    };
                    break;
            }

            // A null neighbour leaves m_isInited false, so later updates skip this face unless
            // forced.
            if (m_neighborCube == null) return;

            m_color = m_neighborCube.Color;
            // Alpha follows brightness, so a grayscale of 0.4 gives alpha 0.28 and 0.6 gives 0.78.
            m_color.a = m_color.grayscale <= 0.5f ? m_color.grayscale * 0.7f : m_color.grayscale * 1.3f;
            // The highlighted tint is the neighbour colour darkened to 80%, with its alpha derived
            // the same way.
            m_highlightedColor = m_neighborCube.Color * 0.8f;
            m_highlightedColor.a = 1;
            m_highlightedColor.a = m_highlightedColor.grayscale <= 0.5f ? m_highlightedColor.grayscale * 0.7f : m_highlightedColor.grayscale * 1.3f;
            m_isInited = true;
        }
        void SetUvs(Vector2[] uv, Color[] colors, bool isHighlighted)
        {
            const int textureRows = 5;
            const int textureColumns = 5;

            int max = Mathf.Max(textureRows, textureColumns);

            var sizeUV = 1f / textureRows;
            var theOthersSizeUV = 1f / textureColumns;

            var baseMarkerOffset = new Vector2(sizeUV, 0.0f);
            var theOtherBaseMarkerOffset = new Vector2(0.0f, theOthersSizeUV);
            var squareMarkerOffset = new Vector2(sizeUV, theOthersSizeUV);

            int colorIndex = m_neighborCube.ColorIndex + 1;

            {
                // Integer division picks the column and the remainder picks the row; for
                // ColorIndex 6, colorIndex 7 gives u = 1/5·0.2 = 0.2 and v = 2·0.2 = 0.4.
                // ColorIndex values 0 to 23 stay inside the 5×5 grid.
                var baseMarkerPosition = new Vector2(colorIndex / max * sizeUV, colorIndex % max * theOthersSizeUV);
                uv[m_uvIndexes[0]] = baseMarkerPosition + baseMarkerOffset;
                uv[m_uvIndexes[1]] = baseMarkerPosition;
                uv[m_uvIndexes[2]] = baseMarkerPosition + squareMarkerOffset;
                uv[m_uvIndexes[3]] = baseMarkerPosition + theOtherBaseMarkerOffset;
                foreach (var item in m_uvIndexes)
                {
                    colors[item] = isHighlighted ? m_highlightedColor : m_color;
                }
            }
        }
        #endregion


        #region --Fields & Properties
        /// <summary>
        /// Colour applied to the face when it is reset or numbers are hidden.
        /// </summary>
        Color m_baseColor;
        Color m_color;
        Color m_highlightedColor;
        VoxCubeItem m_neighborCube;
        /// <summary>
        /// The four mesh vertex indices of this face, in tile-corner order.
        /// </summary>
        int[] m_uvIndexes;
        Neighbor()
        {
        }

        bool m_isInited;
        #endregion
    }
}
