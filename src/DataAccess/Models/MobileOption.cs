/*
 * A selectable mobile option with a description, a value, a regular-expression string and a SQL
 * query string; MobileOptions is a list of them. These classes only carry regEx and sqlQuery as
 * text.
 */
using System.Collections.Generic;

namespace LordeVan.MiddleTier.DataAccess.Models
{
    public class MobileOptions : List<MobileOption>
    {
        public MobileOptions() : base()
        {
        }

        public MobileOptions(IEnumerable<MobileOption> options) : base(options)
        {
        }
    }


    public class MobileOption : SyradexBase
    {
        public MobileOption()
        {
        }

        public int id { get; set; }
        public string description { get; set; }
        public string value { get; set; }
        public string regEx { get; set; }
        public string sqlQuery { get; set; }
    }
}
