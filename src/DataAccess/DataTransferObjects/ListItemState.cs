/*
 * Declares an internal three-value state for list items, numbered by position as Unchanged 0,
 * Created 1 and Updated 2.
 */
using System.Data.SqlClient;
using System.Web;
using System.Web.UI.WebControls;
using LordeVan.MiddleTier.DataAccess.Cache;
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Enums;
using LordeVan.MiddleTier.Logging.Utilities;

namespace LordeVan.MiddleTier.DataAccess.DataTransferObjects
{
    internal enum ListItemState
    {
        Unchanged,
        Created,
        Updated
    }
}
