// Stand-in for Unity's Light and AudioListener: components with no settings; nothing is lit or heard.
namespace UnityEngine
{
    public sealed class Light : Behaviour
    {
    }

    public sealed class AudioListener : Behaviour
    {
    }
}
