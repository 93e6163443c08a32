/*
 * Holds the status times, proof-of-delivery text and completion type of a work order. The
 * completionType setter throws DataValidationException for any non-null value that is not a
 * defined COMPLETION_TYPE member, using a message built from INVALID_COMPLETION_TYPE_MESSAGE_FMT.
 * The full constructor assigns through that setter, so the check applies there too.
 */
using System;
using LordeVan.MiddleTier.Enums;
using LordeVan.Utilities.General;
using LordeVan.Utilities.General.Exceptions;

namespace LordeVan.MiddleTier.DataAccess.Models
{
    public class WorkOrderStatus : SyradexBase
    {

        public string workOrderId { get; set; }
        public DateTime? arrivalTime { get; set; }
        public DateTime? completedTime { get; set; }
        public DateTime? confirmedTime { get; set; }
        public DateTime? rejectedTime { get; set; }
        public string pod { get; set; }

        private WorkOrderEnums.COMPLETION_TYPE? _completionType;
        public WorkOrderEnums.COMPLETION_TYPE? completionType
        {
            get
            {
                return _completionType;
            }
            set
            {
                // Null passes, so the property may be omitted. A cast value such as
                // (COMPLETION_TYPE)99 fails Enum.IsDefined when no member is defined as 99, and
                // the message then shows '99'.
                if (value != null && !Enum.IsDefined(typeof(WorkOrderEnums.COMPLETION_TYPE), value))
                {
                    throw new DataValidationException(String.Format(INVALID_COMPLETION_TYPE_MESSAGE_FMT, value));
                }
                _completionType = value;

            }
        }


        public string podComments { get; set; }
        public string workOrderZip { get; set; }
        public DateTime? receivedAtDock { get; set; }
        public byte[] rowVersion { get; set; }

        /// <summary>
        /// Built once by a static initializer, so the list of accepted values is fixed for the life
        /// of the process; {0} is left open for the rejected value.
        /// </summary>
        public static readonly string INVALID_COMPLETION_TYPE_MESSAGE_FMT = String.Concat(
            "The provided value: '{0}' is not a valid completion type.  Accepted values are: ",
            EnumUtility.GetDelimitedList<WorkOrderEnums.COMPLETION_TYPE>(", ", false), ", or it can be omitted.");

        public WorkOrderStatus()
        {

        }

        public WorkOrderStatus(string workOrderId, DateTime? arrivalTime, DateTime? completedTime, DateTime? confirmedTime,
            DateTime? rejectedTime, string pod, WorkOrderEnums.COMPLETION_TYPE? completionType, string podComments, DateTime? receivedAtDock)
        {
            this.workOrderId = workOrderId;
            this.arrivalTime = arrivalTime;
            this.completedTime = completedTime;
            this.confirmedTime = confirmedTime;
            this.rejectedTime = rejectedTime;
            this.pod = pod;
            // Assigns through the property rather than the field, so an undefined value throws
            // here and no instance is returned.
            this.completionType = completionType;
            this.podComments = podComments;
            this.receivedAtDock = receivedAtDock;
        }
    }
}
