/// <summary>
/// Shared int constants.
/// </summary>
public static class Consts
{
    public const int ZERO = 0;
    public const int ONE = 1;
}
