/*
 * Custom report entries reuse the AdvancedFindBase fields, add an int procedure type, and come
 * with a list type that copies existing sequences.
 */
namespace LordeVan.MiddleTier.DataAccess.Models
{
  using LordeVan.MiddleTier.Enums;
  using System.Collections.Generic;

  public class AdvancedCustomReports : List<AdvancedCustomReport>
  {
    public AdvancedCustomReports() { }
    public AdvancedCustomReports(IEnumerable<AdvancedCustomReport> customReport) : base(customReport) { }
  }

  public class AdvancedCustomReport : AdvancedFindBase
  {
    public int procedureType { get; set; }
  }
}
