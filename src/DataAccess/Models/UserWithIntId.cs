/*
 * Two abstract User bases, where one serves both id accessors from intID and the other from strID.
 */
namespace LordeVan.MiddleTier.DataAccess.Models
{
    public abstract class UserWithIntId : User
    {
        public override string GetIdAsString() => intID.ToString();

        public override int GetIdAsInt() => intID;
    }

    public abstract class UserWithStringId : User
    {
        /// <summary>
        /// int.Parse throws FormatException for a non-numeric strID and ArgumentNullException for a
        /// null one.
        /// </summary>
        public override int GetIdAsInt() => int.Parse(strID);

        public override string GetIdAsString() => strID;
    }
}
