namespace LordeVan.MiddleTier.NextstopServices
{
    /// <summary>
    /// Both inputs and the result are strings, so parsing the date and postal code, and the form of
    /// the returned text, are left to the implementation and its callers.
    /// </summary>
    public interface IOrderService
    {
        /// <summary>
        /// Test is the DateTime is greater than the time setting (if exist)
        /// </summary>
        /// <param name="datetime">PU or DL datetime of an Order</param>
        /// <param name="postalcode">Postal Code of either PU or DL of an Order </param>
        /// <returns>True or false is the DateTime is greater than the time setting</returns>
        string IsDateValid(string datetime, string postalcode);
    }
}
