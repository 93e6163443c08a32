/*
 * A permission id and name, as linked from MobileOptionEntry.permission; the two-argument
 * constructor sets both.
 */
namespace LordeVan.MiddleTier.DataAccess.Models
{
    public class Permission : SyradexBase
    {
        public Permission()
        {
        }

        public Permission(int id, string name)
        {
            this.id = id;
            this.name = name;
        }

        public int id { get; set; }
        public string name { get; set; }
    }
}
