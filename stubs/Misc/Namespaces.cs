// Stand-in for namespaces the scripts import but take nothing from (not the real libraries): TRC and DG.Tweening.Plugins.Options.
// Each holds one internal placeholder type, only there so the namespace exists (`using` a namespace without types fails).
namespace TRC
{
    internal static class Placeholder { }
}

namespace DG.Tweening.Plugins.Options
{
    internal static class Placeholder { }
}
