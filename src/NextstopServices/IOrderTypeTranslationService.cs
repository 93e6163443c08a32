using System;
using LordeVan.MiddleTier.Core.Repositories;
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Enums;
using LordeVan.MiddleTier.EnumsMapper;
using LordeVan.MiddleTier.Extensions;
using log4net;

namespace LordeVan.MiddleTier.NextstopServices
{
    /// <summary>
    /// Get takes an order type id and returns all translations for it. Remove takes the id of one
    /// translation. The two ids are not interchangeable. Create returns nothing, and Exists returns
    /// a nullable int that holds the translation id when one is found. So Exists is the way to
    /// learn the id of a translation that matches.
    /// </summary>
    public interface IOrderTypeTranslationService
    {
        /// <summary>
        /// Gets the Order Type Translation for a specific order type id
        /// </summary>
        /// <param name="orderTypeId">The order type id</param>
        /// <param name="user">User</param>
        /// <returns>Order Type Translations</returns>
        OrderTypeTranslations Get(int orderTypeId, User user);

        /// <summary>
        /// Create a order type translation
        /// </summary>
        /// <param name="orderTypeTranslation">order type translation creation request</param>
        /// <param name="user">user</param>
        void Create(OrderTypeTranslation orderTypeTranslation, User user);

        /// <summary>
        /// Deletes the selected order type translations and adds the incoming order type translations
        /// </summary>
        /// <param name="translations">Incoming order type translations</param>
        /// <param name="orderTypeId">Order Type ID</param>
        /// <param name="user">User</param>
        void DelUpsert(OrderTypeTranslations translations, int orderTypeId, User user);

        /// <summary>
        /// Remove an order type translation
        /// </summary>
        /// <param name="id">id to remove</param>
        /// <param name="user">requesting user</param>
        int Remove(int id, User user);

        /// <summary>
        /// Checks if an order type translation already exists
        /// </summary>
        /// <param name="orderTypeTranslation">Order type translation to create</param>
        /// <param name="user">User</param>
        /// <returns>Order Type Translation Id, if found</returns>
        int? Exists(OrderTypeTranslation orderTypeTranslation, User user);
    }
}
