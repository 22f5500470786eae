/*
 * Enumerations that choose a Digger edit's operation, brush shape and terrain material type;
 * ModificationParameters carries the first two.
 */
using UnityEngine;

namespace Digger
{
    public enum ActionType
    {
        Dig,
        Add,
        Paint,
        Reset,
        Smooth,
        BETA_Sharpen
    }

    public enum BrushType
    {
        Sphere,
        HalfSphere,
        RoundedCube,
        Stalagmite
    }

    public enum TerrainMaterialType
    {
        Standard,
        HDRP,
        LWRP,
        URP,
        CTS,
        MicroSplat
    }
}
