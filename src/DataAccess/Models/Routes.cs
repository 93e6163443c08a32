/*
 * A collection of Route items, created empty or filled from any sequence through the SyradexList
 * base constructors.
 */
using LordeVan.MiddleTier.Enums;
using LordeVan.MiddleTier.Utilities.Attributes;
using LordeVan.MiddleTier.Utilities;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace LordeVan.MiddleTier.DataAccess.Models {
    public class Routes : SyradexList<Route> {

        #region Constructors

        public Routes() : base() { }

        public Routes(IEnumerable<Route> routes) : base(routes) { }

        #endregion
    }
}
