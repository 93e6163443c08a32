/*
 * Declares an internal contract for turning a StatusAlert to and from JSON text; both members are
 * marked obsolete, so any call to them raises a compiler warning.
 */
using System;
using LordeVan.MiddleTier.DAL.ManagerDAL;
using LordeVan.MiddleTier.DataAccess.Cache;
using LordeVan.MiddleTier.Enums;
using LordeVan.MiddleTier.Logging.Utilities;
using LordeVan.MiddleTier.DataAccess.DataTransferObjects;
using DataAnnotationsValidator;
using System.ComponentModel.DataAnnotations;
using System.Web.UI.WebControls;
using ExpressMapper.Extensions;
using Newtonsoft.Json;

namespace LordeVan.MiddleTier.DataAccess.Models
{
    interface IStatusAlert
    {
        [System.Obsolete]
        StatusAlert FromJSON(string json);
        [System.Obsolete]
        string ToJSON();
    }
}
