using LordeVan.MiddleTier.DataAccess.Models;
using System.Collections.Generic;

namespace LordeVan.MiddleTier.NextstopServices
{
    /// <summary>
    /// Note type ids are strings. A bare Get(null, user) or Remove(null, user) fails to compile,
    /// because null fits both the string and the List&lt;string&gt; overload. Cast the null to one
    /// of the two types to choose. Get(user) with no id returns the full collection.
    /// </summary>
    public interface INoteTypeService
    {
        /// <summary>
        /// Get list of all note types
        /// </summary>
        /// <param name="user">requesting user</param>
        /// <returns>collection of note types</returns>
        NoteTypes Get(User user);

        /// <summary>
        /// Get a single note type by id
        /// </summary>
        /// <param name="id">id to retrieve</param>
        /// <param name="user">requesting user</param>
        /// <returns>the note type</returns>
        NoteType Get(string id, User user);

        /// <summary>
        /// Get a collection of note types for a list of ids
        /// </summary>
        /// <param name="ids">list of ids to retrieve</param>
        /// <param name="user">requesting user</param>
        /// <returns>collection of note types</returns>
        NoteTypes Get(List<string> ids, User user);

        /// <summary>
        /// Add a note type
        /// </summary>
        /// <param name="noteType">note type to add</param>
        /// <param name="user">requesting user</param>
        /// <returns>id of note added</returns>
        string Create(NoteType noteType, User user);

        /// <summary>
        /// Edit/Update an existing note type
        /// </summary>
        /// <param name="noteType">note type to update</param>
        /// <param name="user">requesting user</param>
        /// <param name="skipRowVersionCheck">set to true to skip row version check</param>
        void Edit(NoteType noteType, User user, bool skipRowVersionCheck = false);

        /// <summary>
        /// Remove a note type from a specific id
        /// </summary>
        /// <param name="id">id to remove</param>
        /// <param name="user">requesting user</param>
        /// <returns>1</returns>
        int Remove(string id, User user);

        /// <summary>
        /// Remove note types from a collection of ids
        /// </summary>
        /// <param name="ids">list of ids to remove</param>
        /// <param name="user">requesting user</param>
        /// <returns>count removed</returns>
        int Remove(List<string> ids, User user);
    }
}
