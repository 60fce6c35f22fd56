// Stand-in for Unity's Light and AudioListener: their settings are kept and read back; nothing is lit or heard.
namespace UnityEngine
{
    public sealed class Light : Behaviour
    {
    }

    public sealed class AudioListener : Behaviour
    {
    }
}
