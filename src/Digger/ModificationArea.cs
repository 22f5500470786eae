/*
 * Holds an edit's integer bounds, whether it needs applying, and the operation's terrain position.
 */
using UnityEngine;

namespace Digger
{
    public struct ModificationArea
    {
        public bool NeedsModification;
        public Vector3i Min;
        public Vector3i Max;
        public Vector3 OperationTerrainPosition;
    };
}
