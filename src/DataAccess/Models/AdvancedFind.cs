/*
 * Defines the shared find fields (decimal version, definition text, description and status enum),
 * a find entry that adds a maxRows limit, and its list type.
 */
namespace LordeVan.MiddleTier.DataAccess.Models
{
  using LordeVan.MiddleTier.Enums;
  using System.Collections.Generic;

  public class AdvancedFinds : List<AdvancedFind>
  {
    public AdvancedFinds() { }
    public AdvancedFinds(IEnumerable<AdvancedFind> finds) : base(finds) { }
  }

  public class AdvancedFindBase
  {
    public decimal syradexVersion { get; set; }
    public string definition { get; set; }
    public string description { get; set; }
    public AdvancedFindEnums.VERSION_STATUS status { get; set; }
  }

  public class AdvancedFind : AdvancedFindBase
  {
    public int maxRows { get; set; }
  }
}
