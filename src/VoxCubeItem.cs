/*
 * Represents one voxel as a scene object that starts hidden and is shown by PlaceCube once the
 * container's current palette index matches its own. Four child meshes (main, loupe, save and
 * video) get their vertex UVs and colours rewritten face by face. UpdateRenderForMesh walks the
 * six faces, and SetUvs points each face either at the atlas cell of the neighbour on that side or
 * at a plain spot tinted with this cube's own colour. Neighbour links and CubeContainerPtr must be
 * set before InitRender runs.
 */
using System.Collections.Generic;
using UnityEngine;
using VoxDLL;

/// <summary>
/// Весь рендеринг производится тут на лету, для этого формируем все мэши и текстуры c-s
/// </summary>
[RequireComponent(typeof(Collider))]
public class VoxCubeItem : MonoBehaviour
{
    /// <summary>
    /// Grid coordinates and palette index stay -1 until Initialize or InitWithAllData runs.
    /// </summary>
    [SerializeField] private int m_x = -1;
    [SerializeField] private int m_y = -1;
    [SerializeField] private int m_z = -1;
    [SerializeField] private int m_colorIndex = -1;
    [SerializeField] private Dictionary<NeighborDirections, Neighbor> m_neighbors = new Dictionary<NeighborDirections, Neighbor>();

    /// <summary>
    /// Adjacent cubes as linked by the loader: Top and Bottom are ±y, Front and Back are ±z, Right
    /// and Left are ±x. Each is null where the grid cell on that side is empty or outside the grid.
    /// </summary>
    [SerializeField] public VoxCubeItem NeighborTop;
    [SerializeField] public VoxCubeItem NeighborBottom;
    [SerializeField] public VoxCubeItem NeighborFront;
    [SerializeField] public VoxCubeItem NeighborRight;
    [SerializeField] public VoxCubeItem NeighborLeft;
    [SerializeField] public VoxCubeItem NeighborBack;

    [SerializeField] private Collider m_collider;
    [Header("Render")]
    [SerializeField] private Transform m_renderTransform;
    [SerializeField] private MeshFilter m_meshFilter;
    [SerializeField] private MeshRenderer m_meshRendrer;
    [Header("Loupe")]
    [SerializeField] private Transform m_loupeRenderTransform;
    [SerializeField] private MeshFilter m_loupeMeshFilter;
    [SerializeField] private MeshRenderer m_loupeMeshRendrer;
    [Header("Save")]
    [SerializeField] private Transform m_saveRenderTransform;
    [SerializeField] private MeshFilter m_saveMeshFilter;
    [SerializeField] private MeshRenderer m_saveMeshRendrer;
    [Header("Video")]
    [SerializeField] private Transform m_videoRenderTransform;
    [SerializeField] private MeshFilter m_videoMeshFilter;
    [SerializeField] private MeshRenderer m_videoMeshRendrer;
    [SerializeField] private Color m_color;

    public bool IsPlaced => gameObject.activeSelf;
    public int ColorIndex => m_colorIndex;
    public Color Color => m_color;
    public int X => m_x;
    public int Y => m_y;
    public int Z => m_z;
    public Collider Collider => m_collider;
    public Transform RenderTransform => m_renderTransform;
    public MeshRenderer MeshRenderer => m_meshRendrer;
    public MeshFilter MeshFilter => m_meshFilter;

    public Transform LoupeRenderTransform => m_loupeRenderTransform;
    public MeshRenderer LoupeMeshRenderer => m_loupeMeshRendrer;
    public MeshFilter LoupeMeshFilter => m_loupeMeshFilter;

    public Transform SaveRenderTransform => m_saveRenderTransform;
    public MeshRenderer SaveMeshRenderer => m_saveMeshRendrer;
    public MeshFilter SaveMeshFilter => m_saveMeshFilter;

    public Transform VideoRenderTransform => m_videoRenderTransform;
    public MeshRenderer VideoMeshRenderer => m_videoMeshRendrer;
    public MeshFilter VideoMeshFilter => m_videoMeshFilter;

