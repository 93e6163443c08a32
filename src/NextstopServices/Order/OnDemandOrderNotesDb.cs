/*
 * Reads, inserts, updates and deletes order notes by calling stored procedures through one
 * database utility field. Each public method checks the user's access to the note's order: update
 * rights for writes, read rights for reads. Result tables are mapped to note objects by one
 * private helper. Output parameters carry back the new key, deleted row counts and existence and
 * sync flags, which are checked after the call. Update sends the note's row version for a sync
 * check unless the caller asks to skip it.
 */
using LordeVan.Utilities.Database;
using LordeVan.Utilities.General;
using LordeVan.Utilities.General.Interfaces;
using LordeVan.MiddleTier.BusinessLogic;
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.NextstopServices.PermissionChecks;
using LordeVan.MiddleTier.Utilities;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace LordeVan.MiddleTier.NextstopServices.Order
{
    internal class OnDemandOrderNotesDb : IOnDemandOrderNotes
    {
        /// <summary>
        /// Every method runs its stored procedure through this utility; a constructor sets it and
        /// nothing changes it later.
        /// </summary>
        private IdbUtility _syradex;

        private const string SP_SELECT_ORDER_NOTE = "spWS_RetrieveOrderNotesByPkid";
        private const string SP_SELECT_ALL_NOTES_ON_ORDER =  "spWS_RetrieveOrderNotesByOrderId";
        private const string SP_INSERT_ORDER_NOTE = "spWS_InsertOrderNotes";
        private const string SP_UPDATE_ORDER_NOTE = "spWS_UpdateOrderNotes";
        private const string SP_DELETE_ORDER_NOTE = "spWS_DeleteOrderNote";
        private const string SP_DELETE_ALL_NOTES_ON_ORDER = "spWS_DeleteOrderNotesByOrderId";
        /// <summary>
        /// Builds the utility from the connection string given by the business logic helper; the
        /// other constructor takes a ready-made utility instead.
        /// </summary>
        public OnDemandOrderNotesDb()
        {
            this._syradex = new LordeVan.Utilities.General.dbUtility(BusinessLogicHelperMethods.GetConnectionString());
        }
        public OnDemandOrderNotesDb(IdbUtility syradex)
        {
            this._syradex = syradex;
        }
        /// <summary>
        /// The nullable order id is validated and unwrapped before the access check, so a null id
        /// fails before any database call. The procedure reports the number of deleted rows through
        /// the output parameter, and that count is validated with a message naming both the order
        /// and the note.
        /// </summary>
        public int Delete(decimal? orderId, int pkid, User user)
        {
            decimal applicableOrderId = ValidationUtility.GetOrderIdValueOrThrowException(orderId);
            UserAccessChecks.UserCanUpdateOrder(applicableOrderId, user);
            SqlParameter rowCountParam = SqlParameterHelper.createSqlParameter("@RowCount", SqlDbType.Int, ParameterDirection.Output);
            List<SqlParameter> args = new List<SqlParameter>()
            {
                rowCountParam,
                SqlParameterHelper.createSqlParameter("@OrderID", SqlDbType.Decimal, applicableOrderId),
                SqlParameterHelper.createSqlParameter("@NoteID", SqlDbType.Int, pkid),
            };
            this._syradex.FetchSP(SP_DELETE_ORDER_NOTE, args);

            SqlParameterHelper.ValidateSpRowsResult(rowCountParam, string.Format(OnDemandService.ORDER_AND_NOTE_NOT_FOUND_FMT, applicableOrderId, pkid));
            // The cast relies on the output value being an int once validation has passed.
            return (int)rowCountParam.Value;
        }
        /// <summary>
        /// Unlike Delete, this method gets its count from the first cell of the first result row
        /// rather than from an output parameter.
        /// </summary>
        public int DeleteAllOnOrder(decimal? orderId, User user)
        {
            decimal applicableOrderId = ValidationUtility.GetOrderIdValueOrThrowException(orderId);
            UserAccessChecks.UserCanUpdateOrder(orderId, user);
            List<Parameter> args = new List<Parameter>()
            {
                new Parameter("OrderID", SqlDbType.Decimal, applicableOrderId)
            };
            DataSet results = this._syradex.FetchSP(SP_DELETE_ALL_NOTES_ON_ORDER, args);
            // Indexing throws if the procedure returns no table or no row.
            return (int)results.Tables[0].Rows[0][0];
        }
        /// <summary>
        /// Nullable text columns (UpdatedBy, Note, NoteTypeID) become null on DBNull. PKID,
        /// OrderID, UpdatedWhen and IncludeInEmail are cast directly, so a DBNull in any of them
        /// throws InvalidCastException.
        /// </summary>
        private OnDemandOrderNote FromDbRow(DataRow row)
        {
            OnDemandOrderNote note = new OnDemandOrderNote();
            note.id = (int)row["PKID"];
            note.orderId = (decimal)row["OrderID"];
            note.updatedWhen = (DateTime)row["UpdatedWhen"];
            note.updatedBy = row["UpdatedBy"] is DBNull ? null : row["UpdatedBy"].ToString();
            note.note = row["Note"] is DBNull ? null : row["Note"].ToString();
            note.includeInEmail = (bool)row["IncludeInEmail"];
            note.noteTypeId = row["NoteTypeID"] is DBNull ? null : row["NoteTypeID"].ToString();
            // The row version is kept on the note so Update can send it back for the sync check.
            note.rowVersion = row.GetFromDB<byte[]>("RowVersion");
            return note;
        }
        /// <summary>
        /// Access is checked against the order id carried by the note itself. UpdatedBy comes from
        /// the user, not from the note.
        /// </summary>
        public int Insert(OnDemandOrderNote OrderNote, User user)
        {
            UserAccessChecks.UserCanUpdateOrder(OrderNote.orderId, user);
            SqlParameter pkid = SqlParameterHelper.createSqlParameter("PKID", SqlDbType.Int, ParameterDirection.Output);

            List<SqlParameter> args = new List<SqlParameter>()
            {
                pkid,
                SqlParameterHelper.createSqlParameter("UpdatedBy", SqlDbType.VarChar, user.GetCreatedByUpdatedByString(), max: 50),
                SqlParameterHelper.createSqlParameter("OrderID", SqlDbType.Decimal, OrderNote.orderId),
                SqlParameterHelper.createSqlParameter("Note", SqlDbType.VarChar, OrderNote.note, max: 2000),
                SqlParameterHelper.createSqlParameter("IncludeInEmail", SqlDbType.Bit, OrderNote.includeInEmail),
                SqlParameterHelper.createSqlParameter("NoteTypeID", SqlDbType.VarChar, OrderNote.noteTypeId, max: 10),
            };

            this._syradex.FetchSP(SP_INSERT_ORDER_NOTE, args);

            // The procedure fills this output parameter with the new note's key, which becomes the
            // return value.
            return (int)pkid.Value;
        }

        /// <summary>
        /// The access check has to wait until the row is read, because only the row supplies the
        /// order id. A missing note throws EntityDoesNotExistException, and a user without read
        /// rights is stopped before the note is returned.
        /// </summary>
        public OnDemandOrderNote Select(int pkid, User user)
        {
            
            using (DataTable notesDataTable = this._syradex.FetchSP(SP_SELECT_ORDER_NOTE, new List<Parameter> { new Parameter("PKID", SqlDbType.Int, pkid) }).Tables[0])
            {
                if (notesDataTable.Rows.Count > 0)
                {
                    OnDemandOrderNote note = this.FromDbRow(notesDataTable.Rows[0]);
                    UserAccessChecks.UserCanReadOrder(note.orderId, user);
                    return note;
                }
                else
                {
                    throw new LordeVan.Utilities.General.Exceptions.EntityDoesNotExistException(string.Format(OnDemandService.ORDER_NOTE_NOT_FOUND_FMT, pkid));
                }
            }
        }

        /// <summary>
        /// An order with no notes yields an empty collection rather than an exception.
        /// </summary>
        public OnDemandOrderNotes SelectAllOnOrder(decimal? orderId, User user)
        {
            decimal applicableOrderId = ValidationUtility.GetOrderIdValueOrThrowException(orderId);
            UserAccessChecks.UserCanReadOrder(applicableOrderId, user);
            OnDemandOrderNotes notes = new OnDemandOrderNotes();
            List<Parameter> args = new List<Parameter>
            {
                new Parameter("OrderID", SqlDbType.Decimal, applicableOrderId)
            };

            using (DataTable notesDataTable = this._syradex.FetchSP(SP_SELECT_ALL_NOTES_ON_ORDER, args).Tables[0])
            {
                foreach (DataRow row in notesDataTable.Rows)
                {
                    notes.Add(this.FromDbRow(row));
                }
            }
            return notes;
        }

        /// <summary>
        /// The stored row version is compared with the one sent here, and recordInSync reports the
        /// outcome; recordExists reports whether the order and note pair was found.
        /// </summary>
        public void Update(OnDemandOrderNote orderNote, User user, bool skipRowVersionCheck = false)
        {
            UserAccessChecks.UserCanUpdateOrder(orderNote.orderId, user);
            SqlParameter recordExists = SqlParameterHelper.createSqlParameter("RecordExists", SqlDbType.Bit, ParameterDirection.Output);
            SqlParameter recordInSync = SqlParameterHelper.createSqlParameter("RecordInSync", SqlDbType.Bit, ParameterDirection.Output);
            
            List<SqlParameter> args = new List<SqlParameter>()
            {
                SqlParameterHelper.createSqlParameter("PKID", SqlDbType.Int, orderNote.id),
                SqlParameterHelper.createSqlParameter("OrderID", SqlDbType.Decimal, orderNote.orderId),
                SqlParameterHelper.createSqlParameter("Note", SqlDbType.VarChar, orderNote.note, max: 2000),
                SqlParameterHelper.createSqlParameter("UpdatedBy", SqlDbType.VarChar, user.GetCreatedByUpdatedByString(), max: 50),
                SqlParameterHelper.createSqlParameter("IncludeInEmail", SqlDbType.Bit, orderNote.includeInEmail),
                SqlParameterHelper.createSqlParameter("NoteTypeID", SqlDbType.VarChar, orderNote.noteTypeId, max: 10),
                SqlParameterHelper.createSqlParameter("@RowVersion", SqlDbType.Binary, (object)(skipRowVersionCheck ? null :orderNote.rowVersion)),
                recordExists,
                recordInSync,
            };

            _syradex.FetchSP(SP_UPDATE_ORDER_NOTE, args);

            // Existence is validated before sync, so a missing note is reported as not found
            // rather than out of sync.
            SqlParameterHelper.ValidateSpResult(recordExists, string.Format(OnDemandService.ORDER_AND_NOTE_NOT_FOUND_FMT, orderNote.orderId, orderNote.id));
            SqlParameterHelper.ValidateDataSync(recordInSync, string.Format(OnDemandService.ORDER_NOTE_OUT_OF_SYNC_FMT, orderNote.orderId, orderNote.id));
        }
    }
}
