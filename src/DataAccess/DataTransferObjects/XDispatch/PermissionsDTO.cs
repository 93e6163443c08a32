/*
 * Builds a user's permissions from XML. SetPermissions reads each child of a root Permissions
 * element and sends a few known names, matched in any case, into integer lists or a version
 * string. Every other element becomes a named boolean flag. Lists come from comma-separated text
 * through IntListFromString, which drops entries it cannot parse.
 */
using LordeVan.Utilities.General.Extensions;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Xml.Linq;

namespace LordeVan.MiddleTier.DataAccess.DataTransferObjects.XDispatch
{
    /// <summary>
    /// Class that encapsulates a permission
    /// </summary>
    [Description("Class that encapsulates a permission")]
    [DataContract]
    public class PermissionsDTO
    {
        /// <summary>
        /// Dictionary of permissions
        /// </summary>
        [Description("A dictionary of permissions")]
        [DataMember]
        public Dictionary<string, bool> Permissions { get; private set; }

        /// <summary>
        /// A list of allowed fleets
        /// </summary>
        [Description("A list of allowed fleets")]
        [DataMember]
        public List<int> AllowedFleets { get; set; }

        /// <summary>
        /// A list of custom procedures
        /// </summary>
        [Description("A list of custom procedures")]
        [DataMember]
        public List<int> AllowedCustomProcs { get; set; }

        /// <summary>
        /// A list of allowed business units
        /// </summary>
        [Description("A list of allowed business units")]
        [DataMember]
        public List<int> AllowedBusinessUnits { get; set; }

        /// <summary>
        /// A list of filtered business units
        /// </summary>
        [Description("A list of filtered business units")]
        [DataMember]
        public List<int> FilteredBusinessUnits { get; set; }

        /// <summary>
        /// A list of allowed query groups
        /// </summary>
        [Description("A list of allowed query groups")]
        [DataMember]
        public List<int> AllowedQueryGroups { get; set; }

        /// <summary>
        /// The last run version of a permission
        /// </summary>
        [Description("The last run version of a permission")]
        [DataMember]
        public string LastRunVersion { get; set; }

        public void SetPermissions(string xml)
        {
            // Each call starts a fresh dictionary, so flags from an earlier call are dropped. The
            // lists and LastRunVersion keep their previous values unless the new XML contains the
            // matching element.
            Permissions = new StringKeyDictionary<bool>(true);

            XDocument doc = XDocument.Parse(xml);
            // Only direct children of a root named exactly Permissions are read, because XName
            // matching is case-sensitive. Any other root name leaves every property except the
            // emptied dictionary untouched.
            foreach (XElement perm in doc.Elements("Permissions").Elements())
            {
                // Lower-casing lets the known names match in any case. XName.ToString puts a
                // namespace in braces when one is present, so namespaced elements fall through to
                // the default branch.
                switch(perm.Name.ToString().ToLower())
                {
                    case "allowedfleets":
                        this.AllowedFleets = IntListFromString(perm.Value);
                        break;

                    case "allowedcustomprocs":
                        this.AllowedCustomProcs = IntListFromString(perm.Value);
                        break;

                    case "allowedbusinessunits":
                        this.AllowedBusinessUnits = IntListFromString(perm.Value);
                        break;

                    case "filteredbusinessunits":
                        this.FilteredBusinessUnits = IntListFromString(perm.Value);
                        break;

                    case "allowedquerygroups":
                        this.AllowedQueryGroups = IntListFromString(perm.Value);
                        break;

                    case "lastrunversion":
                        this.LastRunVersion = perm.Value;
                        break;

                    default:
                        bool p = false;

                        // Only "1" or "true", in any case, give true; "yes", "0",
                        // whitespace-padded text and an empty element all give false.
                        switch (perm.Value.ToLower())
                        {
                            case "1":
                                p = true;
                                break;

                            case "true":
                                p = true;
                                break;
                        }

                        // The key keeps the element's original casing. A later element that the
                        // dictionary treats as the same key makes Add throw ArgumentException, and
                        // the rest of the document is not processed.
                        this.Permissions.Add(perm.Name.ToString(), p);
                        break;
                }
            }
        }

        /// <summary>
        /// Parses a string of comma seperated integers and returns a list of integers
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        private List<int> IntListFromString(string input)
        {
            //Split the string
            List<int> list = new List<int>();
            string[] split = input.Split(',');
            foreach(string number in split)
            {
                int num;
                // int.TryParse with default settings accepts surrounding whitespace and a sign. So
                // "3, 7,x,,99999999999" gives [3, 7]: "x", the empty entry and the overflowing
                // number are skipped silently. An empty input gives an empty list.
                if (int.TryParse(number, out num))
                {
                    list.Add(num);
                }
            }
            return list;
        }
    }
}
