/*
 * Declares deduction item operations: get all, by one id or by an id list, plus insert, update and
 * delete, each taking the acting User last.
 */
using LordeVan.MiddleTier.DataAccess.Models;
using System.Collections.Generic;

namespace LordeVan.MiddleTier.NextstopServices
{
	public interface IDeductionItemService
	{
		DeductionItems GetAllDeductionItems(User user);

		DeductionItem GetDeductionItemById(int id, User user);

		DeductionItems GetDeductionItemsByIds(List<int> idList, User user);

		int InsertDeductionItem(DeductionItem deductionItem, User user);

		/// <summary>
		/// skipRowVersionCheck defaults to false, so the caller must pass true explicitly to change
		/// it.
		/// </summary>
		void UpdateDeductionItem(DeductionItem deductionItem, User user, bool skipRowVersionCheck = false);

		int DeleteDeductionItem(int id, User user);

		int DeleteDeductionItemsByIds(List<int> idList, User user);
	}
}
