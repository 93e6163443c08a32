// Stands in for LordeVan.Utilities.General.Interfaces.IdbUtility of the maker's utility library (not published).
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace LordeVan.Utilities.General.Interfaces
{
    /// <summary>Runs stored procedures and SQL text and returns their result sets.</summary>
    public interface IdbUtility
    {
        DataSet FetchSP(string storedProcedure);
        DataSet FetchSP(string storedProcedure, List<SqlParameter> parameters);
        DataSet FetchSP(string storedProcedure, List<Parameter> parameters);
        DataSet FetchNonSP(string sql);
        DataSet FetchNonSP(string sql, List<Parameter> parameters);
    }
}
