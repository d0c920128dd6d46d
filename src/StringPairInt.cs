/// <summary>
/// A key with an int: an equipped item and its enhancement level, a skill and its level, or a
/// boss skill and its turn interval. An empty key means "nothing here".
/// </summary>
[System.Serializable]
public class StringPairInt
{
    public string key = string.Empty;

    public int val;

    /// <summary>
    /// True for null or for a null or empty key.
    /// </summary>
    public static bool IsNullOrEmpty(StringPairInt spi)
    {
        return spi == null || string.IsNullOrEmpty(spi.key);
    }
}
