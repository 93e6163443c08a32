using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using LordeVan.MiddleTier.NextstopServices.PermissionChecks;
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Utilities;
using LordeVan.Utilities;
using LordeVan.Utilities.General;
using LordeVan.Utilities.General.Interfaces;
using LordeVan.Utilities.General.Extensions;
using System.Data;
using LordeVan.MiddleTier.BusinessLogic;
using System.Data.SqlClient;
using LordeVan.Utilities.Database;
using LordeVan.Utilities.General.Exceptions;
using LordeVan.MiddleTier.Enums;

namespace LordeVan.MiddleTier.NextstopServices
{
    /// <summary>
    /// Stores, reads and deletes signatures attached to either an on-demand order or a route stop,
    /// after checking the user's access to the parent record.
    /// </summary>
    public class SignatureService : ISignatureService
    {
        private readonly IdbUtility db;

        private const string SP_UPLOAD_SIGNATURE = "spWS_InsertUpdateSignature";
        private const string SP_GET_SIGNATURE = "spWS_GetSignature";
        private const string SP_DELETE_SIGNATURE = "spWS_DeleteSignature";

        public const string NULL_SIGNATURE_ERROR = "The signature object cannot be null";

        /// <summary>
        /// Builds the database utility from the configured connection string.
        /// </summary>
        public SignatureService() : this(new dbUtility(BusinessLogicHelperMethods.GetConnectionString()))
        {
        }

        /// <summary>
        /// This constructor exists to support unit testing using a mock db.
        /// </summary>
        /// <param name="db"></param>
        public SignatureService(IdbUtility db)
        {
            this.db = db;
        }

        /// <summary>
        /// This method is used to upload a signature to the database. The signature record will be either inserted or updated
        /// depending on whether the record already exists. A null signature object is rejected.
        /// </summary>
        /// <param name="signature">This is the signature object containing the signature information being uploaded to the database</param>
        /// <param name="user">The user performing the upload signature action</param>
        public void UpsertSignature(Signature signature, User user)
        {
            if (signature == null)
                throw new NoNullAllowedException(NULL_SIGNATURE_ERROR);
            string svgString;
            byte[] svgBytes;


            // Access is checked before the property validation below. For route stops the decimal
            // id is cast to int, which drops any fraction and throws OverflowException when the id
            // is outside the int range.
            if (signature.type == TopLevelEnums.TYPE_SELECTOR.ON_DEMAND)
                UserAccessChecks.UserCanUpdateOrder(signature.parentId, user);
            else
                UserAccessChecks.UserCanUpdateRouteStop((int)signature.parentId, user);

            ValidationUtility.ValidatePropertyNonNull(signature.type, "type");
            ValidationUtility.ValidatePropertyNonNull(signature.fileType, "fileType");
            if (signature.fileType != FileEnums.SIGNATURE_FILE_TYPE.PNG && signature.fileType != FileEnums.SIGNATURE_FILE_TYPE.SVG)
            {
                throw new DataValidationException($"Invalid fileType: {signature.fileType.ToString()}");
            }
            ValidationUtility.ValidatePropertyNonNull(signature.base64EncodedSignature, "base64EncodedSignature");

            // Convert.FromBase64String throws FormatException on input that is not valid base64,
            // so nothing reaches the database in that case.
            svgBytes = Convert.FromBase64String(signature.base64EncodedSignature);
            //Convert the image into Scaleable Vector Graphics so it can be resized for our signature box. SVG has the bonus of being several order of magnitude smaller in size
            if (signature.fileType == FileEnums.SIGNATURE_FILE_TYPE.PNG)
            {
                using (ImageUtility iu = new ImageUtility())
                {
                    svgString = iu.PNGtoSVG(svgBytes);
                }
            }
            else
            {
                // SVG uploads are taken as UTF-8 text and stored without conversion.
                svgString = System.Text.Encoding.UTF8.GetString(svgBytes);
            }

            var parameters = new List<Parameter>
            {
                new Parameter("@TYPE", SqlDbType.TinyInt, signature.type),
                new Parameter("@PKID", SqlDbType.Decimal, signature.parentId),
                new Parameter("@SIGNATURE", SqlDbType.VarChar, svgString, -1),
                new Parameter("@Requestor", SqlDbType.VarChar, user.GetCreatedByUpdatedByString(), 50)
            };

            db.FetchSP(SP_UPLOAD_SIGNATURE, parameters);
        }

