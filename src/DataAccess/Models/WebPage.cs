/*
 * Models web page entries, each an int id plus a description string, and WebPages as a SyradexList
 * of them. Neither property carries a validation attribute.
 */
using LordeVan.MiddleTier.Utilities;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace LordeVan.MiddleTier.DataAccess.Models
{
    public class WebPages : SyradexList<WebPage>
    {
        public WebPages() : base() { }

        public WebPages(IEnumerable<WebPage> webPages) : base(webPages) { }

    }

    public class WebPage : SyradexBase
    {

        public WebPage() : base() { }

        /// <summary>tblpagecomments.pkid</summary>
        public int id { get; set; }

        /// <summary>tblPageComments.PagePath</summary>
        public string description { get; set; }
    }
}
