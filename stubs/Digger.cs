// Stand-in for the Digger terrain package: the outside types and namespaces that src/Digger uses.
namespace Digger
{
    public struct Vector3i { }
}

