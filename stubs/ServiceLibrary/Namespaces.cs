// Stand-in for namespaces of other assemblies of the graphics driver package that the program
// imports but takes nothing from (ServiceLibrary.MsgDispatcher, GfxUIEL, GfxMetroLib.HelperClasses,
// GfxSrvcWin8). Each holds one empty internal class, the least a namespace needs to exist.
namespace ServiceLibrary.MsgDispatcher
{
    internal static class Placeholder { }
}

namespace GfxUIEL
{
    internal static class Placeholder { }
}

namespace GfxMetroLib.HelperClasses
{
    internal static class Placeholder { }
}

namespace GfxSrvcWin8
{
    internal static class Placeholder { }
}
