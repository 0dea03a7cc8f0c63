// Stand-in for VoxelBusters' Cross Platform Native Plugins: GameManager imports the namespace and uses nothing.
namespace VoxelBusters.NativePlugins
{
    internal static class NPBinding { }
}
