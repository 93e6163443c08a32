namespace LordeVan.MiddleTier.DataAccess.Models
{
    /// <summary>
    /// An WorkerProfile is used to determine what visual modifications to perform in a <see cref="WorkOrder"/> class, which is used to determine which <see cref="WorkOrder"/> records should be displayed in any tabular view.
    /// </summary>
    public class WorkerProfile : SyradexBase
    {
        #region constructors
        /// <summary>
        /// Every flag starts false, which means everything is hidden except items, since hideItems
        /// is also false.
        /// </summary>
        public WorkerProfile() : base() { }
        #endregion constructors

        public bool showPrice { get; set; }
        public bool showDriverSplit { get; set; }
        public bool showPercentOrder { get; set; }
        public bool showAddresses { get; set; }
        public bool showNames { get; set; }
        public bool showBaseAmount { get; set; }
        public bool showTotalsOnly { get; set; }
        public bool hideItems { get; set; }
        public bool showPieces { get; set; }
        public bool showWeight { get; set; }
        public bool showOrderType { get; set; }
        public bool showGroup { get; set; }
        public bool showReference { get; set; }
        public bool showZip { get; set; }

        /// <summary>
        /// Returns a profile that shows everything. All show flags are set to true, and the two
        /// negative flags, showTotalsOnly and hideItems, are set to false. A fresh instance from
        /// the default constructor instead has every flag false.
        /// </summary>
        public static WorkerProfile GetWorkerProfileShowAll()
        {
            return new WorkerProfile
            {
                showTotalsOnly = false,
                showPrice = true,
                showDriverSplit = true,
                showPercentOrder = true,
                showAddresses = true,
                showNames = true,
                showBaseAmount = true,
                hideItems = false,
                showPieces = true,
                showWeight = true,//Shows by default but since it's a disallowed option from get stops, it will never show
                showOrderType = true,
                showGroup = true,
                showReference = true,
                showZip = true
            };
        }
    }
}
