using UnityEngine;

/// <summary>
/// The game's Prefabs/MyCube as a blank placeholder, laid out as Loader3D and
/// VoxCubeItem.Initialize need: a root with a Collider and the children Cube, save_cube,
/// video_cube and Loupe, each with a mesh of 24 vertices and 24 uv, as Unity's cube is laid out.
/// </summary>
public static class MyCubePrefab
{
    public static GameObject Create()
    {
        var root = new GameObject("MyCube");
        root.AddComponent<Collider>();
        var material = new Material();
        foreach (var name in new[] { "Cube", "save_cube", "video_cube", "Loupe" })
        {
            var child = new GameObject(name);
            child.transform.SetParent(root.transform);
            child.AddComponent<MeshFilter>().mesh = new Mesh { vertices = new Vector3[24], uv = new Vector2[24] };
            child.AddComponent<MeshRenderer>().sharedMaterial = material;
        }
        return root;
    }
}
