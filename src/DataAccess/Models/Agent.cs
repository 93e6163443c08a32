/*
 * Models an agent row, a typed list of agents, and a page wrapper that pairs such a list with a
 * separate total count. Most Agent properties map to columns through Metadata, with StringLength
 * and Range limits checked by DataAnnotations; address and the two id lists are marked excluded,
 * and assignedRouteIds is a plain field with no attributes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using LordeVan.MiddleTier.Utilities;
using LordeVan.MiddleTier.Utilities.Attributes;

namespace LordeVan.MiddleTier.DataAccess.Models
{
    public class Agents : SyradexList<Agent>
    {
        public Agents() { }

        public Agents(IEnumerable<Agent> agents) : base(agents)
        { }
    }

    /// <summary>
    /// totalCount is set independently of agents.Count, so it can report more rows than the list
    /// holds.
    /// </summary>
    public class PaginatedAgents
    {
        public Agents agents { get; set; }
        public int totalCount { get; set; }
    }

    public class Agent : SyradexBase
    {
        /// <summary>
        /// A public field rather than a property, so it carries no attributes and stays null until
        /// a caller assigns a list.
        /// </summary>
        public List<string> assignedRouteIds = null;

        public Agent() { }

        /// <summary>
        /// Initialized to an empty Address, so reading address does not return null unless a caller
        /// sets it to null.
        /// </summary>
        [Metadata(isExcluded = true)]
        public Address address { get; set; } = new Address();

        /// <summary>
        /// Range(0, Int32.MaxValue) rejects negative ids during validation; zero passes.
        /// </summary>
        [Metadata(columnName = "AgentID", tableName = "tblAgent")]
        [Required]
        [Range(0, Int32.MaxValue)]
        public int id { get; set; }

        [Metadata(columnName = "ClassID", fkTableName = "tblAgentClasses", fkColumnName = "ClassID")]
        public int? classId { get; set; }

        [Metadata(columnName = "LastName")]
        [StringLength(50)]
        public string lastName { get; set; }

        [Metadata(columnName = "FirstName")]
        [StringLength(50)]
        public string firstName { get; set; }

        [Metadata(columnName = "BusinessName")]
        [StringLength(50)]
        public string businessName { get; set; }

        [Metadata(columnName = "PagerPhone")]
        [StringLength(50)]
        public string pagerPhone { get; set; }

        [Metadata(columnName = "Email2")]
        [StringLength(50)]
        [Email]
        public string email2 { get; set; }

        [Metadata(columnName = "TaxID")]
        [StringLength(50)]
        public string taxId { get; set; }

        /// <summary>
        /// Nullable enum, so a row can have no status; enumType names the enum type used for this
        /// column.
        /// </summary>
        [Metadata(columnName = "Status", enumType = typeof(AgentEnums.AGENT_STATUS))]
        public AgentEnums.AGENT_STATUS? status { get; set; }

        [Metadata(columnName = "InsCompany")]
        [StringLength(50)]
        public string insCompany { get; set; }

        [Metadata(columnName = "InsPolicy")]
        [StringLength(50)]
        public string insPolicy { get; set; }

        [Metadata(columnName = "InsAgent")]
        [StringLength(50)]
        public string insAgent { get; set; }

        [Metadata(columnName = "InsPhone")]
        [StringLength(50)]
        public string insPhone { get; set; }

        [Metadata(columnName = "InsExpires")]
        public System.DateTime? insExpires { get; set; }

        [Metadata(columnName = "TerminationDate")]
        public System.DateTime? terminationDate { get; set; }

        [Metadata(columnName = "TerminationReason")]
        [StringLength(50)]
        public string terminationReason { get; set; }

        [Metadata(columnName = "EligibleForRehire")]
        public bool? eligibleForRehire { get; set; }

        [Metadata(columnName = "ContractBeginDate")]
        public System.DateTime? contractBeginDate { get; set; }

        [Metadata(columnName = "ContractEndDate")]
        public System.DateTime? contractEndDate { get; set; }

        [Metadata(columnName = "LastContractReview")]
        public System.DateTime? lastContractReview { get; set; }

        [Metadata(columnName = "NextContractReview")]
        public System.DateTime? nextContractReview { get; set; }

        /// <summary>
        /// settlementDeductionsIds and associatedWorkersIds are excluded and not initialized, so
        /// they are null until assigned.
        /// </summary>
        [Metadata(isExcluded = true)]
        public List<int> settlementDeductionsIds { get; set; }

        /// <summary>
        /// The audit fields carry no Metadata; createdWhen and updatedWhen are nullable and
        /// rowVersion is a raw byte array.
        /// </summary>
        [StringLength(50)]
        public string createdBy { get; set; }
        public DateTime? createdWhen { get; set; }
        [StringLength(50)]
        public string updatedBy { get; set; }
        public DateTime? updatedWhen { get; set; }
        public byte[] rowVersion { get; set; }

        [Metadata(isExcluded = true)]
        public List<int> associatedWorkersIds { get; set; }
    }
}
