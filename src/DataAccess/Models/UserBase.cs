/*
 * Adds login attempt and lockout fields to user models, plus a lockout check against a given time.
 */
using System;
using System.ComponentModel.DataAnnotations;
using LordeVan.MiddleTier.DataAccess.Repository;
using LordeVan.MiddleTier.Utilities;

namespace LordeVan.MiddleTier.DataAccess.Models
{
    public abstract class UserBase : SyradexBase
    {
        [Metadata(isExcluded = true)]
        public int? numLoginAttempts { get; set; }

        [Metadata(isExcluded = true)]
        public DateTime? lockoutTime { get; set; }

        /// <summary>
        /// Returns true when lockoutTime is set and no earlier than five minutes before
        /// syradexTime. At 10:00, a lockout at 09:56 counts and one at 09:54 does not.
        /// </summary>
        public bool isLockedOut(DateTime syradexTime)
        {
            return lockoutTime != null && lockoutTime >= syradexTime.AddMinutes(-5);
        }
    }
}