    /// <summary>
    /// Must be assigned before Initialize, which reads the palette through it, and before
    /// PlaceCube, which reads the current colour index.
    /// </summary>
    public VoxCubeContainer CubeContainerPtr { get; set; }

    public void Initialize(Color color, Vector3 posInMatrix)
    {
        m_color = color;
        // Вычисляем на лету прозрачность на основе серости
        m_color.a = m_color.grayscale;
        // IndexOf looks in the filtered palette for the colour as it was passed in, not for the
        // alpha-adjusted copy. A colour that SetPalette removed, such as white, yields -1 and
        // takes the fallback below.
        m_colorIndex = CubeContainerPtr.Palette.IndexOf(color);
        if (m_colorIndex < 0)
        {
            Debug.LogWarning("[VoxCubeItem] color is not found, revert to 1-st" + color.ToString());
            m_colorIndex = 0;
            // The fallback replaces the colour as well as the index, so the cube draws with
            // palette entry 0.
            m_color = CubeContainerPtr.Palette[0];
            m_color.a = m_color.grayscale;
        }
        // Координаты в матрице
        m_x = (int)posInMatrix.x;
        m_y = (int)posInMatrix.y;
        m_z = (int)posInMatrix.z;

        m_collider = GetComponent<Collider>();

        // The prefab must have children named Cube, save_cube, video_cube and Loupe, each with a
        // MeshRenderer and a MeshFilter; Find returns null otherwise and the next line throws.
        m_renderTransform = transform.Find("Cube");
        m_meshRendrer = m_renderTransform.GetComponent<MeshRenderer>();
        m_meshFilter = m_renderTransform.GetComponent<MeshFilter>();

        m_saveRenderTransform = transform.Find("save_cube");
        m_saveMeshRendrer = m_saveRenderTransform.GetComponent<MeshRenderer>();
        m_saveMeshFilter = m_saveRenderTransform.GetComponent<MeshFilter>();

        m_videoRenderTransform = transform.Find("video_cube");
        m_videoMeshRendrer = m_videoRenderTransform.GetComponent<MeshRenderer>();
        m_videoMeshFilter = m_videoRenderTransform.GetComponent<MeshFilter>();

        m_loupeRenderTransform = transform.Find("Loupe");
        m_loupeMeshRendrer = m_loupeRenderTransform.GetComponent<MeshRenderer>();
        m_loupeMeshFilter = m_loupeRenderTransform.GetComponent<MeshFilter>();

        gameObject.tag = "Player";
        gameObject.name = $"VoxCube ({X}, {Y}, {Z})";
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Must run after the neighbours are linked. The main and loupe meshes show neighbour markers,
    /// while the save and video meshes pass isNumbers false, so every one of their faces gets the
    /// plain tinted spot.
    /// </summary>
    public void InitRender()
    {
        if (m_meshFilter != null)
        {
            // MeshFilter.mesh gives this renderer its own mesh instance, so rewriting its UVs and
            // colours does not affect other cubes that share the asset.
            UpdateRenderForMesh(m_meshFilter.mesh);
        }
        if (m_loupeMeshFilter != null)
        {
            UpdateRenderForMesh(m_loupeMeshFilter.mesh);
        }
        if (m_saveMeshFilter != null)
        {
            UpdateRenderForMesh(m_saveMeshFilter.mesh, isNumbers: false);
        }
        if (m_videoMeshFilter != null)
        {
            UpdateRenderForMesh(m_videoMeshFilter.mesh, isNumbers: false);
        }
    }

    /// <summary>
    /// An alternative to Initialize that takes the index, the render objects and all six neighbours
    /// directly instead of searching the children or the palette. It leaves the collider and the
    /// loupe, save and video fields untouched and does not read CubeContainerPtr.
    /// </summary>
    public void InitWithAllData(Color color,
        int colorIndex,
        Vector3 posInMatrix,
        Transform renderTransform,
        MeshRenderer meshRender,
        MeshFilter meshFilter,
        VoxCubeItem neighborTop,
        VoxCubeItem neighborBottom,
        VoxCubeItem neighborFront,
        VoxCubeItem neighborBack,
        VoxCubeItem neighborLeft,
        VoxCubeItem neighborRight)
    {
        m_color = color;
        // Вычисляем на лету прозрачность на основе серости
        m_color.a = m_color.grayscale;
        m_colorIndex = colorIndex;

        // Координаты в матрице
        m_x = (int)posInMatrix.x;
        m_y = (int)posInMatrix.y;
        m_z = (int)posInMatrix.z;

        m_renderTransform = renderTransform;
        m_meshRendrer = meshRender;
        m_meshFilter = meshFilter;

        NeighborTop = neighborTop;
        NeighborBottom = neighborBottom;
        NeighborFront = neighborFront;
        NeighborBack = neighborBack;
        NeighborLeft = neighborLeft;
        NeighborRight = neighborRight;

        gameObject.tag = "Player";
        gameObject.name = $"VoxCube ({X}, {Y}, {Z})";
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Returns false with no change when the cube is already placed or when its index differs from
    /// the container's current one. isForce skips both checks, activates the cube anyway and
    /// returns true even if it was already active.
    /// </summary>
    public bool PlaceCube(bool isForce = false)
    {
        if (IsPlaced || CubeContainerPtr.CurrentColorIndex != ColorIndex)
        {
            if (!isForce)
                return false;
        }
        
        gameObject.SetActive(true);
        
        return true;
    }

    public VoxCubeItem GetNeighborByNormal(Vector3 normal)
    {
        // Subtracting up shifts each axis normal to a fixed offset: (0,0,-1) becomes (0,-1,-1) for
        // Back, and (0,1,0) becomes zero for Top. Unity's Vector3 equality tolerates tiny
        // differences, so near-axis normals match, and any other normal returns null.
        var normalOffset = normal - Vector3.up;

        if (normalOffset == new Vector3(0, -1, -1))
            return NeighborBack;

        if (normalOffset == new Vector3(0, -1, 1))
            return NeighborFront;

        if (normalOffset == new Vector3(0, 0, 0))
            return NeighborTop;

        if (normalOffset == new Vector3(0, -2, 0))
            return NeighborBottom;

        if (normalOffset == new Vector3(-1, -1, 0))
            return NeighborLeft;

        if (normalOffset == new Vector3(1, -1, 0))
            return NeighborRight;

        return null;
    }

    public void SetTransparentColorByOffsetZ(float z)
    {
        // sharedMaterial is the material asset itself, so the value reaches every renderer that
        // uses it, not just this cube.
        m_meshRendrer.sharedMaterial.SetFloat("_Gray", z);
    }

    public void SetHighLightColorByFaceCube(bool isBulb = false)
    {
        if (!isBulb)
            return;

        // Rebuilds the main and loupe faces so that neighbour markers whose index equals the
        // current colour index are scaled to 85 percent. A later InitRender call redraws them
        // unhighlighted.
        UpdateRenderForMesh(m_meshFilter.mesh, isHighlighted: true);
        UpdateRenderForMesh(m_loupeMeshFilter.mesh, isHighlighted: true);
    }

    public void SetEnabledVideoCubes(bool isEnabled, bool isCompleted)
    {
        // When the cube is not completed, the video cube is always shown and isEnabled is ignored.
        if (isCompleted)
        {
            VideoMeshRenderer.gameObject.SetActive(isEnabled);
            return;
        }

        VideoMeshRenderer.gameObject.SetActive(true);
    }

    private void UpdateRenderForMesh(Mesh mesh, bool isNumbers = true, bool isHighlighted = false)
    {
        if (mesh == null)
            return;

        var colors = new Color[mesh.vertices.Length];
        var uvs = mesh.uv;
        // Each call names the four vertices of one face, so the mesh needs at least 24 vertices
        // laid out four per face in this order. Any vertex not named keeps a transparent black
        // colour. A face with no neighbour, or any face when isNumbers is false, takes the plain
        // path.
        SetUvs(uvs, colors, isNumbers ? NeighborBack : null, 6, 7, 10, 11, isHighlighted);
        SetUvs(uvs, colors, isNumbers ? NeighborFront : null, 1, 0, 3, 2, isHighlighted);
        SetUvs(uvs, colors, isNumbers ? NeighborTop : null, 4, 5, 8, 9, isHighlighted);
        SetUvs(uvs, colors, isNumbers ? NeighborBottom : null, 13, 14, 12, 15, isHighlighted);
        SetUvs(uvs, colors, isNumbers ? NeighborRight : null, 23, 20, 22, 21, isHighlighted);
        SetUvs(uvs, colors, isNumbers ? NeighborLeft : null, 19, 16, 18, 17, isHighlighted);
        mesh.uv = uvs;
        mesh.colors = colors;
    }

    /// <summary>
    /// Выставляем координаты текстуры с зеленым квадратиком
    /// </summary>
    private void SetUvs(Vector2[] uv, Color[] colors, VoxCubeItem neighbor, int uv1, int uv2, int uv3, int uv4, bool isHighlighted)
    {
        // With no neighbour, all four corners sample the single point (0.03, 0.03) inside the
        // first atlas cell, and the vertex colour is this cube's own colour with its grayscale
        // alpha.
        if (neighbor == null)
        {
            uv[uv1] = new Vector2(0.03f, 0.03f);
            uv[uv2] = new Vector2(0.03f, 0.03f);
            uv[uv3] = new Vector2(0.03f, 0.03f);
            uv[uv4] = new Vector2(0.03f, 0.03f);
            colors[uv1] = Color;
            colors[uv2] = Color;
            colors[uv3] = Color;
            colors[uv4] = Color;

            return;
        }
        // The atlas is a 5 by 5 grid of cells 0.2 wide, and the +1 keeps palette index 0 off cell
        // 0. For example, neighbour index 6 gives 7, and 7/5 = 1 and 7%5 = 2 give a base of (0.2,
        // 0.4), so the corners are (0.4,0.4), (0.2,0.4), (0.4,0.6) and (0.2,0.6).
        var colorIndex = neighbor.ColorIndex + 1;
        var textureRows = 5;
        var textureColumns = 5;
        var max = Mathf.Max(textureRows, textureColumns);
        var sizeUV = 1.0f / textureRows;
        var theOthersSizeUV = 1.0f / textureColumns;
        var baseMarkerOffset = new Vector2(sizeUV, 0);
        var theOtherBaseMarkerOffset = new Vector2(0, theOthersSizeUV);
        var squareMarkerOffset = new Vector2(sizeUV, theOthersSizeUV);
        var baseMarkerPosition = new Vector2(colorIndex / max * sizeUV, colorIndex % max * theOthersSizeUV);
        uv[uv1] = baseMarkerPosition + baseMarkerOffset;
        uv[uv2] = baseMarkerPosition;
        uv[uv3] = baseMarkerPosition + squareMarkerOffset;
        uv[uv4] = baseMarkerPosition + theOtherBaseMarkerOffset;
        var col = isHighlighted && CubeContainerPtr != null && neighbor.ColorIndex == CubeContainerPtr.CurrentColorIndex ? neighbor.Color * .85f : neighbor.Color;
        // Alpha here is a two-level value: 0 for dark neighbours with grayscale at most 0.5, and 1
        // for lighter ones. This differs from the smooth grayscale alpha used for the cube's own
        // colour.
        if (col.grayscale <= 0.5f)
            col.a = 0.0f;
        else
            col.a = 1.0f;
        colors[uv1] = col;
        colors[uv2] = col;
        colors[uv3] = col;
        colors[uv4] = col;
    }
}
