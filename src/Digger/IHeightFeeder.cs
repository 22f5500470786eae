/*
 * Contract for sampling a height and vertical normal at integer x, z coordinates.
 */
using Unity.Collections;
using UnityEngine;

namespace Digger
{
    public interface IHeightFeeder
    {
        float GetHeight(int x, int z);
        float GetVerticalNormal(int x, int z);
    }
}
