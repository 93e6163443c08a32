/*
 * Models a task row of tblTasks plus a SyradexList-based Tasks collection. A task has a TaskEnums
 * type, a decimal action id, due and completion dates with comments, a creator, a name, an
 * assignee and an optional reminder. DataAnnotations set the validation limits and the Metadata
 * attributes set the column names.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using LordeVan.MiddleTier.DataAccess.Repository;
using LordeVan.MiddleTier.Utilities;
using LordeVan.MiddleTier.Utilities.Attributes;

namespace LordeVan.MiddleTier.DataAccess.Models
{
    public class Tasks : SyradexList<Task>
    {
        public Tasks()
        {
        }

        public Tasks(IEnumerable<Task> tasks) : base(tasks)
        {
        }
    }

    public class Task : SyradexBase
    {
        public Task()
        {
        }

        [Metadata(columnName = "PKID", tableName = "tblTasks")]
        [Required]
        public int id { get; set; }

        [Metadata(columnName = "TaskType", enumType = typeof(TaskEnums.TASK_TYPE))]
        [Required]
        public TaskEnums.TASK_TYPE taskType { get; set; }

        /// <summary>
        /// Tagged with precision 19 and scale 2; because it is a decimal value type, Required never
        /// fails on it.
        /// </summary>
        [Metadata(columnName = "ActionID")]
        [Required]
        [PrecisionAndScale(19, 2)]
        public decimal actionId { get; set; }

        [Metadata(columnName = "DueDate")]
        public DateTime? dueDate { get; set; }

        /// <summary>
        /// Required without AllowEmptyStrings rejects both null and an empty string, and
        /// StringLength caps the text at 2000 characters.
        /// </summary>
        [Metadata(columnName = "ToDoComments")]
        [StringLength(2000)]
        [Required]
        public string toDoComments { get; set; }

        /// <summary>
        /// completionDate, completedBy and completionComments carry no Required, so all three may
        /// stay null.
        /// </summary>
        [Metadata(columnName = "CompletionDate")]
        public DateTime? completionDate { get; set; }

        [Metadata(columnName = "CompletedBy")]
        [StringLength(100)]
        public string completedBy { get; set; }

        [Metadata(columnName = "CompletionComments")]
        [StringLength(2000)]
        public string completionComments { get; set; }

        [StringLength(100)]
        public string createdBy { get; set; }

        [Required]
        public DateTime createdWhen { get; set; }

        [Metadata(columnName = "TaskName")]
        [StringLength(50)]
        [Required]
        public string taskName { get; set; }

        [Metadata(columnName = "AssignedTo")]
        [StringLength(50)]
        [Required]
        public string assignedTo { get; set; }

        [Metadata(columnName = "Reminder")]
        public int? reminderMinutes { get; set; }
    }
}
