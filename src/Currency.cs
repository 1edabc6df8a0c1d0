/// <summary>
/// Player currencies; CurrencyManager treats any value but GOLD, even NONE, as cake.
/// </summary>
public enum Currency
{
    NONE,
    GOLD,
    CAKE
}
