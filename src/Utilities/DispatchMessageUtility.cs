using System;
using System.Linq;
using LordeVan.Utilities.General;

namespace LordeVan.MiddleTier.Utilities {
    /// <summary>
    /// Entries are separated by ';'. Blank entries are skipped. Any entry that fails a check makes
    /// the whole string invalid.
    /// </summary>
    public static class DispatchMessageUtility {
        /// <summary>
        /// A method for validating the email address
        /// </summary>
        /// <param name="emailAddress">the email addresses as a comma-delimited string</param>
        /// <returns>bool, true if the email addresses are validated here</returns>
        public static bool ValidateEmailAddress( string emailAddress )
        {
            // Whitespace-only input is invalid. A null argument throws here, because Trim runs
            // before the emptiness check.
            if( string.IsNullOrEmpty( emailAddress.Trim() ) )
                return false;

            //split the string
            var emailAddresses = emailAddress.Split( ';' );
            var counter = 0;

            foreach( var email in emailAddresses ) {
                if( email.Trim().Length > 0 ) {
                    //if the last character ends with ';' but it's the last item in the array then it's a valid email chain
                    if( counter == (emailAddresses.Length - 1) && string.IsNullOrEmpty( email ) ) {
                        return true;
                    }

                    var addressSplit = email.Split( '@' );

                    // Each entry needs exactly one '@' with text on both sides.
                    if( addressSplit.Length != 2 || string.IsNullOrEmpty( addressSplit[0] ) || string.IsNullOrEmpty( addressSplit[1] ) )
                        return false;

                    // An entry whose local part is "fax" in any case holds a phone number. After
                    // '-', '(' and ')' are removed it must be numeric and 7, 10 or 11 long. For
                    // example, "FAX@(212)555-0100" becomes "2125550100", which is 10 digits and
                    // passes.
                    if( addressSplit[0].ToUpper().Equals( "FAX" ) ) {
                        addressSplit[1] = addressSplit[1].Replace( "-", string.Empty ).Replace( "(", string.Empty ).Replace( ")", string.Empty );

                        if( !GeneralUtility.IsNumeric( addressSplit[1] ) ) {
                            return false;
                        }

                        switch( addressSplit[1].Length ) {
                            case 7:
                            case 10:
                            case 11:
                                break;
                            default:
                                return false;
                        }
                    }
                    else {
                        var verifyDotSplit = addressSplit[1].Split( '.' );

                        //loop through the second array we created
                        foreach( var split in verifyDotSplit )
                            //Need to make sure the count isn't 0 and there are 2 dot
                            if( split.Length < 1 )
                                return false;

                        if( verifyDotSplit[verifyDotSplit.Length - 1].Length < 2 )
                            return false;

                        if( !addressSplit[1].Contains( "." ) )
                            return false;

                        var addressLeftSplit = addressSplit[0].Split( '.' );

                        //loop through the left portion of the split and make sure there isn't a  "" empty node
                        foreach( var split in addressLeftSplit )
                            if( split.Length < 1 )
                                return false;

                        //array of bad characters we don't want
                        var badCharacters = new char[] { '!', '#', '$', '%', '^', '&', '*', '(', ')', '=', '+', '{', '}', '[', ']', '|', '\\', ':', ';', '\'', '/', '?', '>', ',', '<', ' ' };

                        // The untrimmed entry is checked, so surrounding spaces count as bad
                        // characters. Anything above 'z' (122) is rejected, which includes '~' and
                        // all non-ASCII.
                        foreach( var character in email.ToCharArray() ) {
                            //make sure no one is using any special characters that might mess up the email
                            if( badCharacters.Contains( character ) || character > 122 )
                                return false;
                        }
                    }//if not fax
                }
                counter++;
            }//for each email
            // A string made only of separators or blanks, such as ";;", reaches here and counts as
            // valid.
            return true;
        }
    }
}
