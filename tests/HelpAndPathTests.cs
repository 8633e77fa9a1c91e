/*
 * Covers the file-related parts of Helpers and HelpSystem: the help-files context menu, resolving
 * relative paths against the library's folder and its parent, launching a path after expanding
 * environment variables, and the Word property with ActiveDocumentExists. Each test creates the
 * folders and files it needs beside or one level above the library folder. Backslash paths are
 * passed as written, so turning them into real paths is left to Helpers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace Symenex.Ribbon.Common.Tests
{
    public class HelpAndPathTests
    {
        /// <summary>
        /// CodeBase is a file URI, and LocalPath turns it into a file-system path, so this is the
        /// folder the library was loaded from, whatever the current directory is.
        /// </summary>
        private static readonly string _stringLibraryFolder = Path.GetDirectoryName(new Uri(typeof(Helpers).Assembly.CodeBase).LocalPath);

        [Fact]
        public void HelpMenuListsThePdfsOfTheResolvedFolder()
        {
            // One level above the library, where the current directory is not.
            string stringFolder = Path.Combine(Directory.GetParent(_stringLibraryFolder).FullName, "HelpMenuTest");
            // Both empty PDFs are placed one level above the library, so the menu only fills if
            // ShowHelpFilesMenu looks there.
            Directory.CreateDirectory(stringFolder);
            File.WriteAllText(Path.Combine(stringFolder, "Guide.pdf"), string.Empty);
            File.WriteAllText(Path.Combine(stringFolder, "Reference.pdf"), string.Empty);
            Helpers helpers = new Helpers();
            List<string> listItems = new List<string>();

            // ContextMenu.Show is modal: once the menu is up, its items are read and it is closed
            // on its own thread, through the Hide method Mono's ContextMenu keeps internal.
            Thread thread = new Thread(() =>
            {
                // Polls up to 100 times at 100 ms, about ten seconds, for the menu's form to open
                // before using OpenForms[0].
                for (int intWait = 0; intWait < 100 && System.Windows.Forms.Application.OpenForms.Count == 0; intWait++)
                    Thread.Sleep(100);
                // BeginInvoke runs the delegate on the thread that owns the open form, where the
                // menu can be read and closed.
                System.Windows.Forms.Application.OpenForms[0].BeginInvoke((MethodInvoker)delegate
                {
                    // The private field is read through reflection because the menu is not
                    // otherwise reachable, and each item's Tag holds a file's full path.
                    ContextMenu contextMenu = (ContextMenu)typeof(Helpers).GetField("_helpFilesContextMenu", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(helpers);
                    foreach (MenuItem menuItem in contextMenu.MenuItems)
                        listItems.Add((string)menuItem.Tag);
                    typeof(ContextMenu).GetMethod("Hide", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(contextMenu, null);
                });
            });
            // As a background thread it cannot keep the test process alive if the menu never
            // shows.
            thread.IsBackground = true;
            thread.Start();

            // Blocks until the helper thread closes the menu; the folder is given by name only.
            helpers.ShowHelpFilesMenu("HelpMenuTest");

            // Sorted because only the two full paths are checked, not the order of the items in
            // the menu.
            listItems.Sort();
            Assert.Equal(new string[] { Path.Combine(stringFolder, "Guide.pdf"), Path.Combine(stringFolder, "Reference.pdf") }, listItems);
        }

        [Fact]
        public void RelativeFilePathResolvesAboveTheLibraryFolder()
        {
            string stringExpected = Path.Combine(Directory.GetParent(_stringLibraryFolder).FullName, @"Help\Guide.pdf");

            Assert.Equal(stringExpected, Helpers.ResolveFilePathParameter(@"Help\Guide.pdf"));
        }

        [Fact]
        public void GetHelpDirectoryTriesThePathBesideTheLibraryThenOneLevelUp()
        {
            HelpSystem helpSystem = new HelpSystem();
            string stringBeside = Path.Combine(_stringLibraryFolder, "HelpBeside");
            string stringAbove = Path.Combine(Directory.GetParent(_stringLibraryFolder).FullName, "HelpAbove");
            Directory.CreateDirectory(stringBeside);
            Directory.CreateDirectory(stringAbove);

            // A full path that exists is returned as it is.
            Assert.Equal(stringBeside, helpSystem.GetHelpDirectory(stringBeside).FullName);
            // A bare name is tried beside the library first.
            Assert.Equal(stringBeside, helpSystem.GetHelpDirectory("HelpBeside").FullName);
            // The parent folder is tried only when the path beside the library does not exist.
            Assert.Equal(stringAbove, helpSystem.GetHelpDirectory("HelpAbove").FullName);
            // Missing names, a rooted path that does not exist, and a name containing a null
            // character are all expected to give null rather than an exception.
            Assert.Null(helpSystem.GetHelpDirectory("HelpNowhere"));
            Assert.Null(helpSystem.GetHelpDirectory("/HelpNowhere/Rooted"));
            Assert.Null(helpSystem.GetHelpDirectory("Help\0Bad"));
        }

        [Fact]
        public void LaunchExpandsAndResolvesAPathBeforeStartingIt()
        {
            // Mono starts only executable files, so a script stands for the help document.
            string stringFolder = Path.Combine(Directory.GetParent(_stringLibraryFolder).FullName, "LaunchTest");
            string stringStarted = Path.Combine(stringFolder, "started");
            Directory.CreateDirectory(stringFolder);
            // Removes the marker from any earlier run, so only this launch can create it.
            File.Delete(stringStarted);
            // The script only touches the marker file, which is how the test sees that the launch
            // happened.
            File.WriteAllText(Path.Combine(stringFolder, "open.sh"), "#!/bin/sh\ntouch \"" + stringStarted + "\"\n");
            // The script needs the execute bit before it can be started, and WaitForExit makes
            // sure chmod has finished first.
            System.Diagnostics.Process.Start("chmod", "+x \"" + Path.Combine(stringFolder, "open.sh") + "\"").WaitForExit();
            // The variable holds only the folder name, so Launch has to expand it and then find
            // LaunchTest one level above the library.
            Environment.SetEnvironmentVariable("LAUNCH_TEST_FOLDER", "LaunchTest");

            new Helpers().Launch(@"%LAUNCH_TEST_FOLDER%\open.sh");

            // The started process runs on its own, so the test waits up to 50 times 100 ms for the
            // marker.
            for (int intWait = 0; intWait < 50 && !File.Exists(stringStarted); intWait++)
                Thread.Sleep(100);
            Assert.True(File.Exists(stringStarted));
        }

        [Fact]
        public void ActiveDocumentExistsOnlyForWordWithDocuments()
        {
            Helpers helpers = new Helpers();
            Microsoft.Office.Interop.Word.Application application = Fixtures.NewApplication(0);

            // A value that is not a Word Application reads back as null.
            helpers.Word = "not Word";
            Assert.Null(helpers.Word);
            Assert.False(helpers.ActiveDocumentExists());

            helpers.Word = application;
            Assert.Same(application, helpers.Word);
            // Word with no documents open has no active document.
            Assert.False(helpers.ActiveDocumentExists());

            Fixtures.AddDocument(application);
            Assert.True(helpers.ActiveDocumentExists());
        }
    }
}
