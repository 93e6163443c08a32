/*
 * Reports the file version and assembly version of several assemblies: the executing one, the
 * assemblies that contain three referenced types, and one the caller passes in. Each getter builds
 * its result through GetVersionInfo on the first call and stores it in a static field, so every
 * later call on any instance returns that same object.
 */
using System.Diagnostics;
using LordeVan.MiddleTier.DataAccess.Models;
using System.Reflection;
using System.ServiceModel.Web;
using System.Web;
using System.Web.ApplicationServices;
using LordeVan.Utilities;
using LordeVan.Utilities.General;

namespace LordeVan.MiddleTier.NextstopServices
{
    public class VersionService : IVersionService
    {
        /// <summary>
        /// Each field stays null until its getter first runs and is never reset afterwards.
        /// </summary>
        private static VersionInfoItem _xdVersion;
        private static VersionInfoItem _utilVersion;
        private static VersionInfoItem _generalVersion;
        private static VersionInfoItem _middleTierVersion;
        private static VersionInfoItem _webServiceVersion;
        
        /// <summary>
        /// Gets the assembly file version & assembly version given an assembly object.
        /// </summary>
        /// <param name="assembly"></param>
        /// <returns></returns>
        private VersionInfoItem GetVersionInfo(Assembly assembly)
        {
            // The file version is read from the assembly's file on disk via Location, while the
            // assembly version comes from the loaded assembly's name, so the two values can
            // differ.
            FileVersionInfo fileVersionInfo = FileVersionInfo.GetVersionInfo(assembly.Location);

            return new VersionInfoItem 
            {
                FileVersion = fileVersionInfo.FileVersion,
                AssemblyVersion = assembly.GetName().Version.ToString()
            };
        }

        public VersionInfoItem GetXdVersion()
        {
            if (_xdVersion == null)
            {
                // Assembly.GetExecutingAssembly resolves to the assembly that contains this class.
                _xdVersion = GetVersionInfo(Assembly.GetExecutingAssembly());
            }

            return _xdVersion;
        }

        public VersionInfoItem GetSyradexGeneralVersion()
        {
            if (_generalVersion == null)
            {
                // The typeof lookup serves only to find the assembly that defines the type.
                _generalVersion = GetVersionInfo(typeof (dbUtility).Assembly);
            }

            return _generalVersion;
        }

        public VersionInfoItem GetSyradexUtilVersion()
        {
            if (_utilVersion == null)
            {
                _utilVersion = GetVersionInfo(typeof (RandomizerUtility).Assembly);
            }

            return _utilVersion;
        }

        public VersionInfoItem GetMelraFenVersion()
        {
            if (_middleTierVersion == null)
            {
                _middleTierVersion = GetVersionInfo(typeof (SyradexBase).Assembly);
            }

            return _middleTierVersion;
        }

        public VersionInfoItem GetSyradexWebServiceVersion(Assembly assembly)
        {
            if (_webServiceVersion == null)
            {
                // The assembly passed on the first call decides the cached result, and the
                // arguments of later calls are ignored.
                _webServiceVersion = GetVersionInfo(assembly);
            }

            return _webServiceVersion;
        }
    }
}
