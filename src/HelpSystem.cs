/*
 * Resolves a help-files directory string to an existing DirectoryInfo, or null if none is found.
 * An existing path with a directory part is used as given. A rooted path that fails that test
 * yields null. Anything else is tried beside the executing assembly's directory, then one level
 * above it.
 */
using System;
using System.IO;
using System.Reflection;
using System.Web;

namespace Symenex.Ribbon.Common
{
    public class HelpSystem
    {
        public DirectoryInfo GetHelpDirectory(string helpFilesDirectory)
        {
            if (string.IsNullOrEmpty(helpFilesDirectory))
                return null;

            // Strings with invalid path characters return null before they reach DirectoryInfo.
            if(helpFilesDirectory.IndexOfAny(Path.GetInvalidPathChars()) != -1)
                return null;

            DirectoryInfo directoryInfo = new DirectoryInfo(helpFilesDirectory);

            // if it's a full relative path, use it
            if (directoryInfo.Exists && Path.GetDirectoryName(helpFilesDirectory) != null && Path.GetDirectoryName(helpFilesDirectory).Length > 0)
            {
                return new DirectoryInfo(helpFilesDirectory);
            }

            // if not, let's see if it's full path
            if (Path.IsPathRooted(helpFilesDirectory))
            {
                // A rooted path that failed the check above is not searched for relative to the
                // assembly.
                return null;
            }
            
            // probably a relative path, let's use the base directory
            Uri locationUri = new Uri(Assembly.GetExecutingAssembly().CodeBase);

            // CodeBase is a file URI, so LocalPath turns it into a file-system path; "Help" with
            // the assembly in C:\App\bin gives C:\App\bin\Help.
            DirectoryInfo assemblyDirectoryInfo =
                    new DirectoryInfo(Path.Combine(Path.GetDirectoryName(locationUri.LocalPath),
                                                   helpFilesDirectory));

            if (!assemblyDirectoryInfo.Exists)
            {
                // if it's not there, try one level up
                assemblyDirectoryInfo =
                    new DirectoryInfo(Path.GetDirectoryName(locationUri.LocalPath)).Parent;
                // In the same example this second try is C:\App\Help.
                assemblyDirectoryInfo = new DirectoryInfo(Path.Combine(assemblyDirectoryInfo.FullName, helpFilesDirectory));

                if (!assemblyDirectoryInfo.Exists)
                    return null;
            }

            return assemblyDirectoryInfo;
        }
    }
}
