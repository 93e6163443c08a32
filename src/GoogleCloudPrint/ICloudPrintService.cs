using LordeVan.MiddleTier.DataAccess.Models;
using System.Collections.Generic;

namespace LordeVan.MiddleTier.GoogleCloudPrint
{
    /// <summary>This is an interface for calls to Cloud Print API.</summary>
    /// <see href="https://developers.google.com/cloud-print/docs/appInterfaces"/>
    public interface ICloudPrintService
    {
        /// <summary>This method return all printers that are available for that account.</summary>
        /// <param name="name">This is a search string for a printer. Can be null.</param>
        /// <param name="user">This is used to log who called this method.</param>
        /// <returns>A list of available printers for the specified user.</returns>
        List<Printer> SearchByName(string name, User user);

        /// <summary>This returns a specific printer.</summary>
        /// <remarks>This method is implicitly used to check if the printer exists.</remarks>
        /// <param name="id">The id of the printer to return.</param>
        /// <param name="user">This is used to log who called this method.</param>
        /// <returns>The specified printer.</returns>
        Printer GetPrinter(string id, User user);
        
        /// <summary>This method submits a print job to the specified printer.</summary>
        /// <remarks>The print ticket has the instructions on the particulars of the print job.</remarks>
        /// <param name="printerId">The id of the printer.</param>
        /// <param name="jobTitle">The title to set the print job for tracking purposes.</param>
        /// <param name="ticket">The printer instructions.</param>
        /// <param name="file">The document to print.</param>
        /// <param name="user">This is used to log who called this method.</param>
        /// <returns>Returns true if successful; otherwise false.</returns>
        bool SubmitPrintJob(string printerId, string jobTitle, PrintTicket ticket, byte[] file, User user);
    }
}
