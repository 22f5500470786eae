// Stand-in for the Digger terrain package: the outside types and namespaces that src/Digger uses.
namespace Digger
{
    public struct Vector3i { public int x, y, z; }
}

// Unity.Collections and Unity.Jobs are only named by using directives (IHeightFeeder); a type makes the namespaces exist.
namespace Unity.Collections { internal static class DiggerUsesNamespace { } }
namespace Unity.Jobs { internal static class DiggerUsesNamespace { } }
