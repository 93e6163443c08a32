using System;
using LordeVan.MiddleTier.DataAccess;

namespace LordeVan.MiddleTier.BusinessLogic
{
    public static class DateTimeBusinessLogic
    {
        /// <summary>
        /// Return the current date on the SQL Server
        /// </summary>
        public static DateTime? GetSyradexDate()
        {
            try
            {
                return DateTimeRepository.GetSyradexDate();
            }
            catch
            {
                throw;
            }
        }


        /// <summary>
        /// return the amount of hours each timezone is away from GMT-0
        /// </summary>
        public static int GetSYRADEXTimeZoneBias()
        {
            try
            {
                return DateTimeRepository.getSYRADEXTimeZoneBias();
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Returns the SYRADEX bias minus the user's offset. An empty timeZone uses the bias for
        /// both, giving 0. A null timeZone throws at Equals. Example: bias -300 and user offset
        /// -480 give 180.
        /// </summary>
        public static int GetTimeZoneAdjustment(string timeZone)
        {
            try
            {
                int syradexTimeZone = 0;
                int userTimeZone = 0;
                syradexTimeZone = DateTimeRepository.getSYRADEXTimeZoneBias();
                if (!timeZone.Equals(string.Empty))
                    userTimeZone = DateTimeRepository.GetOffsetFromTimeZone(timeZone);
                else
                    userTimeZone = syradexTimeZone;

                return syradexTimeZone - userTimeZone;
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// This function returns a timezone offset based on the given timezone in the form of Greenwich
        //  Mean Time (GMT) shorthand if the Hour Offset from GMT and the abbreviations
        //  for EST, CST, MST, and PST for each timezone.
        //  For example:  GMT-0, EST (GMT-5),CST, MST, PST
        /// </summary>
        public static int GetOffsetFromTimeZone(string timeZone)
        {
            try
            {
                int offset;

                if (timeZone.Equals("(EST)"))
                {
                    offset = -5 * 60;
                }
                else if (timeZone.Equals("(EDT)"))
                {
                    offset = -4 * 60;
                }
                else if (timeZone.Equals("(CST)"))
                {
                    offset = -6 * 60;
                }
                else if (timeZone.Equals("(CDT)"))
                {
                    offset = -5 * 60;
                }
                else if (timeZone.Equals("(MST)"))
                {
                    offset = -7 * 60;
                }
                else if (timeZone.Equals("(MDT)"))
                {
                    offset = -6 * 60;
                }
                else if (timeZone.Equals("(PST)"))
                {
                    offset = -8 * 60;
                }
                else if (timeZone.Equals("(PDT)"))
                {
                    offset = -7 * 60;
                }
                else
                {
                    // Strips "(GMT " and ")" and parses the rest as hours, so "(GMT -3)" gives -3
                    // and then -180. An unparseable string leaves offset at 0, so an unknown zone
                    // is treated as GMT.
                    Int32.TryParse(timeZone.Replace("(GMT ", string.Empty).Replace(")", string.Empty), out offset);
                    offset = offset * 60;
                }

                return offset;
            }
            catch
            {
                throw;
            }
        }


    }
}