        /// <summary>
        /// This method is used to get the signatures associated with a list of parentPkid and type. A signature cannot exist without an existing
        /// parent. If the parentPkid do not have any signatures associated then an empty list will be returned by this method.
        /// </summary>
        /// <param name="type">This enum dictates the type of the signature, if this a RouteStop or a OnDemand signature</param>
        /// <param name="parentPkids">The list of parentPkids to find the signatures related to</param>
        /// <param name="user">The user perfoming the get request</param>
        /// <returns></returns>
        public List<Signature> GetSignatures(TopLevelEnums.TYPE_SELECTOR type, List<decimal> parentPkids, User user)
        {
            ValidationUtility.ValidateArgumentNonNull(parentPkids, "parentPkids");

            // An empty list returns at once, with no access checks and no database call.
            if (parentPkids.Count == 0)
                return new List<Signature>();

            // Duplicates are removed so each parent is access-checked once and appears only once
            // in the table parameter.
            parentPkids = parentPkids.Distinct().ToList();
            bool onDemand = type == TopLevelEnums.TYPE_SELECTOR.ON_DEMAND;

            // Every id must pass its read check before anything is fetched, so one denied id fails
            // the whole request.
            if (onDemand)
            {
                foreach (var pkid in parentPkids)
                {
                    UserAccessChecks.UserCanReadOrder(pkid, user);
                }
            }
            else
            {
                foreach (var pkid in parentPkids)
                {
                    UserAccessChecks.UserCanReadRouteStop((int)pkid, user);
                }
            }

            var signatures = new List<Signature>();

            var parameters = new List<Parameter>
            {
                new Parameter("@TYPE", SqlDbType.TinyInt, (byte)type),
            };

            // The ids are sent together as one table-valued parameter with a single "ID" column,
            // so the database is called only once for the whole list.
            var keys = DataTableUtility.ListToDataTable(parentPkids, "ID");
            parameters.Add(new Parameter("@PKID", SqlDbType.Structured, keys));

            var ds = db.FetchSP(SP_GET_SIGNATURE, parameters);
            foreach (DataRow row in ds.GetFirstTable().Rows)
            {
                signatures.Add(GetSignaturefromDbRow(row));
            }

            return signatures;
        }

        /// <summary>
        /// This methods retrieves or fetches one signature for a parentPkid. A signature cannot exist without an existing signature parent. If
        /// the parenPkid does not have any signatures associated then NULL will be return.
        /// </summary>
        /// <param name="type">This enum dictates the type of the signature, if this a RouteStop or a OnDemand signature</param>
        /// <param name="parentPkid">The parenPkid to retrieve a signature for</param>
        /// <param name="user">The user performing the fetching</param>
        /// <returns></returns>
        public Signature GetSignature(TopLevelEnums.TYPE_SELECTOR type, decimal? parentPkid, User user)
        {
            if (parentPkid == null)
                return null;
            // FirstOrDefault yields null when the parent has no signature.
            return GetSignatures(type, new List<decimal> { parentPkid.Value }, user).FirstOrDefault();
        }

        /// <summary>
        /// This method removes a signature for a given parentId. A signature cannot exist without a parent it is trying to remove process signatures for
        /// if that parent was unable to be found return 0 rows suceesfully deleted.
        /// </summary>
        /// <param name="parentPkid">This is the parentPkid that the signature is been deleted against</param>
        /// <param name="type">The type of signature that is been deleted</param>
        /// <param name="user">The user performing the delete request</param>
        /// <returns>Returns the number of rows deleted</returns>
        public int RemoveSignature(decimal? parentPkid, TopLevelEnums.TYPE_SELECTOR type, User user)
        {
            var onDemand = type == TopLevelEnums.TYPE_SELECTOR.ON_DEMAND;

            if (onDemand)
                UserAccessChecks.UserCanUpdateOrder(parentPkid, user);
            else
                UserAccessChecks.UserCanUpdateRouteStop((int)parentPkid.Value, user);

            var parameters = new List<SqlParameter>();

            parameters.Add(SqlParameterHelper.createSqlParameter("PKID", SqlDbType.Decimal, parentPkid, 19, 2));
            parameters.Add(SqlParameterHelper.createSqlParameter("Type", SqlDbType.TinyInt, type));

            //output parameters
            SqlParameter rowCount = SqlParameterHelper.createSqlParameter("@RowCount", SqlDbType.Int, ParameterDirection.Output);
            parameters.Add(rowCount);

            this.db.FetchSP(SP_DELETE_SIGNATURE, parameters);
            // The output parameter is only filled once the procedure has run, so it must be read
            // after FetchSP.
            return (int)rowCount.Value;
        }

        /// <summary>
        /// Maps one result row to a Signature; expects "pkid" as decimal and "type" as byte.
        /// </summary>
        private Signature GetSignaturefromDbRow(DataRow row)
        {
            var signature = new Signature();
            signature.parentId = ((decimal)row["pkid"]);
            signature.type = EnumUtility.GetByIndex<TopLevelEnums.TYPE_SELECTOR>(((byte)row["type"]));
            // The stored value is SVG text, so this always returns base64 of its UTF-8 bytes, even
            // for a signature uploaded as PNG. A database null comes back as a null signature
            // string.
            signature.base64EncodedSignature = row["signature"] is DBNull ? null : Convert.ToBase64String(Encoding.UTF8.GetBytes(((string)row["signature"])));
            return signature;
        }
    }
}
