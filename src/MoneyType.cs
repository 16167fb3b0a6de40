// The currency a base upgrade costs.
public enum MoneyType
{
    Coins,
    Crystals,
}
