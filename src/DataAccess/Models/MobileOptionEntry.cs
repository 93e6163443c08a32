/*
 * An entry names an option, links a Permission and a default permission id, keeps actual and
 * default values, and lists its choices as MobileOptions.
 */
using System.Collections.Generic;

namespace LordeVan.MiddleTier.DataAccess.Models
{
    public class MobileOptionEntries : List<MobileOptionEntry>
    {
        public MobileOptionEntries() : base()
        {
        }

        public MobileOptionEntries(IEnumerable<MobileOptionEntry> entries) : base(entries)
        {
        }
    }


    public class MobileOptionEntry : SyradexBase
    {
        public MobileOptionEntry()
        {
        }

        public int id { get; set; }
        public string name { get; set; }
        public Permission permission { get; set; }
        public int defaultPermissionId { get; set; }
        public string actualVal { get; set; }
        public string defaultVal { get; set; }
        public MobileOptions mobileOptions { get; set; }

        /// <summary>
        /// MemberwiseClone copies references, so the copy shares the same permission object and
        /// mobileOptions list; changing those through one changes the other.
        /// </summary>
        public MobileOptionEntry ShallowCopy()
        {
            return (MobileOptionEntry)this.MemberwiseClone();
        }
    }
}
