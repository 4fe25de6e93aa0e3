
/*
 * Reads an assembly's name, version and description attribute, plus the link time stamped in its
 * PE file header, and stores them in an immutable object. The three static GetBuildInfo overloads
 * all lead into the Assembly overload, which calls GetLinkTime to open the assembly's file on
 * disk. Every member wraps its body in try/catch, passes the exception and its local values to the
 * Log extension, then rethrows with a bare throw so the original stack trace is kept.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;

namespace rad.ReplyAssistant.Core.Tools
{
    /// <summary>
    /// Container class for assembly build informations.
    /// </summary>
    public class AssemblyBuildInfo
    {
        #region [ Members ]

        private readonly string _BuildName;
        private readonly Version _BuildVersion;
        private readonly DateTime _BuildDate;
        private readonly string _BuildDescription;

        #endregion

        #region [ Constructors ]

        /// <summary>
        /// Private, so instances come only from GetBuildInfo; the fields are readonly, so the
        /// values never change after construction.
        /// </summary>
        private AssemblyBuildInfo(
            string buildName, 
            string buildDescription, 
            Version buildVersion, 
            DateTime buildDate)
        {
            _BuildName = buildName;
            _BuildDescription = buildDescription;
            _BuildVersion = buildVersion;
            _BuildDate = buildDate;
        }


        #endregion

        #region [ Properties ]

        /// <summary>
        /// Gets the name of the build.
        /// </summary>
        public string BuildName
        {
            get { try { return _BuildName; } catch (Exception e) { e.Log(this); throw; } }
        }

        /// <summary>
        /// Gets the build's version number.
        /// </summary>
        public Version BuildVersion
        {
            get { try { return _BuildVersion; } catch (Exception e) { e.Log(this); throw; } }
        }

        /// <summary>
        /// Gest the build's creation / compile date.
        /// </summary>
        public DateTime BuildDate
        {
            get { try { return _BuildDate; } catch (Exception e) { e.Log(this); throw; } }
        }

        /// <summary>
        /// Gets the build's textual description.
        /// </summary>
        public string BuildDescription
        {
            get { try { return _BuildDescription; } catch (Exception e) { e.Log(this); throw; } }
        }

        #endregion

        #region [ Methods ]

        /// <summary>
        /// Gets the build info for the current assembly.
        /// </summary>
        /// <returns>Current assembly's build informations.</returns>
        public static AssemblyBuildInfo GetBuildInfo()
        {
            // Declared before the try so the catch block can pass it to Log; it is still null if
            // the failure happens before the assignment.
            Assembly ownAssembly = default(Assembly);

            try
            {
                ownAssembly = typeof(AssemblyBuildInfo).Assembly;
                return GetBuildInfo(ownAssembly);
            }
            catch (Exception e) { e.Log(ownAssembly); throw; }
        }

        /// <summary>
        /// Gets the build info for the supplied assembly.
        /// </summary>
        /// <param name="assembly">Assembly to gather informations from.</param>
        /// <returns>Supplied assembly's build informations.</returns>
        public static AssemblyBuildInfo GetBuildInfo(Assembly assembly)
        {
            AssemblyName assemblyName = default(AssemblyName);
            string description = default(string);
            AssemblyDescriptionAttribute descriptionAttribute = default(AssemblyDescriptionAttribute);

            try
            {
                assemblyName = assembly.GetName();
                // Starts as empty, so a missing AssemblyDescriptionAttribute gives an empty
                // description instead of null.
                description = string.Empty;
                // With inherit set to false, only attributes on the assembly itself are read;
                // FirstOrDefault takes the first one if several exist and null if there are none.
                descriptionAttribute = assembly
                    .GetCustomAttributes(typeof(AssemblyDescriptionAttribute), false)
                    .OfType<AssemblyDescriptionAttribute>()
                    .FirstOrDefault();
                if (descriptionAttribute != null) { description = descriptionAttribute.Description; }

                // GetLinkTime opens the file at the assembly's Location, so an assembly with no
                // file path fails there and the exception is logged and rethrown.
                return new AssemblyBuildInfo(
                    assemblyName.Name,
                    description,
                    assemblyName.Version,
                    GetLinkTime(assembly));
            }
            catch (Exception e) { e.Log(assembly, assemblyName, description, descriptionAttribute); throw; }
        }

        /// <summary>
        /// Gets the build info for the supplied type's assembly.
        /// </summary>
        /// <param name="type">Type to gather informations from.</param>
        /// <returns>Supplied type's assembly's build informations.</returns>
        public static AssemblyBuildInfo GetBuildInfo(Type type)
        {
            try { return GetBuildInfo(type.Assembly); }
            catch (Exception e) { e.Log(type); throw; }
        }

        public override string ToString()
        {
            try
            {
                return string.Format(
                    "Build, Name: {0}, Description: {1}, Version: {2}.{3}, Buildtime: {4}",
                    new object[] {
                        _BuildName,
                        _BuildDescription,
                        _BuildVersion,
                        _BuildVersion.Revision,
                        _BuildDate });
            }
            catch (Exception e) { e.Log(this); throw; }
        }

        #region [ Helpers ]

        private static DateTime GetLinkTime(Assembly assembly)
        {
            string location = default(string);
            byte[] headerBytes = default(byte[]);
            Stream stream = default(Stream);
            int peHeaderOffset = default(int), secondsSince1970 = default(int);
            DateTime dtBuild = default(DateTime);

            try
            {
                location = assembly.Location;
                // 2048 bytes covers the DOS header and the start of the PE header; if the PE
                // offset read below plus 12 goes past 2048, BitConverter throws.
                headerBytes = new byte[2048];
                stream = new FileStream(
                    location,
                    FileMode.Open,
                    FileAccess.Read);
                stream.Read(headerBytes, 0, 2048);
                stream.Close();

                // Offset 60 (0x3C) of the DOS header holds e_lfanew, the file position of the PE
                // signature. The 4-byte signature, the 2-byte Machine field and the 2-byte
                // NumberOfSections field come before TimeDateStamp, hence the +8. TimeDateStamp is
                // the link time in seconds since the Unix epoch.
                peHeaderOffset = BitConverter.ToInt32(headerBytes, 60);
                secondsSince1970 = BitConverter.ToInt32(headerBytes, peHeaderOffset + 8);

                dtBuild = new DateTime(1970, 1, 1, 0, 0, 0);
                dtBuild = dtBuild.AddSeconds(secondsSince1970);
                // The stamp is UTC, so the local offset for that instant is added: 86400 seconds
                // gives 00:00 one day after the epoch, which becomes 02:00 on a machine at UTC+2.
                dtBuild += TimeZone.CurrentTimeZone.GetUtcOffset(dtBuild);

                return dtBuild;
            }
            catch (Exception e) { e.Log(assembly, location, headerBytes, stream, peHeaderOffset, secondsSince1970, dtBuild); throw; }
        }

        #endregion

        #endregion
    }
}
