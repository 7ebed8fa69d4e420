/*
 * Holds the state of one loaded voxel model: every cube, a filtered palette, the cubes grouped by
 * palette index, a 3D lookup by grid coordinates, and the cube where each separate area begins.
 * The loader fills it in a fixed order: matrix, then palette, then cubes and groups.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class VoxCubeContainer : MonoBehaviour
{
    [SerializeField] private List<VoxCubeItem> m_cubesAll = new List<VoxCubeItem>();

    [SerializeField] private List<Color> m_palette = new List<Color>();

    [SerializeField] private Dictionary<int, List<VoxCubeItem>> m_cubesByColors = new Dictionary<int, List<VoxCubeItem>>();

    [SerializeField] private VoxCubeItem[,,] m_cubesMatrix;

    [SerializeField] private List<VoxCubeItem> m_startedCubes = new List<VoxCubeItem>();

    [SerializeField] private Transform m_pivot;

    public int CurrentColorIndex{ get; set; }
    public List<VoxCubeItem> CubesAll => m_cubesAll;
    public List<Color> Palette { get => m_palette; private set => m_palette = value;}
    public Dictionary<int, List<VoxCubeItem>> CubesByColors => m_cubesByColors;
    public VoxCubeItem[,,] CubesMatrix { get => m_cubesMatrix; private set => m_cubesMatrix = value; }
    public List<VoxCubeItem> StartedCubes => m_startedCubes;

    public Transform Pivot { get => m_pivot; set => m_pivot = value; }

    /// <summary>
    /// Distinct keeps the first copy of each colour, and the removals compare exact values, so a
    /// colour that differs in any channel stays. Removing entries shifts later positions, and cube
    /// colour indices refer to this filtered list.
    /// </summary>
    public void SetPalette(Color[] palette)
    {
        // Убираем дубликаты
        Palette = palette.Distinct().ToList();
        // Удаляем белый
        Palette.Remove(Color.white);
        // Удаляем светло-серый
        Palette.Remove(new Color32(75, 75, 75, 255));
        // Удаляем transparent
        Palette.Remove(new Color32(0, 0, 0, 0));
    }

    /// <summary>
    /// The sizes must match the voxel grid, since cubes are stored and looked up at their own x, y,
    /// z.
    /// </summary>
    public void InitCubeMatrix(int sizeX, int sizeY, int sizeZ)
    {
        CubesMatrix = new VoxCubeItem[sizeX, sizeY, sizeZ];
    }
}
