// Stand-in for the GUI animation asset's namespace, which the game's files import.
namespace GUIAnimator
{
    internal static class Namespace
    {
    }
}
