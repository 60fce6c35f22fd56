/// <summary>
/// Random.Range over it excludes MaxValue.
/// </summary>
[System.Serializable]
public struct RangedInt
{
    public int MinValue;
    public int MaxValue;
}
