/*
 * Declares a serializable 3D grid of colour indices and six axis face directions.
 */
using System;
using UnityEngine;

namespace VoxDLL
{
    [Serializable]
    public struct MVFaceCollection
    {
        public byte[,,] colorIndices;
    }

    public enum MVFaceDir : int
    {
        XPos = 0, XNeg = 1, YPos = 2, YNeg = 3, ZPos = 4, ZNeg = 5
    }
}
