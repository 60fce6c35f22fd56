// Replacement for UniRx.Diagnostics (UniRx): the game imports the namespace but calls none of its operators.
namespace UniRx.Diagnostics
{
    public static class ObservableDebugExtensions { }
}
