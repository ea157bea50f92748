// Stand-in for UnityEngine.HostData, a legacy master-server game entry. The lobby scripts only keep (empty)
// lists of them; the match list comes from Photon.
namespace UnityEngine
{
    public sealed class HostData
    {
    }
}
