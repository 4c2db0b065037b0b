// Stand-in for the AndroidX.LocalBroadcastManager.Widget namespace of the binding, which the app imports (nothing in it is
// called): this marker only makes the namespace exist.
namespace AndroidX.LocalBroadcastManager.Widget
{
    internal static class EspacoDeNomes
    {
    }
}
