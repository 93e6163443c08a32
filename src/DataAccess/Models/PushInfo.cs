/*
 * Stores a push subscription as endpoint, p256dh and auth strings, which are the three parts of a
 * Web Push subscription, along with audit stamps. PushInfos collects them through SyradexList.
 */
using LordeVan.MiddleTier.DataAccess.Models;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace LordeVan.MiddleTier.DataAccess.Models
{
    public class PushInfos : SyradexList<PushInfo>
    {
        public PushInfos() : base() { }
        public PushInfos(IEnumerable<PushInfo> pushInfos) : base(pushInfos) { }
    }

    public class PushInfo : SyradexBase
    {
        public PushInfo() : base() { }
        /// <summary>
        /// Unlike most models, this one has no rowVersion and no attributes, so nothing on the type
        /// limits lengths or marks fields as required.
        /// </summary>
        public int id { get; set; }

        public string endpoint { get; set; }
        public string p256dh { get; set; }
        public string auth { get; set; }

        public string createdBy { get; set; }
        public DateTime? createdWhen { get; set; }

        public string updatedBy { get; set; }
        public DateTime? updatedWhen { get; set; }
    }
}
