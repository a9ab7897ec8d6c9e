namespace Spaces.Bank
{
    /// <summary>
    /// Stored in the MoneyType column of a bank record; the values come from the database.
    /// </summary>
    public enum MoneyType
    {
    }

    /// <summary>
    /// Stored in the Action column of a bank record; the values come from the database.
    /// </summary>
    public enum AccountAction
    {
    }
}
