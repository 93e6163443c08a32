// Stands in for the extension forms of SqlParameterHelper's checks in the maker's utility library (not published);
// see LordeVan.Utilities.General.SqlParameterHelper for what they check.
using System.Data.SqlClient;

namespace LordeVan.Utilities.General.Extensions
{
    public static class SqlParameterExtensions
    {
        public static void ValidateSpResult(this SqlParameter spResult, string message)
        {
            SqlParameterHelper.ValidateSpResult(spResult, message);
        }

        public static void ValidateDataSync(this SqlParameter inSync, string message)
        {
            SqlParameterHelper.ValidateDataSync(inSync, message);
        }

        public static int ValidateSpRowsResult(this SqlParameter rowCount, string message)
        {
            return SqlParameterHelper.ValidateSpRowsResult(rowCount, message);
        }
    }
}
