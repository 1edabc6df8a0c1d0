/*
 * Short labels for big numbers: 999 stays "999", 1,500 is "1.5K", 25,000 is "25K", 2,340,000 is
 * "2.3M". One decimal at most, cut rather than rounded, so a label never shows more than there is.
 */
public static class NumberAbreviation
{
    static readonly string[] SUFFIXES = { "", "K", "M", "B" };

    public static string Abbreviate(int number)
    {
        long value = number;
        long divisor = 1;
        int suffix = 0;

        while (System.Math.Abs(value / divisor) >= 1000 && suffix < SUFFIXES.Length - 1)
        {
            divisor *= 1000;
            suffix++;
        }

        if (suffix == 0)
        {
            return number.ToString();
        }

        long tenths = value * 10 / divisor;
        string decimals = tenths % 10 != 0 ? "." + System.Math.Abs(tenths % 10) : string.Empty;
        return (tenths / 10) + decimals + SUFFIXES[suffix];
    }
}
