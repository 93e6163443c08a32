namespace LordeVan.MiddleTier.DataAccess.Models
{
  using LordeVan.MiddleTier.Utilities;
  using System.Collections.Generic;
  using System.ComponentModel.DataAnnotations;

  /// <summary>
  /// A collection of <see cref="QueryGroup"/> "queryGroup" objects.
  /// </summary>
  public class QueryGroups : SyradexList<QueryGroup>
  {
    public QueryGroups() { }
    public QueryGroups(IEnumerable<QueryGroup> queryGroups) : base(queryGroups) { }
  }

  /// <summary>
  /// A paginated collection of <see cref="QueryGroup"/> "queryGroup" objects.
  /// </summary>
  public class PaginatedQueryGroups
  {
    /// <summary>
    /// Set separately from queryGroups, so it can exceed queryGroups.Count when only one page of
    /// groups is loaded.
    /// </summary>
    public int totalCount { get; set; }
    public QueryGroups queryGroups { get; set; } = new QueryGroups();
  }

  /// <summary>
  /// A grouping that can apply to one or more queries.
  /// </summary>
  public class QueryGroup : SyradexBase
  {
    /// <summary>
    /// The ID of the group this group falls under.
    /// </summary>
    [Metadata(columnName = "ChildOf")]
    public int? childOf { get; set; } = 0;

    /// <summary>
    /// The unique ID of the query group.
    /// </summary>
    [Metadata(columnName = "GroupID", tableName = "tblQueryGroups")]
    [Required]
    public int id { get; set; }

    /// <summary>
    /// The description of the query group.
    /// </summary>
    [Metadata(columnName = "Description")]
    [StringLength(50)]
    public string description { get; set; }

    /// <summary>
    /// New groups start active unless the caller sets this to false. Note that childOf also
    /// defaults to 0 rather than null.
    /// </summary>
    [Metadata(columnName = "IsActive")]
    [Required]
    public bool isActive { get; set; } = true;

    /// <summary>
    /// Compare by content: two arrays holding the same bytes are still different references.
    /// </summary>
    public byte[] rowVersion
    {
      get;
      set;
    }
  }
}
