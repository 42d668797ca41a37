/// <summary>
/// Seat ids of the three players at the table (usable as case labels).
/// </summary>
public static class ConsCtx
{
    public const int P1 = 1;
    public const int P2 = 2;
    public const int P3 = 3;
}
