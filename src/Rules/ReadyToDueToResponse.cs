/*
 * Carries a computed ready-to or due-to time and an exit flag telling the calling rule to return
 * it immediately.
 */
using System;

namespace LordeVan.MiddleTier.Rules
{
	public class ReadyToDueToResponse
	{
		public DateTime time { get; set; }
		public bool exit { get; set; }

		public ReadyToDueToResponse() { }

		public ReadyToDueToResponse(DateTime readyTo, bool exit = false)
		{
			time = readyTo;
			this.exit = exit;
		}

	}
}
