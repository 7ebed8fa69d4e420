/*
 * Names the six faces of a cube that can have neighbours.
 */
namespace VoxDLL
{
    public enum NeighborDirections : byte
    {
        Front,
        Back,
        Left,
        Right,
        Top,
        Bottom
    }
}
