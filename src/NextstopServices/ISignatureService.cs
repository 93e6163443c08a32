/*
 * Declares upsert, batch and single lookup, and removal of signatures, each found by a
 * TYPE_SELECTOR and a decimal parent pkid; single lookup and removal accept a nullable pkid.
 */
using System.Collections.Generic;
using LordeVan.MiddleTier.Enums;
using LordeVan.MiddleTier.DataAccess.Models;

namespace LordeVan.MiddleTier.NextstopServices
{
    public interface ISignatureService
    {
        void UpsertSignature(Signature signature, User user);
        List<Signature> GetSignatures(TopLevelEnums.TYPE_SELECTOR type, List<decimal> parentPkids, User user);
        Signature GetSignature(TopLevelEnums.TYPE_SELECTOR type, decimal? parentPkid, User user);
        int RemoveSignature(decimal? parentPkid, TopLevelEnums.TYPE_SELECTOR type, User user);
    }
}
