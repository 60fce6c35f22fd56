/*
 * Component exposing a reactive string key named StringKey.
 */
using AlphaECS;
using AlphaECS.Unity;
using UniRx;

public class TextComponent : ComponentBehaviour
{
    public StringReactiveProperty StringKey;
}
