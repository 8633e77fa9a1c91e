/*
 * Helpers for a Word add-in, built around ExecuteCallback. It takes a Word Window or Application
 * and finds the document to work on. It then looks up the ObjectLinks elements in a shared XML
 * configuration that match an object ID and callback name. For each link it either stores the
 * caller's value in static caches or loads a .NET type by reflection and calls a configured
 * method, with arguments built from constants, cached values, Word objects and the caller's
 * values. LoadType, LoadAssembly and ListTypes load assemblies and their references from the
 * add-in's folders, while RunMethod, SetObjectProperty and SetObjectProperties drive the loaded
 * objects through reflection. GetImage finds images by Office face ID, on disk or in embedded
 * resources, can turn them into two-colour masks, and caches them for getIcon.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using X = System.Xml;

using Microsoft.Office.Core;
using Microsoft.Office.Interop.Word;

namespace Symenex.Ribbon.Common
{
    /// <summary>
    /// Has an instance part, made of the Word application and the help-file menu, and a static part
    /// whose caches and configuration node are shared by every caller in the process. No static
    /// method reads the instance fields.
    /// </summary>
    public class Helpers
    {
        #region Enums

        /// <summary>
        /// Result of CheckControlType: WindowsForms or Wpf when the object derives from that
        /// framework's UserControl, Unknown for anything else.
        /// </summary>
        public enum ControlType
        {
            Unknown,
            Wpf,
            WindowsForms
        }

        /// <summary>
        /// Parsed from a link's numeric ServerType attribute, so 0, 1 and 2 map to Unknown, NET and
        /// VBA. Only NET is executed by the dispatchers; the other two stop the run with a fixed
        /// message.
        /// </summary>
        public enum eMacroServerType
        {
            Unknown,
            NET,
            VBA
        }

        /// <summary>
        /// Returned through the dispatchers' refresh argument when a server method throws a message
        /// of the form "eRefresh,&lt;n&gt;". For example "eRefresh,2" gives Parent, since the
        /// members number 0 to 3 in declaration order.
        /// </summary>
        public enum eRefreshUI
        {
            None,
            Object,
            Parent,
            All
        }

        /// <summary>
        /// Read from a link's ConstructorParameter attribute when it has no
        /// ConstructorParameterValueMap. 1 passes the working document to the server constructor
        /// and 2 passes the Word object. 0, 3 and any other number leave the constructor without
        /// arguments.
        /// </summary>
        public enum eServerConstructorParameter
        {
            None = 0,
            WordDocument = 1,
            WordApplication = 2,
            Unknown = 3
        }

        #endregion

        #region Property Word
        /// <summary>
        /// Typed as object so callers need no interop reference. The setter keeps the value only
        /// when it is a Word Application; any other object stores null, and ActiveDocumentExists
        /// then returns false.
        /// </summary>
        public object Word { 
            get { 
                return this._applicationWord; 
            } 
            set { 
                this._applicationWord = value as Microsoft.Office.Interop.Word.Application; 
            } 
        }   
        #endregion

        #region Public Methods
        /// <summary>
        /// True only when a Word application has been set and has at least one open document; it
        /// does not check which document is active.
        /// </summary>
        public bool ActiveDocumentExists()
        {
            bool booleanResult = false;
            if (this._applicationWord != null)
            {
                if (this._applicationWord.Documents != null)
                {
                    if (this._applicationWord.Documents.Count > 0)
                    {
                        booleanResult = true;
                    }
                }
            }
            return booleanResult;
        }

        /// <summary>
        /// Gets the help folder from HelpSystem and acts on the PDF files directly in it. With no
        /// PDF nothing happens, one PDF is opened through Launch, and two or more are offered in a
        /// context menu at the mouse pointer.
        /// </summary>
        public void ShowHelpFilesMenu(string helpFilesDirectory)
        {
            HelpSystem helpSystem = new HelpSystem();

            DirectoryInfo help = helpSystem.GetHelpDirectory(helpFilesDirectory);
            // A null folder means there is nothing to show, so the method ends without a message.
            if (help == null)
                return;

            // The count and the menu items both come from the resolved help folder.
            string[] filesPdf = Directory.GetFiles(help.FullName, "*.pdf");

            // Directory.GetFiles here does not search subfolders, so only PDFs at the top level of
            // the help folder count.
            if (filesPdf.Length > 1)
            {
                // Captured before the wait cursor appears; both branches below place the menu from
                // this point.
                System.Drawing.Point mousePosition = Control.MousePosition;
                try
                {
                    Cursor.Current = Cursors.WaitCursor;
                    // The menu and its host form are built on the first call and reused. PDFs
                    // added to or removed from the folder later do not change the menu items.
                    if (this._helpFilesContextMenu == null)
                    {
                        // The context menu needs a control to show on. This form has zero size, no
                        // border and no taskbar button, and its lime background is also its
                        // transparency key, so nothing of it is seen.
                        System.Windows.Forms.Form form = new System.Windows.Forms.Form();
                        form.Size = new System.Drawing.Size(0, 0);
                        form.BackColor = System.Drawing.Color.Lime;
                        form.TransparencyKey = System.Drawing.Color.Lime;
                        form.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
                        form.StartPosition =  System.Windows.Forms.FormStartPosition.Manual;
                        form.ShowInTaskbar = false;

                        this._helpFilesContextMenu = new System.Windows.Forms.ContextMenu();

                        foreach (string fileHelp in filesPdf)
                        {
                            string fileName = Path.GetFileNameWithoutExtension(fileHelp);

                            // The item text is the file name without extension; the Tag keeps the
                            // full path that miHelpFile_Click opens.
                            MenuItem miHelpFile = new MenuItem(fileName);
                            miHelpFile.Tag = fileHelp;

                            miHelpFile.Click += new EventHandler(miHelpFile_Click);

                            this._helpFilesContextMenu.MenuItems.Add(miHelpFile);
                        }

                        // The form is placed 10000 pixels above the pointer and the menu is shown
                        // 10000 pixels below the form's origin, so the menu opens at the pointer.
                        // A pointer at (500, 300) puts the form at (500, -9700) and the menu back
                        // at (500, 300).
                        mousePosition.Offset(0, -10000);
                        form.Location = mousePosition;
                        form.Show();
                        Cursor.Current = Cursors.Default;
                        this._helpFilesContextMenu.Show(form, new System.Drawing.Point(0, 10000));
                    }
                    else
                    {
                        // On later calls the host form is taken back from SourceControl, the
                        // control the menu was last shown on, and moved to the current pointer in
                        // the same way.
                        System.Windows.Forms.Form form = this._helpFilesContextMenu.SourceControl as System.Windows.Forms.Form;
                        mousePosition.Offset(0, -10000);
                        form.Location = mousePosition;
                        Cursor.Current = Cursors.Default;
                        this._helpFilesContextMenu.Show(this._helpFilesContextMenu.SourceControl, new System.Drawing.Point(0, 10000));
                    }
                }
                finally
                {
                    // Restores the normal cursor even when building or showing the menu throws.
                    Cursor.Current = Cursors.Default;
                }
            }
            else
                if (filesPdf.Length == 1)
                    this.Launch(filesPdf[0]);

        }
        
        /// <summary>
        /// Strings that Uri accepts as well-formed, absolute or relative, are started as given.
        /// Anything else is treated as a file path and resolved through ResolveFilePathParameter
        /// first. Process.Start then opens the target with its associated program.
        /// </summary>
        public void Launch(string processPath)
        {
            bool boolURI = Uri.IsWellFormedUriString(processPath, UriKind.RelativeOrAbsolute);
            if (!boolURI)
                processPath = Helpers.ResolveFilePathParameter(processPath);
            
            System.Diagnostics.Process.Start(processPath);
        }

        /// <summary>
        /// Opens the PDF whose path is in the item's Tag. A file deleted since the menu was built
        /// is skipped, and errors from starting the viewer are swallowed, so a click never raises.
        /// </summary>
        private void miHelpFile_Click(object sender, System.EventArgs e)
        {
            MenuItem miHelpFile = (MenuItem)sender;
            string fileHelp = miHelpFile.Tag.ToString();

            if (!System.IO.File.Exists(fileHelp))
                return;

            try
            {
                System.Diagnostics.Process.Start(fileHelp);     
            }
            catch { }
        }
        #endregion

        #region Class Methods

        /// <summary>
        /// Compares the name with the executing assembly's manifest resource names, ignoring case,
        /// and returns the first match read to its end as text. Returns null when no resource has
        /// that name.
        /// </summary>
        public static string GetResourceText(string resourceName)
        {
            System.Reflection.Assembly myAssembly = System.Reflection.Assembly.GetExecutingAssembly();
            string[] resourceNames = myAssembly.GetManifestResourceNames();
            for (int intIndex = 0; intIndex < resourceNames.Length; intIndex++)
            {
                // Names are compared in full, so the caller passes the complete manifest name,
                // including any namespace prefix.
                if (string.Compare(resourceName, resourceNames[intIndex], System.StringComparison.OrdinalIgnoreCase) == 0)
                {
                    using (System.IO.StreamReader streamReader = new System.IO.StreamReader(myAssembly.GetManifestResourceStream(resourceNames[intIndex])))
                    {
                        if (streamReader != null)
                        {
                            return streamReader.ReadToEnd();
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Depth-first walk in document order that adds every descendant whose Name equals
        /// stringNodeName. A match's own children are not searched, so a matching element nested
        /// inside another match is not returned.
        /// </summary>
        public static void GetNodes(X.XmlNode xmlSDSPanes, System.Collections.ArrayList arrayListTBDataNodes, string stringNodeName)
        {
            foreach (X.XmlNode xmlNode in xmlSDSPanes.ChildNodes)
            {
                // Name is the qualified name, so an element written with a prefix, such as
                // "x:Shared", does not match "Shared".
                if (xmlNode.Name.CompareTo(stringNodeName) == 0)
                {
                    arrayListTBDataNodes.Add(xmlNode);
                }
                else
                {
                    GetNodes(xmlNode, arrayListTBDataNodes, stringNodeName);
                }
            }
        }

        /// <summary>
        /// Same walk and matching rule as the ArrayList overload, returning a new list;
        /// GetSharedObjects uses it to find the Shared elements.
        /// </summary>
        public static List<X.XmlNode> GetNodes(X.XmlNode xmlSDSPanes, string stringNodeName)
        {
            List<X.XmlNode> listXmlNodes = new List<X.XmlNode>();
            foreach (X.XmlNode xmlNode in xmlSDSPanes.ChildNodes)
            {
                if (xmlNode.Name.CompareTo(stringNodeName) == 0)
                {
                    listXmlNodes.Add(xmlNode);
                }
                else
                {
                    listXmlNodes.AddRange(GetNodes(xmlNode, stringNodeName));
                }
            }
            return listXmlNodes;
        }

        /// <summary>
        /// An XPath starting with // searches the whole document that holds xmlSDSPanes, not only
        /// the nodes under it. The first element in document order whose lowercase id equals
        /// stringID is returned, or null if neither spelling matches.
        /// </summary>
        public static X.XmlNode GetNodeByID(X.XmlNode xmlSDSPanes, string stringID)
        {
            X.XmlNode xmlNodeResult = null;

            string stringXPath = $"//*[@id='{stringID}']";
            xmlNodeResult = xmlSDSPanes.SelectSingleNode(stringXPath);
            // The uppercase ID is tried only when no element has a matching lowercase id, so an
            // element with id wins over an earlier one with ID.
            if (xmlNodeResult == null)
            {
                stringXPath = $"//*[@ID='{stringID}']";
                xmlNodeResult = xmlSDSPanes.SelectSingleNode(stringXPath);
            }
            return xmlNodeResult;
        }

        /// <summary>
        /// Shortest entry point: no refresh request is passed back to the caller, and force-cache
        /// mode is off, so every non-cached link runs.
        /// </summary>
        public static object ExecuteCallback(object[] objectParameters
                                            , object objectWord
                                            , ref string stringReturnMessage)
        {
            Helpers.eRefreshUI refreshUI = Helpers.eRefreshUI.None;
            return Helpers.ExecuteCallback(objectParameters, objectWord, ref stringReturnMessage, ref refreshUI, false);
        }

        /// <summary>
        /// Lets the caller switch on force-cache mode, in which only links marked InitialRun="true"
        /// run; recording links are still handled.
        /// </summary>
        public static object ExecuteCallback(object[] objectParameters
                                            , object objectWord
                                            , ref string stringReturnMessage
                                            , bool boolForceCache)
        {
            Helpers.eRefreshUI refreshUI = Helpers.eRefreshUI.None;
            return Helpers.ExecuteCallback(objectParameters, objectWord, ref stringReturnMessage, ref refreshUI, boolForceCache);
        }

        /// <summary>
        /// Passes allowUIUpdates as true, the value the dispatcher gives each server's
        /// AllowUIUpdates property.
        /// </summary>
        public static object ExecuteCallback(object[] objectParameters
                                           , object objectWord
                                           , ref string stringReturnMessage
                                           , ref Helpers.eRefreshUI refreshUI
                                           , bool boolForceCache)
        {
            return Helpers.ExecuteCallback(objectParameters, objectWord, ref stringReturnMessage, ref refreshUI, boolForceCache, true);
        }

        /// <summary>
        /// Finds the Word application and document from objectWord, builds a label from the
        /// document name and the caller's parameters, and passes both to the dispatcher that runs
        /// the links. A null objectWord returns null and leaves the message as it was. If building
        /// the label throws, the message becomes "No Active Document:" followed by the parameters.
        /// </summary>
        public static object ExecuteCallback(object[] objectParameters
                                           , object objectWord
                                           , ref string stringReturnMessage
                                           , ref Helpers.eRefreshUI refreshUI
                                           , bool boolForceCache
                                           , bool allowUIUpdates)
        {
            object objectResult = null;
            string stringDocumentName = string.Empty;
            Microsoft.Office.Interop.Word._Application application = null;
            Microsoft.Office.Interop.Word.Document document = null;
            if (objectWord != null)
            {
                // An object whose runtime type is not exactly the interop Application class is
                // first read as a Word Window, which gives both the document and the application.
                // If that cast or either property read throws, the object itself is used as the
                // application.
                if (!objectWord.GetType().Equals(typeof(Microsoft.Office.Interop.Word.Application)))
                {
                    try
                    {
                        document = ((Microsoft.Office.Interop.Word.Window)objectWord).Document;
                        application = ((Microsoft.Office.Interop.Word.Window)objectWord).Application;
                    }
                    catch
                    {
                        application = (Microsoft.Office.Interop.Word._Application)objectWord;
                    }
                }
                else
                {
                    application = (Microsoft.Office.Interop.Word._Application)objectWord;
                }
                try
                {
                    string stringCreateDocument = string.Empty;
                    bool boolCreateDocument = false;
                    if (stringCreateDocument.Length > 0)
                    {
                        boolCreateDocument = System.Convert.ToBoolean(stringCreateDocument);
                    }
                    try
                    {
                        // With no document from a window, Word's active document is used when any
                        // document is open. A failure reading it is ignored and leaves document
                        // null.
                        if ((document == null) && (application.Documents.Count > 0))
                        {
                            document = application.ActiveDocument;
                        }
                    }
                    catch { }
                    if (document == null)
                    {
                        if (boolCreateDocument)
                        {
                            object objectMissing = System.Type.Missing;
                            object objectVisible = true;
                            object objectTemplate = System.Type.Missing;
                            stringCreateDocument = string.Empty;
                            if (stringCreateDocument != null && stringCreateDocument.Length > 0)
                            {
                                objectTemplate = stringCreateDocument;
                            }

                            document = application.Documents.Add(ref objectTemplate, ref objectMissing, ref objectMissing, ref objectVisible);
                            System.Threading.Thread.Sleep(500);
                            document.Activate();
                            System.Windows.Forms.Application.DoEvents();
                        }
                    }
                    string stringInfo = string.Empty;
                    // The label lists the parameters separated by ", ". Parameters {"btnSave",
                    // "onAction"} give "btnSave, onAction", and with a document named Report.docx
                    // the label is "Report.docx:btnSave, onAction".
                    if (objectParameters != null)
                    {
                        System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
                        for (int i = 0; i < objectParameters.Length; i++)
                        {
                            if (stringBuilder.Length > 0)
                                stringBuilder.Append(", ");

                            stringBuilder.Append(objectParameters[i]);
                        }
                        stringInfo = stringBuilder.ToString();
                    }

                    if (document != null)
                        stringDocumentName = document.Name + ":" + stringInfo;
                    else
                        stringDocumentName = "No Document:" + stringInfo;
                }
                catch {}

                // An empty label means the try block above threw before the label was set.
                if (stringDocumentName.Length != 0)
                {
                    // The document is passed only while Word has an active document; otherwise the
                    // dispatcher gets null and its cache keys start with "No Document". When a
                    // Window was given, the document passed is that window's, which can differ
                    // from ActiveDocument.
                    if ((application.Documents.Count > 0) && (application.ActiveDocument != null))
                        objectResult = Helpers.ExecuteCallback(objectParameters, application, document, ref stringReturnMessage, ref refreshUI, boolForceCache, allowUIUpdates);
                    else
                        objectResult = Helpers.ExecuteCallback(objectParameters, application, null, ref stringReturnMessage, ref refreshUI, boolForceCache, allowUIUpdates);

                    // Any message from the dispatcher gets two line breaks and the label added, so
                    // the user sees which document and request it came from.
                    if (stringReturnMessage != null && stringReturnMessage.Length > 0)
                        stringReturnMessage = stringReturnMessage + Environment.NewLine + Environment.NewLine + stringDocumentName;
                }
                else
                {
                    // Builds the same parameter list as above, so the message names the request
                    // that could not run.
                    string stringInfo = string.Empty;
                    if (objectParameters != null)
                    {
                        System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
                        for (int i = 0; i < objectParameters.Length; i++)
                        {
                            if (stringBuilder.Length > 0)
                                stringBuilder.Append(", ");

                            stringBuilder.Append(objectParameters[i]);
                        }
                        stringInfo = stringBuilder.ToString();
                    }
                    stringReturnMessage = "No Active Document:" + stringInfo;
                }
            }
            return objectResult;
        }

        /// <summary>
        /// Runs the dispatcher with allowUIUpdates set to true.
        /// </summary>
        public static object ExecuteCallback(object[] objectParameters
                                           , object objectWord
                                           , object objectDocument
                                           , ref string stringReturnMessage
                                           , ref Helpers.eRefreshUI refreshUIIndicator
                                           , bool boolForceCache)
        {
            return Helpers.ExecuteCallback(objectParameters, objectWord, objectDocument, ref stringReturnMessage, ref refreshUIIndicator, boolForceCache, true);
        }

        /// <summary>
        /// Selects the ObjectLinks child elements whose ObjectID and ObjectCallback equal
        /// objectParameters[0] and [1], sorts them by Index and handles each in turn. A link whose
        /// ObjectCallbackResult is "cached" only records objectParameters[2]. Any other link builds
        /// constructor and method arguments from its attributes and runs Method on a .NET type. The
        /// value returned is the one from the last RunMethod call, or null if none ran.
        /// </summary>
        public static object ExecuteCallback(object[] objectParameters
                                           , object objectWord
                                           , object objectDocument
                                           , ref string stringReturnMessage
                                           , ref Helpers.eRefreshUI refreshUIIndicator
                                           , bool boolForceCache
                                           , bool allowUIUpdates)
        {
            object objectResult = null;

            // The cast accepts null, so a call without a document still works; its keys then start
            // with "No Document".
            Microsoft.Office.Interop.Word.Document document = (Microsoft.Office.Interop.Word.Document)objectDocument;

            // The ObjectLinks node is searched for on the first call made after the panes
            // configuration is set, then kept in a static field. A later change to
            // _xmlDocumentPanesElement does not replace a node already found.
            if (_xmlNodeObjectLinks == null && Helpers._xmlDocumentPanesElement != null)
            {
                ArrayList arrayListTBDataNodes = new ArrayList();
                Helpers.GetNodes(Helpers._xmlDocumentPanesElement, arrayListTBDataNodes, "ObjectLinks");
                if (arrayListTBDataNodes.Count > 0)
                    _xmlNodeObjectLinks = (XmlNode)arrayListTBDataNodes[0];
            }

            // With no ObjectLinks node the message is one resource text, and with an empty
            // ObjectLinks node it is another; both return null.
            if (_xmlNodeObjectLinks != null)
                if (_xmlNodeObjectLinks.ChildNodes.Count > 0)
                {
                    // Links are keyed by their Index padded to three characters, so up to three
                    // digits sort numerically: "7" becomes "  7" and sorts before " 12". Two
                    // matching links with the same Index make SortedList.Add throw
                    // ArgumentException.
                    SortedList sortList = new SortedList();

                    // objectParameters[0] is the object ID and [1] the callback name, so callers
                    // pass at least two entries. The text is placed inside single quotes as it is,
                    // and * selects only direct child elements of ObjectLinks.
                    string stringXPath = string.Format("*[@ObjectID= '{0}' and @ObjectCallback='{1}']", objectParameters[0].ToString(), objectParameters[1].ToString());
                    X.XmlNodeList xmlNodeLinks = _xmlNodeObjectLinks.SelectNodes(stringXPath);

                    foreach (XmlNode xmlNodeLink in xmlNodeLinks)
                    {
                        string stringIndex = xmlNodeLink.Attributes["Index"].Value;
                        stringIndex = stringIndex.PadLeft(3, ' ');
                        sortList.Add(stringIndex, xmlNodeLink);
                    }

                    if (sortList.Count > 0)
                    {
                        bool boolCancel = false;
                        // Cache and group keys start with the document's full path, or "No
                        // Document", so values recorded for one document are not read for another.
                        string stringDocumentName = "No Document";
                        if (document != null)
                            stringDocumentName = document.FullName;

                        // Set when a server throws a message starting with eKillFollowingActions.
                        // The check at the top of the loop then skips all remaining links without
                        // an error message.
                        bool boolActionKilled = false;

                        Microsoft.Office.Interop.Word._Application application = (Microsoft.Office.Interop.Word._Application)objectWord;
                        // One link per iteration in Index order. Apart from the returns for
                        // missing recorded values, only boolCancel and boolActionKilled stop the
                        // loop before the last link.
                        for (int intSort = 0; intSort < sortList.Count; intSort++)
                        {
                            if (boolActionKilled)
                                break;

                            Microsoft.Office.Interop.Word.Document documentWork = null;

                            // When the stack-trace test is true, the link works on Word's active
                            // document, looked up again for each link; otherwise it works on the
                            // document the caller passed. Because of the per-link lookup, a link
                            // can see a document that an earlier link created or activated.
                            bool boolRestoreRibbon = System.Environment.StackTrace.Contains("D3Startup2007.Connect.onAction")
                                                     ||
                                                     System.Environment.StackTrace.Contains("D3Startup2007") == false;

                            if (boolRestoreRibbon)
                            {
                                // With no open document the working document stays null, and the
                                // server then gets a null Document.
                                if (application.Documents.Count > 0 && application.ActiveDocument != null)
                                    documentWork = application.ActiveDocument;
                            }
                            else
                                documentWork = (Microsoft.Office.Interop.Word.Document)objectDocument;

                            XmlNode xmlNodeLink = (XmlNode)sortList.GetByIndex(intSort);

                            string stringObjectCallbackResult = string.Empty;
                            if (xmlNodeLink.Attributes["ObjectCallbackResult"] != null)
                                stringObjectCallbackResult = xmlNodeLink.Attributes["ObjectCallbackResult"].Value.ToString();

                            // A cached link needs a third parameter, the value to record. With
                            // only two parameters it falls through to the execute branch below.
                            if (stringObjectCallbackResult.Length > 0 && stringObjectCallbackResult.ToLower().CompareTo("cached") == 0 && objectParameters.Length > 2)
                            {
                                // The value is stored under "document|ObjectID|ObjectCallback",
                                // for example "C:\Docs\a.docx|cboLang|onChange", replacing any
                                // earlier value. A later link reads it back through a "cached" map
                                // entry whose ParameterValue entry is "cboLang|onChange".
                                string stringLinkKey = stringDocumentName + "|" + xmlNodeLink.Attributes["ObjectID"].Value.ToString() + "|" + xmlNodeLink.Attributes["ObjectCallback"].Value.ToString();

                                if (_sortedListCache.Contains(stringLinkKey))
                                    _sortedListCache.SetByIndex(_sortedListCache.IndexOfKey(stringLinkKey), objectParameters[2]);
                                else
                                    _sortedListCache.Add(stringLinkKey, objectParameters[2]);

                                // A Group of "None", in any letter case, counts as no group.
                                string stringGroupName = string.Empty;
                                if (xmlNodeLink.Attributes["Group"] != null && string.Compare(xmlNodeLink.Attributes["Group"].Value, "None", System.StringComparison.OrdinalIgnoreCase) != 0)
                                    stringGroupName = xmlNodeLink.Attributes["Group"].Value.ToString();

                                string stringVariableGroup = string.Empty;
                                if (xmlNodeLink.Attributes["VariableGroup"] != null)
                                    stringVariableGroup = xmlNodeLink.Attributes["VariableGroup"].Value.ToString();

                                string stringVariableName = string.Empty;
                                if (xmlNodeLink.Attributes["VariableName"] != null)
                                    stringVariableName = xmlNodeLink.Attributes["VariableName"].Value.ToString();

                                // Grouped values are also collected per document and group, so a
                                // link with a "group" parameter can later receive all of them
                                // joined together.
                                if (stringGroupName.Length > 0)
                                {
                                    // The group name forcenewdocument does not store anything. It
                                    // opens a new visible document, waits half a second, activates
                                    // it and lets Word process pending messages; later links that
                                    // take the active document then get the new one.
                                    if (string.Compare(stringGroupName, "forcenewdocument", System.StringComparison.OrdinalIgnoreCase) == 0)
                                    {
                                        object objectMissing = System.Type.Missing;
                                        object objectVisible = true;

                                        documentWork = ((Microsoft.Office.Interop.Word.Application)objectWord).Documents.Add(ref objectMissing, ref objectMissing, ref objectMissing, ref objectVisible);
                                        System.Threading.Thread.Sleep(500);
                                        documentWork.Activate();
                                        System.Windows.Forms.Application.DoEvents();
                                    }
                                    else
                                    {
                                        // The inner key is "ObjectID|ObjectCallback" inside the
                                        // "document|group" list, so each control has one value per
                                        // group, and recording again replaces it.
                                        string stringGroupKey = stringDocumentName + "|" + stringGroupName;
                                        string stringObjectKey = xmlNodeLink.Attributes["ObjectID"].Value.ToString() + "|" + xmlNodeLink.Attributes["ObjectCallback"].Value.ToString();

                                        if (!_sortedListGroups.ContainsKey(stringGroupKey))
                                            _sortedListGroups.Add(stringGroupKey, new System.Collections.SortedList());

                                        // A group list is created empty the first time its key is
                                        // seen and then filled in place.
                                        System.Collections.SortedList sortedListKeyValues = _sortedListGroups.Values[_sortedListGroups.IndexOfKey(stringGroupKey)];

                                        string stringValueParameter = System.Convert.ToString(objectParameters[2]);

                                        // With both VariableGroup and VariableName set, the value
                                        // is stored as "VariableGroup#VariableName#value", for
                                        // example "Header#Title#Annual_Report".
                                        if (stringVariableGroup.Length > 0 && stringVariableName.Length > 0)
                                            stringValueParameter = stringVariableGroup + "#" + stringVariableName + "#" + stringValueParameter;


                                        if (sortedListKeyValues.Contains(stringObjectKey))
                                            sortedListKeyValues.SetByIndex(sortedListKeyValues.IndexOfKey(stringObjectKey), stringValueParameter);
                                        else
                                            sortedListKeyValues.Add(stringObjectKey, stringValueParameter);
                                    }
                                }
                            }
                            else
                            {
                                // In force-cache mode only links marked InitialRun="true" (in any
                                // letter case) run; otherwise every non-cached link runs.
                                bool boolInitialRun = false;
                                if (xmlNodeLink.Attributes["InitialRun"] != null && string.Compare(xmlNodeLink.Attributes["InitialRun"].Value, "true", System.StringComparison.OrdinalIgnoreCase) == 0)
                                    boolInitialRun = true;

                                if (!boolForceCache || boolInitialRun)
                                {

                                    // Each attribute read below is a comma-separated list whose
                                    // entries line up by position with the entries of the matching
                                    // ValueMap attribute. An absent or empty attribute leaves its
                                    // array null.
                                    string stringParameterType = string.Empty;
                                    if (xmlNodeLink.Attributes["ParameterType"] != null)
                                        stringParameterType = xmlNodeLink.Attributes["ParameterType"].Value;

                                    string[] arrayStringParameterType = null;
                                    if (stringParameterType != null && stringParameterType.Length > 0)
                                        arrayStringParameterType = stringParameterType.Split(',');

                                    string stringParameterValue = string.Empty;
                                    if (xmlNodeLink.Attributes["ParameterValue"] != null)
                                        stringParameterValue = xmlNodeLink.Attributes["ParameterValue"].Value;

                                    string[] arrayStringParameterValue = null;
                                    if (stringParameterValue != null && stringParameterValue.Length > 0)
                                        arrayStringParameterValue = stringParameterValue.Split(',');

                                    string stringParameterValueMap = string.Empty;
                                    if (xmlNodeLink.Attributes["ParameterValueMap"] != null)
                                        stringParameterValueMap = xmlNodeLink.Attributes["ParameterValueMap"].Value;

                                    string[] arrayStringParameterValueMap = null;
                                    if (stringParameterValueMap != null && stringParameterValueMap.Length > 0)
                                        arrayStringParameterValueMap = stringParameterValueMap.Split(',');

                                    // ParameterValueMissing gives, per position, the message to
                                    // use when a cached value has not been recorded. A message
                                    // starting with "#" lets a method argument go ahead without
                                    // the value.
                                    string stringParameterValueMissing = string.Empty;
                                    if (xmlNodeLink.Attributes["ParameterValueMissing"] != null)
                                        stringParameterValueMissing = xmlNodeLink.Attributes["ParameterValueMissing"].Value;

                                    string[] arrayStringParameterValueMissing = null;
                                    if (stringParameterValueMissing != null && stringParameterValueMissing.Length > 0)
                                        arrayStringParameterValueMissing = stringParameterValueMissing.Split(',');

                                    // The constructor attributes mirror the parameter ones:
                                    // ConstructorType, ConstructorParameter,
                                    // ConstructorParameterValueMap and
                                    // ConstructorParameterValueMissing.
                                    string stringConstructorParameterType = string.Empty;
                                    if (xmlNodeLink.Attributes["ConstructorType"] != null)
                                        stringConstructorParameterType = xmlNodeLink.Attributes["ConstructorType"].Value;

                                    string[] arrayStringConstructorParameterType = null;
                                    if (stringConstructorParameterType != null && stringConstructorParameterType.Length > 0)
                                        arrayStringConstructorParameterType = stringConstructorParameterType.Split(',');

                                    string stringConstructorValue = string.Empty;
                                    if (xmlNodeLink.Attributes["ConstructorParameter"] != null)
                                        stringConstructorValue = xmlNodeLink.Attributes["ConstructorParameter"].Value;

                                    string[] arrayStringConstructorValue = null;
                                    if (stringConstructorValue != null && stringConstructorValue.Length > 0)
                                        arrayStringConstructorValue = stringConstructorValue.Split(',');

                                    string stringConstructorValueMap = string.Empty;
                                    if (xmlNodeLink.Attributes["ConstructorParameterValueMap"] != null)
                                        stringConstructorValueMap = xmlNodeLink.Attributes["ConstructorParameterValueMap"].Value;

                                    string[] arrayStringConstructorValueMap = null;
                                    if (stringConstructorValueMap != null && stringConstructorValueMap.Length > 0)
                                        arrayStringConstructorValueMap = stringConstructorValueMap.Split(',');

                                    string stringConstructorValueMissing = string.Empty;
                                    if (xmlNodeLink.Attributes["ConstructorParameterValueMissing"] != null)
                                        stringConstructorValueMissing = xmlNodeLink.Attributes["ConstructorParameterValueMissing"].Value;

                                    string[] arrayStringConstructorValueMissing = null;
                                    if (stringConstructorValueMissing != null && stringConstructorValueMissing.Length > 0)
                                        arrayStringConstructorValueMissing = stringConstructorValueMissing.Split(',');

                                    // ServerType must be present and numeric. Convert.ToInt32
                                    // throws otherwise, and nothing in this method catches that,
                                    // so the exception reaches the caller.
                                    Helpers.eMacroServerType macroServerType = (Helpers.eMacroServerType)System.Convert.ToInt32(xmlNodeLink.Attributes["ServerType"].Value);

                                    // These lookups ignore attribute-name case and return an empty
                                    // string when the attribute is absent. The indexer reads above
                                    // are case-sensitive and give null instead.
                                    string stringAssembly = Helpers.GetAttributeValueByNames(xmlNodeLink, "Assembly");
                                    string stringType = Helpers.GetAttributeValueByNames(xmlNodeLink, "Type");
                                    string stringTypeCached = Helpers.GetAttributeValueByNames(xmlNodeLink, "TypeCached");
                                    string stringMethod = Helpers.GetAttributeValueByNames(xmlNodeLink, "Method");
                                    string stringAutoRefresh = Helpers.GetAttributeValueByNames(xmlNodeLink, "AutoRefresh");
                                    string strParameterType = Helpers.GetAttributeValueByNames(xmlNodeLink, "ParameterType");

                                    // AutoRefresh and TypeCached accept the text Convert.ToBoolean
                                    // understands, such as "true" or "False"; any other text
                                    // leaves them false.
                                    bool boolAutoRefresh = false;
                                    if (stringAutoRefresh != null && stringAutoRefresh.Length > 0)
                                        try { boolAutoRefresh = Convert.ToBoolean(stringAutoRefresh); }
                                        catch { }

                                    bool boolCached = false;
                                    if (stringTypeCached != null && stringTypeCached.Length > 0)
                                        try { boolCached = Convert.ToBoolean(stringTypeCached); }
                                        catch { }

                                    // With a ConstructorParameterValueMap, each map entry fills
                                    // the constructor argument at the same position. "variable"
                                    // takes the caller's next value, "constant" converts the
                                    // ConstructorParameter entry, "cached" reads a recorded value,
                                    // "wordapplication" and "worddocument" pass Word or the
                                    // working document, and any other word passes the raw entry.
                                    // Types come from the same position in ConstructorType and
                                    // must resolve through Type.GetType.
                                    object[] objectConstructorValues = new object[0];
                                    if (arrayStringConstructorValueMap != null && arrayStringConstructorValueMap.Length > 0)
                                    {
                                        // Caller values start at index 2, because [0] and [1] hold
                                        // the object ID and callback name.
                                        int intParameter = 2;
                                        objectConstructorValues = new object[arrayStringConstructorValueMap.Length];
                                        for (int intParameterValue = 0; intParameterValue < arrayStringConstructorValueMap.Length; intParameterValue++)
                                        {
                                            switch (arrayStringConstructorValueMap[intParameterValue].ToString().ToLower())
                                            {
                                                case "variable":
                                                    // The caller index moves on only when a value is
                                                    // used. A null caller value leaves this argument
                                                    // null and is not skipped, so every later variable
                                                    // entry also stays null. A failed conversion here is
                                                    // not caught and leaves the method.
                                                    if (objectParameters.Length > intParameter)
                                                        if (objectParameters[intParameter] != null)
                                                        {
                                                            objectConstructorValues[intParameterValue] = System.Convert.ChangeType(objectParameters[intParameter], System.Type.GetType(arrayStringConstructorParameterType[intParameterValue].ToString()));
                                                            intParameter++;
                                                        }
                                                    break;
                                                case "constant":
                                                    // A constant entry with no ConstructorParameter
                                                    // entry at its position leaves the argument null.
                                                    if (arrayStringConstructorValue != null && intParameterValue < arrayStringConstructorValue.Length)
                                                    {
                                                        // A single-entry map converts the whole
                                                        // ConstructorParameter text, so commas in it are
                                                        // kept. ConstructorParameter "a,b" with map
                                                        // "constant" and type System.String gives the single
                                                        // argument "a,b".
                                                        if (arrayStringConstructorValueMap.Length > 1)
                                                            objectConstructorValues[intParameterValue] = System.Convert.ChangeType(arrayStringConstructorValue[intParameterValue], System.Type.GetType(arrayStringConstructorParameterType[intParameterValue].ToString()));
                                                        else
                                                            objectConstructorValues = new object[] { System.Convert.ChangeType(stringConstructorValue, System.Type.GetType(arrayStringConstructorParameterType[intParameterValue].ToString())) };
                                                    }
                                                    break;
                                                case "cached":
                                                    // The entry has the form "ObjectID|ObjectCallback";
                                                    // the part before the bar names the missing value in
                                                    // the default message.
                                                    string[] arrayStringKeyValue = arrayStringConstructorValue[intParameterValue].Split('|');
                                                    string stringKeyName = string.Empty;
                                                    if (arrayStringKeyValue != null && arrayStringKeyValue.Length > 0)
                                                        stringKeyName = arrayStringKeyValue[0];

                                                    string stringKeyValue = string.Empty;
                                                    if (arrayStringKeyValue != null && arrayStringKeyValue.Length > 1)
                                                        stringKeyValue = arrayStringKeyValue[1];

                                                    string stringLinkKey = stringDocumentName + "|" + arrayStringConstructorValue[intParameterValue];

                                                    // A missing recorded value ends the whole call at
                                                    // once and no later link runs. The message is the
                                                    // link's ConstructorParameterValueMissing entry at
                                                    // this position, or the resource text followed by
                                                    // the key name.
                                                    if (!_sortedListCache.ContainsKey(stringLinkKey))
                                                    {
                                                        if (arrayStringConstructorValueMissing != null && intParameterValue < arrayStringConstructorValueMissing.Length && arrayStringConstructorValueMissing[intParameterValue].Length > 0)
                                                            stringReturnMessage = arrayStringConstructorValueMissing[intParameterValue];
                                                        else
                                                            stringReturnMessage = _resourceManager.GetString("STRING_MISSING_CACHED_PARAMETER") + stringKeyName;
                                                        return objectResult;
                                                    }
                                                    // The recorded value is converted to the type at the
                                                    // same position in ConstructorType.
                                                    objectConstructorValues[intParameterValue] = System.Convert.ChangeType(_sortedListCache.GetByIndex(_sortedListCache.IndexOfKey(stringLinkKey)), System.Type.GetType(arrayStringConstructorParameterType[intParameterValue].ToString()));
                                                    break;
                                                case "wordapplication":
                                                    // Passes objectWord as received, which is the
                                                    // application the resolver chose.
                                                    objectConstructorValues[intParameterValue] = objectWord;
                                                    break;
                                                case "worddocument":
                                                    objectConstructorValues[intParameterValue] = documentWork;
                                                    // A server built around a specific document is not
                                                    // cached; a cached instance would keep the document
                                                    // it was first built with.
                                                    boolCached = false;
                                                    break;
                                                default:
                                                    // An unknown map word passes the
                                                    // ConstructorParameter entry as an unconverted
                                                    // string.
                                                    objectConstructorValues[intParameterValue] = arrayStringConstructorValue[intParameterValue];
                                                    break;
                                            }
                                        }
                                    }
                                    else
                                        if (stringConstructorValue.Trim().Length > 0)
                                        {
                                            try
                                            {
                                                // Non-numeric text makes this conversion throw; the
                                                // exception is swallowed and the constructor gets no
                                                // arguments.
                                                Helpers.eServerConstructorParameter serverConstructorParameter = (Helpers.eServerConstructorParameter)System.Convert.ToInt32(stringConstructorValue);
                                                switch (serverConstructorParameter)
                                                {
                                                    case Helpers.eServerConstructorParameter.WordApplication:
                                                        objectConstructorValues = new object[1] { objectWord };
                                                        break;
                                                    case Helpers.eServerConstructorParameter.WordDocument:
                                                        objectConstructorValues = new object[1] { documentWork };
                                                        boolCached = false;
                                                        break;
                                                }
                                            }
                                            catch
                                            {
                                            }
                                        }



                                    // Without a ParameterValueMap, the method gets the raw
                                    // ParameterValue text as its only argument, or no argument
                                    // when that text is empty.
                                    object[] objectParametersValues = null;
                                    if (stringParameterValue.Length > 0)
                                        objectParametersValues = new object[1] { stringParameterValue };
                                    else
                                        objectParametersValues = new object[0];

                                    // With a map, one argument per map entry is built and
                                    // converted to the type at the same position in ParameterType.
                                    if (arrayStringParameterValueMap != null && arrayStringParameterValueMap.Length > 0)
                                    {
                                        int intParameter = 2;
                                        objectParametersValues = new object[arrayStringParameterValueMap.Length];
                                        for (int intParameterValue = 0; intParameterValue < arrayStringParameterValueMap.Length; intParameterValue++)
                                        {
                                            switch (arrayStringParameterValueMap[intParameterValue].ToString().ToLower())
                                            {
                                                // initial_run passes the boolForceCache flag,
                                                // converted to the declared type. It needs a
                                                // ParameterValue entry at the same position, and a
                                                // failed conversion leaves the argument null.
                                                case "initial_run":
                                                    if (arrayStringParameterValue != null && intParameterValue < arrayStringParameterValue.Length)
                                                        try
                                                        {
                                                            objectParametersValues[intParameterValue] = System.Convert.ChangeType(boolForceCache, System.Type.GetType(arrayStringParameterType[intParameterValue].ToString()));
                                                        }
                                                        catch { }
                                                    break;
                                                // Same caller-value rule as for constructors, except
                                                // that a value that cannot be converted leaves the
                                                // argument null and still uses up its caller slot.
                                                case "variable":
                                                    if (objectParameters.Length > intParameter)
                                                        if (objectParameters[intParameter] != null)
                                                        {
                                                            try
                                                            {
                                                                objectParametersValues[intParameterValue] = System.Convert.ChangeType(objectParameters[intParameter], System.Type.GetType(arrayStringParameterType[intParameterValue].ToString()));
                                                            }
                                                            catch { }
                                                            intParameter++;
                                                        }
                                                    break;
                                                case "constant":
                                                    // A constant with no ParameterValue entry at its
                                                    // position stays null. A single-entry map converts
                                                    // the whole ParameterValue text, commas included.
                                                    if (arrayStringParameterValue != null && intParameterValue < arrayStringParameterValue.Length)
                                                    {
                                                        if (arrayStringParameterValueMap.Length > 1)
                                                            objectParametersValues[intParameterValue] = System.Convert.ChangeType(arrayStringParameterValue[intParameterValue], System.Type.GetType(arrayStringParameterType[intParameterValue].ToString()));
                                                        else
                                                            objectParametersValues = new object[] { System.Convert.ChangeType(stringParameterValue, System.Type.GetType(arrayStringParameterType[intParameterValue].ToString())) };
                                                    }
                                                    break;
                                                case "cached":
                                                    // The entry has the form "ObjectID|ObjectCallback",
                                                    // and its first part names the value in the default
                                                    // message.
                                                    string[] arrayStringKeyValue = arrayStringParameterValue[intParameterValue].Split('|');
                                                    string stringKeyName = string.Empty;
                                                    if (arrayStringKeyValue != null && arrayStringKeyValue.Length > 0)
                                                        stringKeyName = arrayStringKeyValue[0];

                                                    string stringKeyValue = string.Empty;
                                                    if (arrayStringKeyValue != null && arrayStringKeyValue.Length > 1)
                                                        stringKeyValue = arrayStringKeyValue[1];

                                                    string stringLinkKey = stringDocumentName + "|" + arrayStringParameterValue[intParameterValue];

                                                    // When the recorded value is missing, a message
                                                    // starting with "#" lets the link go ahead: the
                                                    // argument becomes the text "X", the message is
                                                    // cleared and the next map entry is handled. Any
                                                    // other message ends the call with that message.
                                                    if (!_sortedListCache.ContainsKey(stringLinkKey))
                                                    {
                                                        if (arrayStringParameterValueMissing != null && intParameterValue < arrayStringParameterValueMissing.Length && arrayStringParameterValueMissing[intParameterValue].Length > 0)
                                                            stringReturnMessage = arrayStringParameterValueMissing[intParameterValue];
                                                        else
                                                            stringReturnMessage = _resourceManager.GetString("STRING_MISSING_CACHED_PARAMETER") + stringKeyName;
                                                        if (stringReturnMessage.StartsWith("#"))
                                                        {
                                                            objectParametersValues[intParameterValue] = "X";
                                                            stringReturnMessage = string.Empty;
                                                            continue;
                                                        }
                                                        else
                                                            return objectResult;
                                                    }
                                                    // A recorded value is converted to the type declared
                                                    // at this position.
                                                    objectParametersValues[intParameterValue] = System.Convert.ChangeType(_sortedListCache.GetByIndex(_sortedListCache.IndexOfKey(stringLinkKey)), System.Type.GetType(arrayStringParameterType[intParameterValue].ToString()));
                                                    break;
                                                case "group":
                                                    // "group" joins the values recorded under
                                                    // "document|group". It first checks that every
                                                    // cached sibling link carrying that Group value has
                                                    // recorded something.
                                                    string stringGroup = arrayStringParameterValue[intParameterValue];
                                                    string stringGroupKey = stringDocumentName + "|" + stringGroup;

                                                    // A group with no recorded values leaves
                                                    // sortedListGroup null, which the check below treats
                                                    // as every member missing.
                                                    System.Collections.SortedList sortedListGroup = null;
                                                    if (_sortedListGroups.ContainsKey(stringGroupKey))
                                                        sortedListGroup = _sortedListGroups[stringGroupKey];

                                                    string stringObjectCallbackResultWork = string.Empty;
                                                    string stringObjectCallback = string.Empty;
                                                    string stringObjectID = string.Empty;
                                                    string stringObjectKey = string.Empty;

                                                    // A sibling without a value sets the message from
                                                    // its GroupValueMissing attribute, or from the
                                                    // resource text plus its ObjectID. A message
                                                    // starting with "#" is dropped and the check goes
                                                    // on; any other ends the call.
                                                    foreach (XmlNode xmlNodeLinkWork in xmlNodeLink.ParentNode.ChildNodes)
                                                    {
                                                        if (xmlNodeLinkWork.Attributes["ObjectCallbackResult"] != null)
                                                            stringObjectCallbackResultWork = xmlNodeLinkWork.Attributes["ObjectCallbackResult"].Value.ToString();
                                                        else
                                                            stringObjectCallbackResultWork = string.Empty;

                                                        string stringGroupName = string.Empty;
                                                        if (xmlNodeLinkWork.Attributes["Group"] != null)
                                                            stringGroupName = xmlNodeLinkWork.Attributes["Group"].Value.ToString();
                                                        else
                                                            stringGroupName = string.Empty;

                                                        // Only siblings that are cached themselves and whose
                                                        // Group equals this group name exactly, case
                                                        // included, take part in the check.
                                                        if ((string.Compare(stringObjectCallbackResultWork, "cached", System.StringComparison.OrdinalIgnoreCase) == 0)
                                                            &&
                                                            (string.CompareOrdinal(stringGroupName, stringGroup) == 0))
                                                        {
                                                            if (xmlNodeLinkWork.Attributes["ObjectCallback"] != null)
                                                                stringObjectCallback = xmlNodeLinkWork.Attributes["ObjectCallback"].Value.ToString();
                                                            else
                                                                stringObjectCallback = string.Empty;

                                                            if (xmlNodeLinkWork.Attributes["ObjectID"] != null)
                                                                stringObjectID = xmlNodeLinkWork.Attributes["ObjectID"].Value.ToString();
                                                            else
                                                                stringObjectID = string.Empty;

                                                            stringObjectKey = stringObjectID + "|" + stringObjectCallback;

                                                            if (sortedListGroup == null || !sortedListGroup.ContainsKey(stringObjectKey))
                                                            {
                                                                string stringValueMissing = string.Empty;
                                                                if (xmlNodeLinkWork.Attributes["GroupValueMissing"] != null)
                                                                    stringValueMissing = xmlNodeLinkWork.Attributes["GroupValueMissing"].Value;

                                                                stringReturnMessage = stringValueMissing;

                                                                if (stringReturnMessage.Length == 0)
                                                                    stringReturnMessage = _resourceManager.GetString("STRING_MISSING_GROUPS_VALUE") + stringObjectID;

                                                                if (stringReturnMessage.ToLower().StartsWith("#"))
                                                                    stringReturnMessage = string.Empty;
                                                                else
                                                                    return objectResult;

                                                            }
                                                        }
                                                    }

                                                    string stringParameter = string.Empty;

                                                    if (sortedListGroup != null)
                                                    {
                                                        // Values are joined with "|" in the sorted order of
                                                        // their "ObjectID|ObjectCallback" keys, not in link
                                                        // order.
                                                        for (int intKeyValue = 0; intKeyValue < sortedListGroup.Count; intKeyValue++)
                                                        {
                                                            if (stringParameter.Length > 0)
                                                                stringParameter = stringParameter + "|";

                                                            string stringKeyValueParameter = sortedListGroup.GetByIndex(intKeyValue).ToString();
                                                            // Underscores are decoded in this order: "___" to
                                                            // "|", then "__" to "#", then "_" to a space. So
                                                            // "Header#Title#Annual_Report" becomes
                                                            // "Header#Title#Annual Report", and "a___b" becomes
                                                            // "a|b" rather than "a# b".
                                                            stringKeyValueParameter = stringKeyValueParameter.Replace("___", "|").Replace("__", "#").Replace("_", " ");

                                                            stringParameter = stringParameter + stringKeyValueParameter;
                                                        }
                                                    }
                                                    // With no recorded group, the argument is an empty
                                                    // string.
                                                    objectParametersValues[intParameterValue] = stringParameter;
                                                    break;
                                                default:
                                                    // A map word not listed above converts the
                                                    // ParameterValue entry at this position to its
                                                    // declared type.
                                                    objectParametersValues[intParameterValue] = System.Convert.ChangeType(arrayStringParameterValue[intParameterValue], System.Type.GetType(arrayStringParameterType[intParameterValue].ToString()));
                                                    break;
                                            }
                                        }
                                    }

                                    // Any message still set at this point, including one the
                                    // caller passed in, is shown in a message box, and the server
                                    // still runs. The message is read with Length, so callers pass
                                    // a non-null string.
                                    if (stringReturnMessage.Length > 0)
                                        MessageBox.Show(stringReturnMessage);

                                    switch (macroServerType)
                                    {
                                        case Helpers.eMacroServerType.NET:
                                            try
                                            {
                                                object objectScripting = null;

                                                // Cached servers are stored under the Assembly and
                                                // Type text joined without a separator, for example
                                                // "Tools.dllTools.Manager". They are reused across
                                                // links, calls and documents with the constructor
                                                // arguments of their first creation.
                                                if (boolCached)
                                                    if (_sortedListMacroServers.ContainsKey(stringAssembly + stringType))
                                                        objectScripting = _sortedListMacroServers.GetByIndex(_sortedListMacroServers.IndexOfKey(stringAssembly + stringType));

                                                if (objectScripting == null)
                                                {
                                                    // LoadType loads the assembly and its references,
                                                    // then calls the constructor that matches
                                                    // objectConstructorValues.
                                                    objectScripting = Helpers.LoadType(AppDomain.CurrentDomain, stringAssembly, stringType, objectConstructorValues);
                                                    if (boolCached)
                                                        _sortedListMacroServers.Add(stringAssembly + stringType, objectScripting);
                                                }

                                                try
                                                {
                                                    string stringActiveDocumentName = string.Empty;
                                                    // Before each call the server is given Word, the
                                                    // working document (null when Word has no active
                                                    // document), AutoRefresh and AllowUIUpdates. Each
                                                    // goes through a matching property or a one-argument
                                                    // method of the same name, and a server that has
                                                    // neither is not an error.
                                                    Helpers.SetObjectProperty(objectScripting, "Word", "System.Object", application);
                                                    if ((application.Documents.Count > 0) && (application.ActiveDocument != null))
                                                    {
                                                        stringActiveDocumentName = application.ActiveDocument.Name;
                                                        Helpers.SetObjectProperty(objectScripting, "Document", "System.Object", documentWork);
                                                    }
                                                    else
                                                    {
                                                        Helpers.SetObjectProperty(objectScripting, "Document", "System.Object", null);
                                                    }

                                                    Helpers.SetObjectProperty(objectScripting, "AutoRefresh", "System.Boolean", boolAutoRefresh);
                                                    Helpers.SetObjectProperty(objectScripting, "AllowUIUpdates", "System.Boolean", allowUIUpdates);

                                                    // The method is looked up by name and these
                                                    // parameter types, so ParameterType must list
                                                    // exactly the method's parameter types.
                                                    string[] arrayType = new string[0];
                                                    if (strParameterType.Length > 0)
                                                    {
                                                        arrayType = strParameterType.Split(',');
                                                    }

                                                    objectResult = Helpers.RunMethod(objectScripting, stringMethod, arrayType, objectParametersValues);
                                                    stringActiveDocumentName = string.Empty;

                                                    // Reading Name throws COMException when the document
                                                    // object no longer answers, for example after the
                                                    // server has closed it. documentWork is then rebound
                                                    // to Word's active document.
                                                    if (documentWork != null)
                                                    {
                                                        try
                                                        {
                                                            stringActiveDocumentName = documentWork.Name;
                                                        }
                                                        catch (System.Runtime.InteropServices.COMException)
                                                        {
                                                            if ((application.Documents.Count > 0) && (application.ActiveDocument != null))
                                                            {
                                                                documentWork = application.ActiveDocument;
                                                                stringActiveDocumentName = documentWork.Name;
                                                            }
                                                        }
                                                    }

                                                    // Pending window messages are pumped only when the
                                                    // split marker occurs at most once in the current
                                                    // stack and the type name, in lower case, contains
                                                    // the tested text.
                                                    string[] splitStackTrace = Environment.StackTrace.Split(new string[] { "_InvokeMethodFast" }, 3, StringSplitOptions.RemoveEmptyEntries);
                                                    if (splitStackTrace != null && splitStackTrace.Length < 3 && stringType.ToLower().Contains("managersds"))
                                                    {
                                                        System.Windows.Forms.Application.DoEvents();
                                                    }
                                                }
                                                catch (Exception ex)
                                                {
                                                    // RunMethod rethrows control messages with their
                                                    // text intact, and taking the innermost exception
                                                    // reaches that text.
                                                    while (ex.InnerException != null) { ex = ex.InnerException; }
                                                    // A kill message stops the later links without
                                                    // setting a message or cancelling; the result so far
                                                    // is kept.
                                                    if (ex.Message.StartsWith(PREFIX_KILL_FOLLOWING_ACTIONS))
                                                    {
                                                        boolActionKilled = true;
                                                    }
                                                    else if (ex.Message.StartsWith(PREFIX_REFRESH))
                                                    {
                                                        // Only the first refresh request is kept:
                                                        // "eRefresh,3" sets All, and a later "eRefresh,1" is
                                                        // ignored because the indicator is no longer None.
                                                        // The part after the comma must be an integer.
                                                        if (refreshUIIndicator == Helpers.eRefreshUI.None)
                                                        {
                                                            string[] stringParametersWork = ex.Message.Split(',');
                                                            if (stringParametersWork != null && stringParametersWork.Length > 1)
                                                            {
                                                                refreshUIIndicator = (Helpers.eRefreshUI)Convert.ToInt32(stringParametersWork[1]);
                                                            }
                                                        }
                                                    }
                                                    else
                                                        if (ex.Source.CompareTo("Symenex") == 0)
                                                        {
                                                            // Exceptions whose Source is the tested name show
                                                            // only their message; others get their stack trace
                                                            // added. Either way the loop stops after this link.
                                                            stringReturnMessage = ex.Message;
                                                            boolCancel = true;
                                                        }
                                                        else
                                                        {
                                                            stringReturnMessage = ex.Message + Environment.NewLine + ex.StackTrace;
                                                            boolCancel = true;
                                                        }
                                                }
                                            }
                                            catch (Exception ex)
                                            {
                                                // Failures before the call, such as LoadType errors,
                                                // also set the message and end the loop.
                                                while (ex.InnerException != null) { ex = ex.InnerException; }
                                                if (ex.Source.CompareTo("Symenex") == 0)
                                                    stringReturnMessage = ex.Message;
                                                else
                                                    stringReturnMessage = ex.Message + Environment.NewLine + ex.StackTrace;

                                                boolCancel = true;
                                            }
                                            break;
                                        case Helpers.eMacroServerType.Unknown:
                                            // Unknown and VBA servers are not executed; each stops
                                            // the loop with a fixed message.
                                            stringReturnMessage = "Unknow metod of execution (Unknown)";
                                            boolCancel = true;
                                            break;
                                        case Helpers.eMacroServerType.VBA:
                                            stringReturnMessage = "Unknow metod of execution (VBA)";
                                            boolCancel = true;
                                            break;
                                        default:
                                            break;
                                    }
                                    // Leaves the link loop, and the method then returns with the
                                    // message set.
                                    if (boolCancel)
                                        break;
                                }
                            }
                        }
                    }
                }
                else
                    stringReturnMessage = _resourceManager.GetString("ErrorNoButtoMacroLinksDetected");
            else
                stringReturnMessage = _resourceManager.GetString("ErrorNoButtonsMacrosLinksDetected");

            return objectResult;
        }

        /// <summary>
        /// Resolves Word and the document the same way as the resolver without ribbon, then
        /// forwards the ribbon so tab-activation links can use it. objectWord is required here,
        /// since this overload has no null branch.
        /// </summary>
        public static object ExecuteCallback(object[] objectParameters
                                           , object objectWord
                                           , ref string stringReturnMessage
                                           , object ribbon
                                           , ref Helpers.eRefreshUI refreshUI
                                           , bool boolForceCache)
        {
            object objectResult = null;
            string stringDocumentName = string.Empty;
            Microsoft.Office.Interop.Word._Application application = null;
            Microsoft.Office.Interop.Word.Document document = null;
            // Same Window-or-Application test as in the other resolver.
            if (!objectWord.GetType().Equals(typeof(Microsoft.Office.Interop.Word.Application)))
            {
                try
                {
                    document = ((Microsoft.Office.Interop.Word.Window)objectWord).Document;
                    application = ((Microsoft.Office.Interop.Word.Window)objectWord).Application;
                }
                catch
                {
                    application = (Microsoft.Office.Interop.Word._Application)objectWord;
                }
            }
            else
            {
                application = (Microsoft.Office.Interop.Word._Application)objectWord;
            }
            try
            {
                string stringCreateDocument = string.Empty;
                bool boolCreateDocument = false;
                if (stringCreateDocument.Length > 0)
                {
                    boolCreateDocument = System.Convert.ToBoolean(stringCreateDocument);
                }
                try
                {
                    // Falls back to Word's active document when no window document was given.
                    if ((document == null) && (application.Documents.Count > 0))
                    {
                        document = application.ActiveDocument;
                    }
                }
                catch { }
                if (document == null)
                {
                    if (boolCreateDocument)
                    {
                        object objectMissing = System.Type.Missing;
                        object objectVisible = true;
                        object objectTemplate = System.Type.Missing;
                        stringCreateDocument = string.Empty;
                        if (stringCreateDocument != null && stringCreateDocument.Length > 0)
                        {
                            objectTemplate = stringCreateDocument;
                        }

                        document = application.Documents.Add(ref objectTemplate, ref objectMissing, ref objectMissing, ref objectVisible);
                        System.Threading.Thread.Sleep(500);
                        document.Activate();
                        System.Windows.Forms.Application.DoEvents();
                    }
                }
                // The label is built as in the other resolver, for example "Report.docx:tabMain,
                // onLoad".
                string stringInfo = string.Empty;
                if (objectParameters != null)
                {
                    System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
                    for (int i = 0; i < objectParameters.Length; i++)
                    {
                        if (stringBuilder.Length > 0)
                            stringBuilder.Append(", ");

                        stringBuilder.Append(objectParameters[i]);
                    }
                    stringInfo = stringBuilder.ToString();
                }

                if (document != null)
                    stringDocumentName = document.Name + ":" + stringInfo;
                else
                    stringDocumentName = "No Document:" + stringInfo;
            }
            catch { }

            if (stringDocumentName.Length != 0)
            {
                // The document goes to the ribbon dispatcher only while Word has an active
                // document.
                if ((application.Documents.Count > 0) && (application.ActiveDocument != null))
                    objectResult = Helpers.ExecuteCallback(objectParameters, application, document, ribbon, ref stringReturnMessage, ref refreshUI, boolForceCache);
                else
                    objectResult = Helpers.ExecuteCallback(objectParameters, application, null, ribbon, ref stringReturnMessage, ref refreshUI, boolForceCache);

                // Adds the label to any message, as the other resolver does.
                if (stringReturnMessage != null && stringReturnMessage.Length > 0)
                    stringReturnMessage = stringReturnMessage + Environment.NewLine + Environment.NewLine + stringDocumentName;
            }
            else
            {
                string stringInfo = string.Empty;
                if (objectParameters != null)
                {
                    System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
                    for (int i = 0; i < objectParameters.Length; i++)
                    {
                        if (stringBuilder.Length > 0)
                            stringBuilder.Append(", ");

                        stringBuilder.Append(objectParameters[i]);
                    }
                    stringInfo = stringBuilder.ToString();
                }
                // Reached when the label could not be built.
                stringReturnMessage = "No Active Document:" + stringInfo;
            }
            return objectResult;
        }

        /// <summary>
        /// Handles links like the dispatcher without ribbon, with three differences.
        /// objectParameters[1] may hold two callback names separated by a comma. A link whose
        /// ObjectCallback is onActivateTab switches the ribbon to its TabID instead of running
        /// anything. Servers are not given AllowUIUpdates.
        /// </summary>
        public static object ExecuteCallback(object[] objectParameters
                                           , object objectWord
                                           , object objectDocument
                                           , object ribbon
                                           , ref string stringReturnMessage
                                           , ref Helpers.eRefreshUI refreshUIIndicator
                                           , bool boolForceCache)
        {
            object objectResult = null;

            Microsoft.Office.Interop.Word.Document document = (Microsoft.Office.Interop.Word.Document)objectDocument;

            // Shares the static ObjectLinks node with the other dispatcher, so whichever runs
            // first finds it for both.
            if (_xmlNodeObjectLinks == null && Helpers._xmlDocumentPanesElement != null)
            {
                ArrayList arrayListTBDataNodes = new ArrayList();
                Helpers.GetNodes(Helpers._xmlDocumentPanesElement, arrayListTBDataNodes, "ObjectLinks");
                if (arrayListTBDataNodes.Count > 0)
                    _xmlNodeObjectLinks = (XmlNode)arrayListTBDataNodes[0];
            }

            if (_xmlNodeObjectLinks != null)
                if (_xmlNodeObjectLinks.ChildNodes.Count > 0)
                {
                    SortedList sortList = new SortedList();

                    // Two comma-separated names select the links for either callback;
                    // "onLoad,onActivate" builds an XPath with an "or". The sort by Index then
                    // merges both sets into one order.
                    string[] arrayCallbackOnArrivalEvents = objectParameters[1].ToString().Split(',');
                    string stringXPath = string.Empty;
                    if (arrayCallbackOnArrivalEvents.Length == 1)
                        stringXPath = string.Format("*[@ObjectID= '{0}' and @ObjectCallback='{1}']", objectParameters[0].ToString(), objectParameters[1].ToString());
                    else
                        if (arrayCallbackOnArrivalEvents.Length == 2)
                            stringXPath = string.Format("*[@ObjectID= '{0}' and (@ObjectCallback='{1}' or @ObjectCallback='{2}')]", objectParameters[0].ToString(), arrayCallbackOnArrivalEvents[0], arrayCallbackOnArrivalEvents[1]);

                    X.XmlNodeList xmlNodeLinks = _xmlNodeObjectLinks.SelectNodes(stringXPath);

                    foreach (XmlNode xmlNodeLink in xmlNodeLinks)
                    {
                        // Index padding, and the exception on a repeated Index, work as in the
                        // other dispatcher.
                        string stringIndex = xmlNodeLink.Attributes["Index"].Value;
                        stringIndex = stringIndex.PadLeft(3, ' ');
                        sortList.Add(stringIndex, xmlNodeLink);
                    }

                    if (sortList.Count > 0)
                    {
                        bool boolCancel = false;
                        // Same document key prefix as in the other dispatcher, so both read and
                        // write the same recorded values.
                        string stringDocumentName = "No Document";
                        if (document != null)
                            stringDocumentName = document.FullName;

                        bool boolActionKilled = false;

                        Microsoft.Office.Interop.Word._Application application = (Microsoft.Office.Interop.Word._Application)objectWord;
                        for (int intSort = 0; intSort < sortList.Count; intSort++)
                        {
                            if (boolActionKilled)
                                break;

                            Microsoft.Office.Interop.Word.Document documentWork = null;

                            // Same choice between Word's active document and the passed one as in
                            // the other dispatcher.
                            bool boolRestoreRibbon = System.Environment.StackTrace.Contains("D3Startup2007.Connect.onAction")
                                                     ||
                                                     System.Environment.StackTrace.Contains("D3Startup2007") == false;

                            if (boolRestoreRibbon)
                            {
                                if (application.Documents.Count > 0 && application.ActiveDocument != null)
                                    documentWork = application.ActiveDocument;
                            }
                            else
                                documentWork = (Microsoft.Office.Interop.Word.Document)objectDocument;

                            XmlNode xmlNodeLink = (XmlNode)sortList.GetByIndex(intSort);

                            string stringObjectCallbackResult = string.Empty;

                            // The name comparison is exact. An onActivateTab link never reaches
                            // the cache or execute branches.
                            if (xmlNodeLink.Attributes["ObjectCallback"].Value == "onActivateTab")
                            {
                                if (xmlNodeLink.Attributes["TabID"] != null && ribbon != null)
                                {
                                    bool worked = false;
                                    try
                                    {
                                        // InvokeMember calls the method by name on whatever ribbon
                                        // object was passed. Any object with an ActivateTab method
                                        // taking the tab ID works, and if that call throws,
                                        // ActivateTabMso is tried; failures of both are ignored.
                                        ribbon.GetType().InvokeMember("ActivateTab", BindingFlags.InvokeMethod, null, ribbon, new Object[] { xmlNodeLink.Attributes["TabID"].Value });
                                        worked = true;
                                    }
                                    catch { worked = false; }
                                    
                                    try
                                    {
                                        if (worked == false)
                                            ribbon.GetType().InvokeMember("ActivateTabMso", BindingFlags.InvokeMethod, null, ribbon, new Object[] { xmlNodeLink.Attributes["TabID"].Value });
                                    }
                                    catch { }
                                }
                                // Moves on to the next link, skipping both branches below.
                                continue;
                            }

                            if (xmlNodeLink.Attributes["ObjectCallbackResult"] != null)
                                stringObjectCallbackResult = xmlNodeLink.Attributes["ObjectCallbackResult"].Value.ToString();

                            // From here on, the cached and execute branches behave as in the other
                            // dispatcher.
                            if (stringObjectCallbackResult.Length > 0 && stringObjectCallbackResult.ToLower().CompareTo("cached") == 0 && objectParameters.Length > 2)
                            {
                                // Key "document|ObjectID|ObjectCallback", shared with the other
                                // dispatcher's recordings.
                                string stringLinkKey = stringDocumentName + "|" + xmlNodeLink.Attributes["ObjectID"].Value.ToString() + "|" + xmlNodeLink.Attributes["ObjectCallback"].Value.ToString();

                                if (_sortedListCache.Contains(stringLinkKey))
                                    _sortedListCache.SetByIndex(_sortedListCache.IndexOfKey(stringLinkKey), objectParameters[2]);
                                else
                                    _sortedListCache.Add(stringLinkKey, objectParameters[2]);

                                string stringGroupName = string.Empty;
                                if (xmlNodeLink.Attributes["Group"] != null && string.Compare(xmlNodeLink.Attributes["Group"].Value, "None", System.StringComparison.OrdinalIgnoreCase) != 0)
                                    stringGroupName = xmlNodeLink.Attributes["Group"].Value.ToString();

                                string stringVariableGroup = string.Empty;
                                if (xmlNodeLink.Attributes["VariableGroup"] != null)
                                    stringVariableGroup = xmlNodeLink.Attributes["VariableGroup"].Value.ToString();

                                string stringVariableName = string.Empty;
                                if (xmlNodeLink.Attributes["VariableName"] != null)
                                    stringVariableName = xmlNodeLink.Attributes["VariableName"].Value.ToString();

                                if (stringGroupName.Length > 0)
                                {
                                    if (string.Compare(stringGroupName, "forcenewdocument", System.StringComparison.OrdinalIgnoreCase) == 0)
                                    {
                                        object objectMissing = System.Type.Missing;
                                        object objectVisible = true;

                                        documentWork = ((Microsoft.Office.Interop.Word.Application)objectWord).Documents.Add(ref objectMissing, ref objectMissing, ref objectMissing, ref objectVisible);
                                        System.Threading.Thread.Sleep(500);
                                        documentWork.Activate();
                                        System.Windows.Forms.Application.DoEvents();
                                    }
                                    else
                                    {
                                        // Group lists are shared with the other dispatcher under
                                        // the same "document|group" keys.
                                        string stringGroupKey = stringDocumentName + "|" + stringGroupName;
                                        string stringObjectKey = xmlNodeLink.Attributes["ObjectID"].Value.ToString() + "|" + xmlNodeLink.Attributes["ObjectCallback"].Value.ToString();

                                        if (!_sortedListGroups.ContainsKey(stringGroupKey))
                                            _sortedListGroups.Add(stringGroupKey, new System.Collections.SortedList());

                                        System.Collections.SortedList sortedListKeyValues = _sortedListGroups.Values[_sortedListGroups.IndexOfKey(stringGroupKey)];

                                        // Stored as text, with the VariableGroup#VariableName#
                                        // prefix added when both attributes are set.
                                        string stringValueParameter = System.Convert.ToString(objectParameters[2]);

                                        if (stringVariableGroup.Length > 0 && stringVariableName.Length > 0)
                                            stringValueParameter = stringVariableGroup + "#" + stringVariableName + "#" + stringValueParameter;


                                        if (sortedListKeyValues.Contains(stringObjectKey))
                                            sortedListKeyValues.SetByIndex(sortedListKeyValues.IndexOfKey(stringObjectKey), stringValueParameter);
                                        else
                                            sortedListKeyValues.Add(stringObjectKey, stringValueParameter);
                                    }
                                }
                            }
                            else
                            {
                                bool boolInitialRun = false;
                                // Only InitialRun links run in force-cache mode.
                                if (xmlNodeLink.Attributes["InitialRun"] != null && string.Compare(xmlNodeLink.Attributes["InitialRun"].Value, "true", System.StringComparison.OrdinalIgnoreCase) == 0)
                                    boolInitialRun = true;

                                if (!boolForceCache || boolInitialRun)
                                {

                                    string stringParameterType = string.Empty;
                                    if (xmlNodeLink.Attributes["ParameterType"] != null)
                                        stringParameterType = xmlNodeLink.Attributes["ParameterType"].Value;

                                    string[] arrayStringParameterType = null;
                                    if (stringParameterType != null && stringParameterType.Length > 0)
                                        arrayStringParameterType = stringParameterType.Split(',');

                                    string stringParameterValue = string.Empty;
                                    if (xmlNodeLink.Attributes["ParameterValue"] != null)
                                        stringParameterValue = xmlNodeLink.Attributes["ParameterValue"].Value;

                                    string[] arrayStringParameterValue = null;
                                    if (stringParameterValue != null && stringParameterValue.Length > 0)
                                        arrayStringParameterValue = stringParameterValue.Split(',');

                                    string stringParameterValueMap = string.Empty;
                                    if (xmlNodeLink.Attributes["ParameterValueMap"] != null)
                                        stringParameterValueMap = xmlNodeLink.Attributes["ParameterValueMap"].Value;

                                    string[] arrayStringParameterValueMap = null;
                                    if (stringParameterValueMap != null && stringParameterValueMap.Length > 0)
                                        arrayStringParameterValueMap = stringParameterValueMap.Split(',');

                                    string stringParameterValueMissing = string.Empty;
                                    if (xmlNodeLink.Attributes["ParameterValueMissing"] != null)
                                        stringParameterValueMissing = xmlNodeLink.Attributes["ParameterValueMissing"].Value;

                                    string[] arrayStringParameterValueMissing = null;
                                    if (stringParameterValueMissing != null && stringParameterValueMissing.Length > 0)
                                        arrayStringParameterValueMissing = stringParameterValueMissing.Split(',');

                                    string stringConstructorParameterType = string.Empty;
                                    if (xmlNodeLink.Attributes["ConstructorType"] != null)
                                        stringConstructorParameterType = xmlNodeLink.Attributes["ConstructorType"].Value;

                                    string[] arrayStringConstructorParameterType = null;
                                    if (stringConstructorParameterType != null && stringConstructorParameterType.Length > 0)
                                        arrayStringConstructorParameterType = stringConstructorParameterType.Split(',');

                                    string stringConstructorValue = string.Empty;
                                    if (xmlNodeLink.Attributes["ConstructorParameter"] != null)
                                        stringConstructorValue = xmlNodeLink.Attributes["ConstructorParameter"].Value;

                                    string[] arrayStringConstructorValue = null;
                                    if (stringConstructorValue != null && stringConstructorValue.Length > 0)
                                        arrayStringConstructorValue = stringConstructorValue.Split(',');

                                    string stringConstructorValueMap = string.Empty;
                                    if (xmlNodeLink.Attributes["ConstructorParameterValueMap"] != null)
                                        stringConstructorValueMap = xmlNodeLink.Attributes["ConstructorParameterValueMap"].Value;

                                    string[] arrayStringConstructorValueMap = null;
                                    if (stringConstructorValueMap != null && stringConstructorValueMap.Length > 0)
                                        arrayStringConstructorValueMap = stringConstructorValueMap.Split(',');

                                    string stringConstructorValueMissing = string.Empty;
                                    if (xmlNodeLink.Attributes["ConstructorParameterValueMissing"] != null)
                                        stringConstructorValueMissing = xmlNodeLink.Attributes["ConstructorParameterValueMissing"].Value;

                                    string[] arrayStringConstructorValueMissing = null;
                                    if (stringConstructorValueMissing != null && stringConstructorValueMissing.Length > 0)
                                        arrayStringConstructorValueMissing = stringConstructorValueMissing.Split(',');

                                    // ServerType is required and numeric, as in the other
                                    // dispatcher.
                                    Helpers.eMacroServerType macroServerType = (Helpers.eMacroServerType)System.Convert.ToInt32(xmlNodeLink.Attributes["ServerType"].Value);

                                    string stringAssembly = Helpers.GetAttributeValueByNames(xmlNodeLink, "Assembly");
                                    string stringType = Helpers.GetAttributeValueByNames(xmlNodeLink, "Type");
                                    string stringTypeCached = Helpers.GetAttributeValueByNames(xmlNodeLink, "TypeCached");
                                    string stringMethod = Helpers.GetAttributeValueByNames(xmlNodeLink, "Method");
                                    string stringAutoRefresh = Helpers.GetAttributeValueByNames(xmlNodeLink, "AutoRefresh");
                                    string strParameterType = Helpers.GetAttributeValueByNames(xmlNodeLink, "ParameterType");

                                    bool boolAutoRefresh = false;
                                    if (stringAutoRefresh != null && stringAutoRefresh.Length > 0)
                                        try { boolAutoRefresh = Convert.ToBoolean(stringAutoRefresh); }
                                        catch { }

                                    bool boolCached = false;
                                    if (stringTypeCached != null && stringTypeCached.Length > 0)
                                        try { boolCached = Convert.ToBoolean(stringTypeCached); }
                                        catch { }

                                    // Constructor arguments follow the same map rules as in the
                                    // other dispatcher.
                                    object[] objectConstructorValues = new object[0];
                                    if (arrayStringConstructorValueMap != null && arrayStringConstructorValueMap.Length > 0)
                                    {
                                        int intParameter = 2;
                                        objectConstructorValues = new object[arrayStringConstructorValueMap.Length];
                                        for (int intParameterValue = 0; intParameterValue < arrayStringConstructorValueMap.Length; intParameterValue++)
                                        {
                                            switch (arrayStringConstructorValueMap[intParameterValue].ToString().ToLower())
                                            {
                                                case "variable":
                                                    if (objectParameters.Length > intParameter)
                                                        if (objectParameters[intParameter] != null)
                                                        {
                                                            // A failed conversion here is not caught, as in the
                                                            // other dispatcher.
                                                            objectConstructorValues[intParameterValue] = System.Convert.ChangeType(objectParameters[intParameter], System.Type.GetType(arrayStringConstructorParameterType[intParameterValue].ToString()));
                                                            intParameter++;
                                                        }
                                                    break;
                                                case "constant":
                                                    if (arrayStringConstructorValue != null && intParameterValue < arrayStringConstructorValue.Length)
                                                    {
                                                        if (arrayStringConstructorValueMap.Length > 1)
                                                            objectConstructorValues[intParameterValue] = System.Convert.ChangeType(arrayStringConstructorValue[intParameterValue], System.Type.GetType(arrayStringConstructorParameterType[intParameterValue].ToString()));
                                                        else
                                                            objectConstructorValues = new object[] { System.Convert.ChangeType(stringConstructorValue, System.Type.GetType(arrayStringConstructorParameterType[intParameterValue].ToString())) };
                                                    }
                                                    break;
                                                case "cached":
                                                    string[] arrayStringKeyValue = arrayStringConstructorValue[intParameterValue].Split('|');
                                                    string stringKeyName = string.Empty;
                                                    if (arrayStringKeyValue != null && arrayStringKeyValue.Length > 0)
                                                        stringKeyName = arrayStringKeyValue[0];

                                                    string stringKeyValue = string.Empty;
                                                    if (arrayStringKeyValue != null && arrayStringKeyValue.Length > 1)
                                                        stringKeyValue = arrayStringKeyValue[1];

                                                    string stringLinkKey = stringDocumentName + "|" + arrayStringConstructorValue[intParameterValue];

                                                    // A missing recorded constructor value ends the call
                                                    // with the configured or resource message.
                                                    if (!_sortedListCache.ContainsKey(stringLinkKey))
                                                    {
                                                        if (arrayStringConstructorValueMissing != null && intParameterValue < arrayStringConstructorValueMissing.Length && arrayStringConstructorValueMissing[intParameterValue].Length > 0)
                                                            stringReturnMessage = arrayStringConstructorValueMissing[intParameterValue];
                                                        else
                                                            stringReturnMessage = _resourceManager.GetString("STRING_MISSING_CACHED_PARAMETER") + stringKeyName;
                                                        return objectResult;
                                                    }
                                                    objectConstructorValues[intParameterValue] = System.Convert.ChangeType(_sortedListCache.GetByIndex(_sortedListCache.IndexOfKey(stringLinkKey)), System.Type.GetType(arrayStringConstructorParameterType[intParameterValue].ToString()));
                                                    break;
                                                case "wordapplication":
                                                    objectConstructorValues[intParameterValue] = objectWord;
                                                    break;
                                                case "worddocument":
                                                    objectConstructorValues[intParameterValue] = documentWork;
                                                    boolCached = false;
                                                    break;
                                                default:
                                                    objectConstructorValues[intParameterValue] = arrayStringConstructorValue[intParameterValue];
                                                    break;
                                            }
                                        }
                                    }
                                    else
                                        if (stringConstructorValue.Trim().Length > 0)
                                        {
                                            try
                                            {
                                                Helpers.eServerConstructorParameter serverConstructorParameter = (Helpers.eServerConstructorParameter)System.Convert.ToInt32(stringConstructorValue);
                                                switch (serverConstructorParameter)
                                                {
                                                    case Helpers.eServerConstructorParameter.WordApplication:
                                                        objectConstructorValues = new object[1] { objectWord };
                                                        break;
                                                    case Helpers.eServerConstructorParameter.WordDocument:
                                                        objectConstructorValues = new object[1] { documentWork };
                                                        boolCached = false;
                                                        break;
                                                }
                                            }
                                            catch
                                            {
                                            }
                                        }



                                    // Method arguments follow the same rules as in the other
                                    // dispatcher.
                                    object[] objectParametersValues = null;
                                    if (stringParameterValue.Length > 0)
                                        objectParametersValues = new object[1] { stringParameterValue };
                                    else
                                        objectParametersValues = new object[0];

                                    if (arrayStringParameterValueMap != null && arrayStringParameterValueMap.Length > 0)
                                    {
                                        int intParameter = 2;
                                        objectParametersValues = new object[arrayStringParameterValueMap.Length];
                                        for (int intParameterValue = 0; intParameterValue < arrayStringParameterValueMap.Length; intParameterValue++)
                                        {
                                            switch (arrayStringParameterValueMap[intParameterValue].ToString().ToLower())
                                            {
                                                case "initial_run":
                                                    if (arrayStringParameterValue != null && intParameterValue < arrayStringParameterValue.Length)
                                                        try
                                                        {
                                                            objectParametersValues[intParameterValue] = System.Convert.ChangeType(boolForceCache, System.Type.GetType(arrayStringParameterType[intParameterValue].ToString()));
                                                        }
                                                        catch { }
                                                    break;
                                                case "variable":
                                                    if (objectParameters.Length > intParameter)
                                                        if (objectParameters[intParameter] != null)
                                                        {
                                                            try
                                                            {
                                                                objectParametersValues[intParameterValue] = System.Convert.ChangeType(objectParameters[intParameter], System.Type.GetType(arrayStringParameterType[intParameterValue].ToString()));
                                                            }
                                                            catch { }
                                                            intParameter++;
                                                        }
                                                    break;
                                                case "constant":
                                                    if (arrayStringParameterValue != null && intParameterValue < arrayStringParameterValue.Length)
                                                    {
                                                        if (arrayStringParameterValueMap.Length > 1)
                                                            objectParametersValues[intParameterValue] = System.Convert.ChangeType(arrayStringParameterValue[intParameterValue], System.Type.GetType(arrayStringParameterType[intParameterValue].ToString()));
                                                        else
                                                            objectParametersValues = new object[] { System.Convert.ChangeType(stringParameterValue, System.Type.GetType(arrayStringParameterType[intParameterValue].ToString())) };
                                                    }
                                                    break;
                                                case "cached":
                                                    string[] arrayStringKeyValue = arrayStringParameterValue[intParameterValue].Split('|');
                                                    string stringKeyName = string.Empty;
                                                    if (arrayStringKeyValue != null && arrayStringKeyValue.Length > 0)
                                                        stringKeyName = arrayStringKeyValue[0];

                                                    string stringKeyValue = string.Empty;
                                                    if (arrayStringKeyValue != null && arrayStringKeyValue.Length > 1)
                                                        stringKeyValue = arrayStringKeyValue[1];

                                                    string stringLinkKey = stringDocumentName + "|" + arrayStringParameterValue[intParameterValue];

                                                    // Missing cached value: a message starting with "#"
                                                    // puts "X" in its place and goes on, and any other
                                                    // message ends the call.
                                                    if (!_sortedListCache.ContainsKey(stringLinkKey))
                                                    {
                                                        if (arrayStringParameterValueMissing != null && intParameterValue < arrayStringParameterValueMissing.Length && arrayStringParameterValueMissing[intParameterValue].Length > 0)
                                                            stringReturnMessage = arrayStringParameterValueMissing[intParameterValue];
                                                        else
                                                            stringReturnMessage = _resourceManager.GetString("STRING_MISSING_CACHED_PARAMETER") + stringKeyName;
                                                        if (stringReturnMessage.StartsWith("#"))
                                                        {
                                                            objectParametersValues[intParameterValue] = "X";
                                                            stringReturnMessage = string.Empty;
                                                            continue;
                                                        }
                                                        else
                                                            return objectResult;
                                                    }
                                                    objectParametersValues[intParameterValue] = System.Convert.ChangeType(_sortedListCache.GetByIndex(_sortedListCache.IndexOfKey(stringLinkKey)), System.Type.GetType(arrayStringParameterType[intParameterValue].ToString()));
                                                    break;
                                                // Group check and joining work as in the other
                                                // dispatcher.
                                                case "group":
                                                    string stringGroup = arrayStringParameterValue[intParameterValue];
                                                    string stringGroupKey = stringDocumentName + "|" + stringGroup;

                                                    System.Collections.SortedList sortedListGroup = null;
                                                    if (_sortedListGroups.ContainsKey(stringGroupKey))
                                                        sortedListGroup = _sortedListGroups[stringGroupKey];

                                                    string stringObjectCallbackResultWork = string.Empty;
                                                    string stringObjectCallback = string.Empty;
                                                    string stringObjectID = string.Empty;
                                                    string stringObjectKey = string.Empty;

                                                    foreach (XmlNode xmlNodeLinkWork in xmlNodeLink.ParentNode.ChildNodes)
                                                    {
                                                        if (xmlNodeLinkWork.Attributes["ObjectCallbackResult"] != null)
                                                            stringObjectCallbackResultWork = xmlNodeLinkWork.Attributes["ObjectCallbackResult"].Value.ToString();
                                                        else
                                                            stringObjectCallbackResultWork = string.Empty;

                                                        string stringGroupName = string.Empty;
                                                        if (xmlNodeLinkWork.Attributes["Group"] != null)
                                                            stringGroupName = xmlNodeLinkWork.Attributes["Group"].Value.ToString();
                                                        else
                                                            stringGroupName = string.Empty;

                                                        if ((string.Compare(stringObjectCallbackResultWork, "cached", System.StringComparison.OrdinalIgnoreCase) == 0)
                                                            &&
                                                            (string.CompareOrdinal(stringGroupName, stringGroup) == 0))
                                                        {
                                                            if (xmlNodeLinkWork.Attributes["ObjectCallback"] != null)
                                                                stringObjectCallback = xmlNodeLinkWork.Attributes["ObjectCallback"].Value.ToString();
                                                            else
                                                                stringObjectCallback = string.Empty;

                                                            if (xmlNodeLinkWork.Attributes["ObjectID"] != null)
                                                                stringObjectID = xmlNodeLinkWork.Attributes["ObjectID"].Value.ToString();
                                                            else
                                                                stringObjectID = string.Empty;

                                                            stringObjectKey = stringObjectID + "|" + stringObjectCallback;

                                                            if (sortedListGroup == null || !sortedListGroup.ContainsKey(stringObjectKey))
                                                            {
                                                                string stringValueMissing = string.Empty;
                                                                if (xmlNodeLinkWork.Attributes["GroupValueMissing"] != null)
                                                                    stringValueMissing = xmlNodeLinkWork.Attributes["GroupValueMissing"].Value;

                                                                stringReturnMessage = stringValueMissing;

                                                                if (stringReturnMessage.Length == 0)
                                                                    stringReturnMessage = _resourceManager.GetString("STRING_MISSING_GROUPS_VALUE") + stringObjectID;

                                                                if (stringReturnMessage.ToLower().StartsWith("#"))
                                                                    stringReturnMessage = string.Empty;
                                                                else
                                                                    return objectResult;

                                                            }
                                                        }
                                                    }

                                                    string stringParameter = string.Empty;

                                                    if (sortedListGroup != null)
                                                    {
                                                        for (int intKeyValue = 0; intKeyValue < sortedListGroup.Count; intKeyValue++)
                                                        {
                                                            if (stringParameter.Length > 0)
                                                                stringParameter = stringParameter + "|";

                                                            string stringKeyValueParameter = sortedListGroup.GetByIndex(intKeyValue).ToString();
                                                            // Same underscore decoding: "___" to "|", "__" to
                                                            // "#", "_" to a space.
                                                            stringKeyValueParameter = stringKeyValueParameter.Replace("___", "|").Replace("__", "#").Replace("_", " ");

                                                            stringParameter = stringParameter + stringKeyValueParameter;
                                                        }
                                                    }
                                                    objectParametersValues[intParameterValue] = stringParameter;
                                                    break;
                                                default:
                                                    objectParametersValues[intParameterValue] = System.Convert.ChangeType(arrayStringParameterValue[intParameterValue], System.Type.GetType(arrayStringParameterType[intParameterValue].ToString()));
                                                    break;
                                            }
                                        }
                                    }

                                    // Any remaining message is shown before the run, as above.
                                    if (stringReturnMessage.Length > 0)
                                        MessageBox.Show(stringReturnMessage);

                                    switch (macroServerType)
                                    {
                                        case Helpers.eMacroServerType.NET:
                                            try
                                            {
                                                object objectScripting = null;

                                                // Shares the server instance cache with the other
                                                // dispatcher, so a cached server created by either
                                                // one is reused by both.
                                                if (boolCached)
                                                    if (_sortedListMacroServers.ContainsKey(stringAssembly + stringType))
                                                        objectScripting = _sortedListMacroServers.GetByIndex(_sortedListMacroServers.IndexOfKey(stringAssembly + stringType));

                                                if (objectScripting == null)
                                                {
                                                    objectScripting = Helpers.LoadType(AppDomain.CurrentDomain, stringAssembly, stringType, objectConstructorValues);
                                                    if (boolCached)
                                                        _sortedListMacroServers.Add(stringAssembly + stringType, objectScripting);
                                                }

                                                try
                                                {
                                                    string stringActiveDocumentName = string.Empty;
                                                    Helpers.SetObjectProperty(objectScripting, "Word", "System.Object", application);
                                                    if ((application.Documents.Count > 0) && (application.ActiveDocument != null))
                                                    {
                                                        stringActiveDocumentName = application.ActiveDocument.Name;
                                                        Helpers.SetObjectProperty(objectScripting, "Document", "System.Object", documentWork);
                                                    }
                                                    else
                                                    {
                                                        Helpers.SetObjectProperty(objectScripting, "Document", "System.Object", null);
                                                    }

                                                    // Only Word, Document and AutoRefresh are set here.
                                                    // AllowUIUpdates keeps its current value, which for
                                                    // a cached server may come from an earlier call
                                                    // through the other dispatcher.
                                                    Helpers.SetObjectProperty(objectScripting, "AutoRefresh", "System.Boolean", boolAutoRefresh);

                                                    string[] arrayType = new string[0];
                                                    if (strParameterType.Length > 0)
                                                    {
                                                        arrayType = strParameterType.Split(',');
                                                    }

                                                    objectResult = Helpers.RunMethod(objectScripting, stringMethod, arrayType, objectParametersValues);
                                                    stringActiveDocumentName = string.Empty;

                                                    if (documentWork != null)
                                                    {
                                                        try
                                                        {
                                                            stringActiveDocumentName = documentWork.Name;
                                                        }
                                                        catch (System.Runtime.InteropServices.COMException)
                                                        {
                                                            if ((application.Documents.Count > 0) && (application.ActiveDocument != null))
                                                            {
                                                                documentWork = application.ActiveDocument;
                                                                stringActiveDocumentName = documentWork.Name;
                                                            }
                                                        }
                                                    }

                                                    string[] splitStackTrace = Environment.StackTrace.Split(new string[] { "_InvokeMethodFast" }, 3, StringSplitOptions.RemoveEmptyEntries);
                                                    if (splitStackTrace != null && splitStackTrace.Length < 3 && stringType.ToLower().Contains("managersds"))
                                                    {
                                                        System.Windows.Forms.Application.DoEvents();
                                                    }
                                                }
                                                catch (Exception ex)
                                                {
                                                    // Kill, refresh and other errors are handled as in
                                                    // the other dispatcher.
                                                    while (ex.InnerException != null) { ex = ex.InnerException; }
                                                    if (ex.Message.StartsWith(PREFIX_KILL_FOLLOWING_ACTIONS))
                                                    {
                                                        boolActionKilled = true;
                                                    }
                                                    else if (ex.Message.StartsWith(PREFIX_REFRESH))
                                                    {
                                                        if (refreshUIIndicator == Helpers.eRefreshUI.None)
                                                        {
                                                            string[] stringParametersWork = ex.Message.Split(',');
                                                            if (stringParametersWork != null && stringParametersWork.Length > 1)
                                                            {
                                                                refreshUIIndicator = (Helpers.eRefreshUI)Convert.ToInt32(stringParametersWork[1]);
                                                            }
                                                        }
                                                    }
                                                    else
                                                        if (ex.Source.CompareTo("Symenex") == 0)
                                                        {
                                                            stringReturnMessage = ex.Message;
                                                            boolCancel = true;
                                                        }
                                                        else
                                                        {
                                                            stringReturnMessage = ex.Message + Environment.NewLine + ex.StackTrace;
                                                            boolCancel = true;
                                                        }
                                                }
                                            }
                                            catch (Exception ex)
                                            {
                                                while (ex.InnerException != null) { ex = ex.InnerException; }
                                                // Load and setup failures end the loop with a
                                                // message, as above.
                                                if (ex.Source.CompareTo("Symenex") == 0)
                                                    stringReturnMessage = ex.Message;
                                                else
                                                    stringReturnMessage = ex.Message + Environment.NewLine + ex.StackTrace;

                                                boolCancel = true;
                                            }
                                            break;
                                        case Helpers.eMacroServerType.Unknown:
                                            stringReturnMessage = "Unknow metod of execution (Unknown)";
                                            boolCancel = true;
                                            break;
                                        case Helpers.eMacroServerType.VBA:
                                            stringReturnMessage = "Unknow metod of execution (VBA)";
                                            boolCancel = true;
                                            break;
                                        default:
                                            break;
                                    }
                                    if (boolCancel)
                                        break;
                                }
                            }
                        }
                    }
                }
                else
                    stringReturnMessage = _resourceManager.GetString("ErrorNoButtoMacroLinksDetected");
            else
                stringReturnMessage = _resourceManager.GetString("ErrorNoButtonsMacrosLinksDetected");

            return objectResult;
        }



        /// <summary>
        /// Creates the type through its parameterless constructor. An empty type name only loads
        /// the assembly and its references and returns null.
        /// </summary>
        public static object LoadType(AppDomain appDomain, string stringAssemblyName, string stringTypeName)
        {
            object[] constructorParameters = new object[0];
            return LoadType(appDomain, stringAssemblyName, stringTypeName, constructorParameters);
        }

        /// <summary>
        /// Resolves the assembly file, loads it and every reference not yet in appDomain, then
        /// creates stringTypeName, matched by full name, with constructorParameters. Exceptions
        /// whose Source is the tested name are rethrown as they are. Others are wrapped in a
        /// message listing the assembly, type, arguments and every inner message. An empty type
        /// name returns null.
        /// </summary>
        public static object LoadType(AppDomain appDomain, string stringAssemblyName, string stringTypeName, object[] constructorParameters)
        {
            #region Initialize result

            object objectResult = null;

            #endregion
            // Collects reference-load failures; a non-empty value after the loop aborts the load.
            string stringReferenceMessage = String.Empty;

            try
            {
                #region Resolve path from current assembly context (BaseDirectory)

                // Only a bare file name is resolved; a path containing a folder is used as given.
                if (Path.GetDirectoryName(stringAssemblyName).Length == 0)
                {
                    // CodeBase is turned into a local path, whose folder is where the executing
                    // assembly was loaded from.
                    string stringCurrentLocation = Path.GetDirectoryName(new System.Uri(System.Reflection.Assembly.GetExecutingAssembly().CodeBase).LocalPath);
                    if (!String.IsNullOrEmpty(stringCurrentLocation))
                    {
                        // In most cases this will work
                        System.Text.StringBuilder assemblyPath = new StringBuilder();
                        assemblyPath.Append(stringCurrentLocation);
                        assemblyPath.Append(@"\");
                        assemblyPath.Append(stringAssemblyName);

                        if (!System.IO.File.Exists(assemblyPath.ToString()))
                        {
                            // In some cases the current directory must be searched
                            DirectoryInfo currentDirectory = new DirectoryInfo(stringCurrentLocation);
                            // The first match of a recursive search wins, so with copies in
                            // several subfolders the one used is whichever GetFiles returns first.
                            FileInfo[] files = currentDirectory.GetFiles(stringAssemblyName, SearchOption.AllDirectories);
                            if (files.Length > 0)
                            {
                                stringAssemblyName = files[0].FullName;
                            }
                            else if (currentDirectory.Parent != null)
                            {
                                // And in fewer cases the parent directory  must be searched
                                files = currentDirectory.Parent.GetFiles(stringAssemblyName, SearchOption.AllDirectories);
                                if (files.Length > 0)
                                {
                                    stringAssemblyName = files[0].FullName;
                                }
                            }
                        }
                        else
                        {
                            stringAssemblyName = assemblyPath.ToString();
                        }
                    }
                }

                #endregion

                #region Loads assembly and References

                Assembly assemblyInstance = null;
                try
                {
                    #region Initial Load

                    // LoadAssembly reuses an assembly already loaded from the same path instead of
                    // loading the file again.
                    assemblyInstance = Helpers.LoadAssembly(stringAssemblyName);

                    #endregion
                }
                catch (Exception ex)
                {
                    #region Error on Inital Load

                    stringReferenceMessage = "Initial Load:" + ex.Message + Environment.NewLine + ex.StackTrace;
                    throw new Exception(stringReferenceMessage, ex);

                    #endregion
                }
                // Each reference not yet loaded is loaded from the main assembly's folder, a .dll
                // before an .exe of the same name, or otherwise by name through normal binding.
                // Every failure is collected so all of them are reported together.
                AssemblyName[] arrayAssemblyNames = assemblyInstance.GetReferencedAssemblies();
                for (int intPosition = 0; intPosition < arrayAssemblyNames.Length; intPosition++)
                {
                    try
                    {
                        #region Assembly already loaded ?

                        bool boolAlreadyLoaded = false;
                        Assembly[] arrayLoadedAssemblies = appDomain.GetAssemblies();
                        for (int intIndex = 0; intIndex < arrayLoadedAssemblies.Length; intIndex++)
                        {
                            // Matching is by full name, which includes the version, so another
                            // version of the same assembly does not count as loaded.
                            if (arrayAssemblyNames[intPosition].FullName == arrayLoadedAssemblies[intIndex].FullName)
                            {
                                boolAlreadyLoaded = true;
                            }
                        }
                        if (boolAlreadyLoaded)
                            continue;

                        #endregion

                        #region Load Assembly

                        try
                        {
                            string stringAssemblyFile = string.Empty;

                            #region Search for file in BaseDirectory

                            // Reference files are looked for only directly in the main assembly's
                            // folder, not in its subfolders.
                            stringAssemblyFile = Path.GetDirectoryName(stringAssemblyName) + @"\" + arrayAssemblyNames[intPosition].Name + ".dll";
                            if (!File.Exists(stringAssemblyFile))
                            {
                                stringAssemblyFile = Path.GetDirectoryName(stringAssemblyName) + @"\" + arrayAssemblyNames[intPosition].Name + ".exe";
                                if (!File.Exists(stringAssemblyFile))
                                    stringAssemblyFile = string.Empty;
                            }

                            #endregion

                            #region Load it from file

                            // The loaded assembly is not kept; loading it here makes it present in
                            // the domain before the type is created.
                            if (stringAssemblyFile.Length > 0)
                                System.Reflection.Assembly.LoadFrom(stringAssemblyFile);

                            #endregion

                            #region Load it from domain

                            else
                                System.Reflection.Assembly.Load(arrayAssemblyNames[intPosition]);

                            #endregion
                        }
                        catch (Exception ex) { throw ex; }

                        #endregion
                    }
                    catch (Exception ex)
                    {
                        #region Error on META Load

                        stringReferenceMessage = stringReferenceMessage + arrayAssemblyNames[intPosition].Name + ":" + ex.Message + Environment.NewLine;

                        #endregion
                    }
                }
                // Any reference failure aborts before the type is created, listing one
                // "Name:message" line per failed reference.
                if (stringReferenceMessage.Length > 0)
                    throw new Exception("Error during references load:" + Environment.NewLine + stringReferenceMessage);
                #endregion


                #region Call the constructor for result

                // With an empty type name, creation is skipped. ListTypes and LoadAssembly use
                // this to load reference assemblies together with their own references.
                if (stringTypeName.Length > 0)
                {
                    Type[] types;
                    try
                    {
                        // GetTypes loads every type in the assembly, so one type whose dependency
                        // is missing raises ReflectionTypeLoadException even when the wanted type
                        // is fine.
                        types = assemblyInstance.GetTypes();
                    }
                    catch (ReflectionTypeLoadException ex)
                    {
                        throw new Exception(ex.Message + ex.LoaderExceptions.ToString(), ex);
                    }
                    catch (Exception ex)
                    {
                        throw new Exception(ex.Message, ex);
                    }
                    while (types == null)
                        System.Threading.Thread.Sleep(5);

                    foreach (Type type in types)
                    {
                        // Only the first type whose FullName matches is created; nested types need
                        // the "Outer+Inner" form.
                        if (type.FullName == stringTypeName)
                        {
                            try
                            {
                                #region Call Default Constructor
                                // Activator picks the public constructor that matches the runtime
                                // types of constructorParameters; an empty array selects the
                                // parameterless one.
                                objectResult = Activator.CreateInstance(type, constructorParameters);
                                #endregion
                                break;
                            }
                            catch (System.Exception ex)
                            {
                                #region Errors on Default Constructor

                                // A constructor that throws its own "Symenex" exception has it
                                // passed up unwrapped, so the user sees its message.
                                if (ex.InnerException != null && ex.InnerException.Source.ToLower().CompareTo("symenex") == 0)
                                {
                                    throw ex.InnerException;
                                }
                                throw new Exception(ex.Message, ex);
                                #endregion
                            }
                        }
                    }
                }

                #endregion
            }
            catch (Exception ex)
            {
                #region Error on LoadType

                // Exceptions with Source "Symenex" pass through. Any other failure is rethrown
                // with the assembly, type, constructor arguments and the full chain of inner
                // messages.
                if (ex.Source.ToLower().CompareTo("symenex") == 0)
                    throw ex;

                StringBuilder stringBuilder = new StringBuilder();

                stringBuilder.AppendLine(@"---------------------------");
                stringBuilder.AppendLine("Assembly Name -> " + stringAssemblyName);
                stringBuilder.AppendLine("Type Name -> " + stringTypeName);
                if (constructorParameters != null)
                {
                    for (int intParameter = 0; intParameter < constructorParameters.Length; intParameter++)
                        stringBuilder.AppendLine($"Parameter({intParameter})[{constructorParameters[intParameter]?.GetType().Name}] ->  + {constructorParameters[intParameter]}");
                }

                // Writes each message and stack trace in the chain, outermost first, with a marker
                // line between them.
                while (ex != null)
                {
                    stringBuilder.AppendLine(ex.Message + " - " + ex.StackTrace);
                    ex = ex.InnerException;
                    if (ex != null)
                        stringBuilder.AppendLine("------InnerException Below:");
                }

                stringBuilder.AppendLine(@"---------------------------");

                throw new System.Exception(stringBuilder.ToString(), ex);

                #endregion
            }


            return objectResult;
        }

        /// <summary>
        /// Returns an already loaded assembly whose CodeBase local path equals the given path,
        /// ignoring case. Dynamic assemblies, and ones whose CodeBase cannot be read, are skipped.
        /// Otherwise the file is loaded with Assembly.LoadFrom.
        /// </summary>
        public static System.Reflection.Assembly LoadAssembly(string stringAssemblyName)
        {
            //Check if already loaded
            AppDomain domain = AppDomain.CurrentDomain;
            Assembly[] loadedAssemblies = domain.GetAssemblies();
            foreach (Assembly assemblyLoaded in loadedAssemblies)
            {
                try
                {
                    if (assemblyLoaded.IsDynamic == false && string.Compare(new Uri(assemblyLoaded.CodeBase).LocalPath, stringAssemblyName, System.StringComparison.OrdinalIgnoreCase) == 0)
                        return assemblyLoaded;
                }
                catch
                {

                }
            }
            return System.Reflection.Assembly.LoadFrom(stringAssemblyName);
        }

        /// <summary>
        /// Loads the assembly and its references like LoadType, then returns every type it defines.
        /// A bare name is only prefixed with the executing assembly's folder, without the subfolder
        /// search LoadType does.
        /// </summary>
        public static Type[] ListTypes(AppDomain appDomain, string stringAssemblyName)
        {
            Type[] results;

            #region Variables
            string stringReferenceMessage = String.Empty;
            #endregion

            try
            {
                #region Resolve path from current assembly context (BaseDirectory)

                // Only a bare file name is prefixed; if the file is not in that folder, the load
                // fails.
                if (Path.GetDirectoryName(stringAssemblyName).Length == 0)
                {
                    stringAssemblyName = Path.GetDirectoryName(new System.Uri(System.Reflection.Assembly.GetExecutingAssembly().CodeBase).LocalPath) + "\\" + stringAssemblyName;
                }

                #endregion

                #region Loads assembly and References

                Assembly assemblyInstance = null;
                try
                {
                    #region Initial Load

                    assemblyInstance = Helpers.LoadAssembly(stringAssemblyName);

                    #endregion
                }
                catch (Exception ex)
                {
                    #region Error on Inital Load

                    stringReferenceMessage = "Initial Load:" + ex.Message + Environment.NewLine + ex.StackTrace;
                    throw new Exception(stringReferenceMessage, ex);

                    #endregion
                }
                AssemblyName[] arrayAssemblyNames = assemblyInstance.GetReferencedAssemblies();
                for (int intPosition = 0; intPosition < arrayAssemblyNames.Length; intPosition++)
                {
                    try
                    {
                        #region Assembly already loaded ?

                        bool boolAlreadyLoaded = false;
                        // Stops at the first loaded assembly with the same full name.
                        Assembly[] arrayLoadedAssemblies = appDomain.GetAssemblies();
                        for (int intIndex = 0; intIndex < arrayLoadedAssemblies.Length; intIndex++)
                        {
                            if (arrayAssemblyNames[intPosition].FullName == arrayLoadedAssemblies[intIndex].FullName)
                            {
                                boolAlreadyLoaded = true;
                                break;
                            }
                        }
                        if (boolAlreadyLoaded)
                            continue;

                        #endregion

                        #region Load Assembly

                        try
                        {
                            string stringAssemblyFile = string.Empty;

                            #region Search for file in BaseDirectory

                            stringAssemblyFile = Path.GetDirectoryName(stringAssemblyName) + @"\" + arrayAssemblyNames[intPosition].Name + ".dll";
                            if (!File.Exists(stringAssemblyFile))
                            {
                                stringAssemblyFile = Path.GetDirectoryName(stringAssemblyName) + @"\" + arrayAssemblyNames[intPosition].Name + ".exe";
                                if (!File.Exists(stringAssemblyFile))
                                    stringAssemblyFile = string.Empty;
                            }

                            #endregion

                            #region Load it from file

                            // A reference file found here goes through LoadType with an empty type
                            // name, so that reference's own references are loaded as well.
                            if (stringAssemblyFile.Length > 0)
                                Helpers.LoadType(appDomain, stringAssemblyFile, string.Empty);

                            #endregion

                            #region Load it from domain

                            else
                                System.Reflection.Assembly.Load(arrayAssemblyNames[intPosition]);

                            #endregion
                        }
                        catch (Exception ex) { throw ex; }

                        #endregion
                    }
                    catch (Exception ex)
                    {
                        #region Error on META Load

                        // Failures are collected as "Name:message" lines and reported together
                        // after the loop.
                        stringReferenceMessage = stringReferenceMessage + arrayAssemblyNames[intPosition].Name + ":" + ex.Message + Environment.NewLine;

                        #endregion
                    }
                }
                if (stringReferenceMessage.Length > 0)
                    throw new Exception("Error during references load:" + Environment.NewLine + stringReferenceMessage);


                #endregion


                try
                {
                    results = assemblyInstance.GetTypes();
                }
                catch (ReflectionTypeLoadException ex)
                {
                    // The message lists each loader exception as "Source:Message" on its own line.
                    string stringAssemblyLoadExceptions = string.Empty;
                    for (int intException = 0; intException < ex.LoaderExceptions.Length; intException++)
                    {
                        if (stringAssemblyLoadExceptions.Length > 0)
                            stringAssemblyLoadExceptions += Environment.NewLine;
                        stringAssemblyLoadExceptions += ex.LoaderExceptions[intException].Source + ":";
                        stringAssemblyLoadExceptions += ex.LoaderExceptions[intException].Message;
                    }
                    throw new Exception(stringAssemblyLoadExceptions, ex);
                }
                catch (Exception ex)
                {
                    throw new Exception(ex.Message, ex);
                }
            }
            catch (Exception ex)
            {
                // Every failure leaves as a new Exception with the same message and the original
                // exception inside.
                throw new Exception(ex.Message, ex);
            }


            return results;
        }



        /// <summary>
        /// Finds the public method named stringMethodName whose parameters have the listed types
        /// and invokes it with the values at the same positions. Returns the method's result, or
        /// null when no such method exists or it returns void.
        /// </summary>
        public static object RunMethod(object objectWork, String stringMethodName, String[] stringParametersTypes, object[] objectParametersValues)
        {
            object objectResult = null;

            // Each name goes through Type.GetType, which finds only types in mscorlib or the
            // calling assembly unless the name is assembly-qualified. An unresolved name leaves
            // null in the array.
            Type[] typeParametersTypes = new Type[stringParametersTypes.Length];
            for (int i = 0; i < stringParametersTypes.Length; i++)
            {
                typeParametersTypes[i] = null;
                try
                {
                    typeParametersTypes[i] = System.Type.GetType(stringParametersTypes[i].ToString().Trim());
                }
                catch
                {
                }
            }



            // GetMethod sees only public members; among overloads of the same name, the listed
            // types pick one.
            MethodInfo methodInfo = objectWork.GetType().GetMethod(stringMethodName, typeParametersTypes);
            if (methodInfo != null)
            {
                try
                {
                    // Values are taken by position, up to the number of types; extra values are
                    // ignored.
                    object[] objectParametersWork = new object[typeParametersTypes.Length];
                    for (int intParameter = 0; intParameter < objectParametersWork.Length; intParameter++)
                    {
                        objectParametersWork[intParameter] = objectParametersValues[intParameter];
                    }
                    // Invoke wraps the method's own exceptions in TargetInvocationException, so
                    // the catch below takes the innermost exception.
                    objectResult = methodInfo.Invoke(objectWork, objectParametersWork);
                }
                catch (Exception ex)
                {
                    while (ex.InnerException != null) { ex = ex.InnerException; }
                    // Control messages ("eRefresh", "eKillFollowingActions") and "Symenex" errors
                    // are rethrown with their message intact, so the caller can match the prefix.
                    // Other errors are wrapped with method, types and values.
                    if (ex.Source.CompareTo("Symenex") == 0)
                        throw ex;
                    else

                        if (ex.Message.StartsWith(PREFIX_REFRESH))
                        throw new System.Exception(ex.Message);
                    else
                            if (ex.Message.StartsWith(PREFIX_KILL_FOLLOWING_ACTIONS))
                        throw new System.Exception(ex.Message);

                    // The wrapped message lists the types and values passed. Null values are left
                    // out, and values over 1000 characters are cut to their first 50 characters
                    // plus "(...)".
                    StringBuilder stringMethodParameterTypes = new StringBuilder();
                    if (stringParametersTypes != null && stringParametersTypes.Length > 0)
                    {
                        for (int intParameterType = 0; intParameterType < stringParametersTypes.Length; intParameterType++)
                        {
                            if (stringParametersTypes[intParameterType] != null)
                            {
                                if (stringMethodParameterTypes.Length > 0)
                                    stringMethodParameterTypes.Append(',');

                                stringMethodParameterTypes.Append(stringParametersTypes[intParameterType]);
                            }
                        }
                    }

                    StringBuilder stringMethodParameterValues = new StringBuilder();
                    if (objectParametersValues != null && objectParametersValues.Length > 0)
                    {
                        for (int intParameterValue = 0; intParameterValue < objectParametersValues.Length; intParameterValue++)
                        {
                            if (objectParametersValues[intParameterValue] != null)
                            {
                                if (stringMethodParameterValues.Length > 0)
                                    stringMethodParameterValues.Append(',');

                                string stringParameterValue = objectParametersValues[intParameterValue].ToString();
                                if (stringParameterValue.Length > 1000)
                                    stringParameterValue = stringParameterValue.Substring(0, 50) + "(...)";

                                stringMethodParameterValues.Append(stringParameterValue);
                            }
                        }
                    }

                    throw new System.Exception("Run Method From " + objectWork.GetType().ToString() + System.Environment.NewLine + "Method Name(" + stringMethodName + ")" + System.Environment.NewLine + "Method Type(" + stringMethodParameterTypes.ToString() + ")" + Environment.NewLine + "Method Value(" + stringMethodParameterValues.ToString() + ")" + Environment.NewLine + ex.Message + Environment.NewLine + ex.StackTrace);
                }
            }
            return objectResult;
        }

        /// <summary>
        /// Returns the image as a stdole IPictureDisp, obtained from
        /// AxHost2.GetIPictureDispFromPicture.
        /// </summary>
        public static stdole.IPictureDisp getIcon(System.Drawing.Image image)
        {
            return AxHost2.GetIPictureDispFromPicture(image);
        }

        /// <summary>
        /// The node must be an XmlElement. The image comes from its image attribute, or the default
        /// image, unmasked.
        /// </summary>
        public static stdole.IPictureDisp getIcon(XmlNode xmlNode)
        {
            return AxHost2.GetIPictureDispFromPicture(Helpers.GetImage((XmlElement)xmlNode, false));
        }

        /// <summary>
        /// Unmasked icon from the element's image attribute, or from the default image.
        /// </summary>
        public static stdole.IPictureDisp getIcon(XmlElement xmlElement)
        {
            return AxHost2.GetIPictureDispFromPicture(Helpers.GetImage(xmlElement, false));
        }

        /// <summary>
        /// With boolMask true the result is the two-colour mask that GetImage makes.
        /// </summary>
        public static stdole.IPictureDisp getIcon(XmlElement xmlElement, bool boolMask)
        {
            return AxHost2.GetIPictureDispFromPicture(Helpers.GetImage(xmlElement, boolMask));
        }

        public static stdole.IPictureDisp getIcon(XmlNode xmlNode, bool boolMask)
        {
            return AxHost2.GetIPictureDispFromPicture(Helpers.GetImage((XmlElement)xmlNode, boolMask));
        }

        /// <summary>
        /// Turns the bitmap into a two-colour mask in place by rewriting its pixel bytes. For
        /// 24-bit and 32-bit RGB, pure white stays white and every other pixel turns black. For
        /// 32-bit ARGB and PARGB, fully transparent pixels become opaque white and all others
        /// opaque black. 48-bit, 64-bit and unlisted formats are left unchanged.
        /// </summary>
        private static void SetMask(ref Bitmap bmp)
        {
            System.Drawing.Rectangle rec = new System.Drawing.Rectangle(0, 0, bmp.Width, bmp.Height);
            // LockBits exposes the raw pixel memory, which is copied into an array, changed there
            // and copied back before UnlockBits.
            BitmapData bmpData = bmp.LockBits(rec, ImageLockMode.ReadWrite, bmp.PixelFormat);

            // Bytes per pixel for the handled formats. Any other format keeps 0, which stops the
            // loop below before its first pass.
            int bytesPerPixel = 0;

            switch (bmp.PixelFormat)
            {
                case PixelFormat.Format24bppRgb:
                    bytesPerPixel = 3;
                    break;
                case PixelFormat.Format32bppPArgb:
                case PixelFormat.Format32bppArgb:
                    bytesPerPixel = 4;
                    break;
                case PixelFormat.Format32bppRgb:
                    bytesPerPixel = 4;
                    break;
                case PixelFormat.Format48bppRgb:
                    bytesPerPixel = 6;
                    break;
                case PixelFormat.Format64bppPArgb: case PixelFormat.Format64bppArgb:
                    bytesPerPixel = 8;
                    break;
            }

            IntPtr ptr = bmpData.Scan0;
            // Each row is padded to the stride, so whole strides are copied.
            int bytes = bmpData.Stride * bmp.Height;
            byte[] arreglo = new byte[bytes];

            System.Runtime.InteropServices.Marshal.Copy(ptr, arreglo, 0, bytes);


            // Each pixel's offset is its row times the stride plus its column, so the padding at
            // the end of a row is skipped. Formats not in the switch have no step and are left as
            // they are.
            for (int intPixel = 0; bytesPerPixel > 0 && intPixel < bmp.Width * bmp.Height; intPixel++)
            {
                // Offset example: a 16-pixel-wide 32-bit image has a stride of 64, so pixel 17, in
                // row 1 column 1, starts at 64 + 4 = 68.
                int i = (intPixel / bmp.Width) * bmpData.Stride + (intPixel % bmp.Width) * bytesPerPixel;
                switch (bmp.PixelFormat)
                {
                    case PixelFormat.Format48bppRgb:
                        break;
                    case PixelFormat.Format64bppPArgb: case PixelFormat.Format64bppArgb:
                        break;
                    case PixelFormat.Format24bppRgb:
                        // These pixel formats store channels in blue, green, red order, so bytes
                        // i, i+1 and i+2 are B, G and R.
                        if (System.Drawing.Color.White.B.Equals(arreglo[i]) && System.Drawing.Color.White.G.Equals(arreglo[i + 1]) && System.Drawing.Color.White.R.Equals(arreglo[i + 2]))
                        {
                            arreglo[i] = System.Drawing.Color.White.B;
                            arreglo[i + 1] = System.Drawing.Color.White.G;
                            arreglo[i + 2] = System.Drawing.Color.White.R;
                        }
                        else
                        {
                            arreglo[i] = System.Drawing.Color.Black.B;
                            arreglo[i + 1] = System.Drawing.Color.Black.G;
                            arreglo[i + 2] = System.Drawing.Color.Black.R;
                        }
                        break;
                    case PixelFormat.Format32bppPArgb: case PixelFormat.Format32bppArgb:
                        // Byte i+3 is alpha. Only exactly 0 counts as transparent, so a
                        // half-transparent pixel turns black.
                        if (arreglo[i + 3].Equals((byte)0))
                        {
                            arreglo[i] = System.Drawing.Color.White.B;
                            arreglo[i + 1] = System.Drawing.Color.White.G;
                            arreglo[i + 2] = System.Drawing.Color.White.R;
                            arreglo[i + 3] = System.Drawing.Color.White.A;
                        }
                        else
                        {
                            arreglo[i] = System.Drawing.Color.Black.B;
                            arreglo[i + 1] = System.Drawing.Color.Black.G;
                            arreglo[i + 2] = System.Drawing.Color.Black.R;
                            arreglo[i + 3] = System.Drawing.Color.Black.A;
                        }
                        break;
                    case PixelFormat.Format32bppRgb:
                        if (System.Drawing.Color.White.B.Equals(arreglo[i]) && System.Drawing.Color.White.G.Equals(arreglo[i + 1]) && System.Drawing.Color.White.R.Equals(arreglo[i + 2]))
                        {
                            arreglo[i] = System.Drawing.Color.White.B;
                            arreglo[i + 1] = System.Drawing.Color.White.G;
                            arreglo[i + 2] = System.Drawing.Color.White.R;
                        }
                        else
                        {
                            arreglo[i] = System.Drawing.Color.Black.B;
                            arreglo[i + 1] = System.Drawing.Color.Black.G;
                            arreglo[i + 2] = System.Drawing.Color.Black.R;
                        }
                        break;
                    default:
                        break;
                }

            }

            // The changed bytes go back into the bitmap's memory, row padding included, unchanged.
            System.Runtime.InteropServices.Marshal.Copy(arreglo, 0, ptr, bytes);
            bmp.UnlockBits(bmpData);
        }

        /// <summary>
        /// With a mask the colour image is fetched first and a copy of it is masked, so the cached
        /// colour image stays as it was.
        /// </summary>
        public static System.Drawing.Image GetImage(XmlElement xmlElement, bool boolMask)
        {
            // The default name is used when the element has no image attribute, and also when the
            // element itself is null.
            System.Drawing.Image image = null;
            string stringImageName = "NoImageActionButton.bmp";
            if (boolMask)
            {
                image = Helpers.GetImage(xmlElement, stringImageName, !boolMask);
                if (image != null)
                {
                    // The colour image is cached and shared, so the mask is made on a copy.
                    System.Drawing.Bitmap bmp = (Bitmap)image.Clone();
                    Helpers.SetMask(ref bmp);
                    image = bmp;
                }
                else
                    image = Helpers.GetImage(xmlElement, stringImageName, boolMask);
            }
            else
                image = Helpers.GetImage(xmlElement, stringImageName, boolMask);

            return image;
        }

        /// <summary>
        /// Picks the name to load. A null element loads the default name with the requested mask.
        /// An element with a non-empty image attribute loads that name. An element without one
        /// loads the default name unmasked, whatever boolMask says.
        /// </summary>
        public static System.Drawing.Image GetImage(XmlElement xmlElement, string stringDefaultImageName, bool boolMask)
        {
            System.Drawing.Image image = null;
            if (xmlElement == null)
            {
                object objectWord = null;
                image = Helpers.GetImage(objectWord, stringDefaultImageName, boolMask);
            }
            else
            {
                System.Xml.XmlAttribute xmlAttribute = xmlElement.Attributes["image"];
                // The attribute is tested with the exact name "image", then read again ignoring
                // case through GetAttributeValueByNames.
                if (xmlAttribute != null && xmlAttribute.Value.Length > 0)
                    image = Helpers.GetImage(null, Helpers.GetAttributeValueByNames(xmlElement, "image"), stringDefaultImageName, boolMask);
                else
                    image = Helpers.GetImage(stringDefaultImageName, false);
            }
            return image;
        }

        /// <summary>
        /// Goes through the null-element path, which calls the Word overload with no Word object.
        /// </summary>
        public static System.Drawing.Image GetImage(string stringImage, bool boolMask)
        {
            return Helpers.GetImage((XmlElement)null, stringImage, boolMask);
        }

        /// <summary>
        /// Word overload that supplies the default image name and forwards the rest.
        /// </summary>
        public static System.Drawing.Image GetImage(object objectWord, string stringImage, bool boolMask)
        {
            string stringDefaultImageName = "NoImageActionButton.bmp";
            return Helpers.GetImage(objectWord, stringImage, stringDefaultImageName, boolMask);
        }

        /// <summary>
        /// Loads one image by name and caches it under the name followed by the mask flag, for
        /// example "Save.bmpFalse"; later callers get the cached object. With a Word object and a
        /// numeric name, it copies that Office face ID. Otherwise, or if that fails, it searches
        /// files and, for unmasked images, embedded resources.
        /// </summary>
        public static System.Drawing.Image GetImage(object objectWord, string stringImage, string stringDefaultImageName, bool boolMask)
        {
            string stringImageKey = stringImage + boolMask;
            System.Drawing.Image image = null;

            // Cached images are shared instances, so a caller that disposes of or draws on one
            // changes it for every later caller.
            if (_imageList.ContainsKey(stringImageKey))
            {
                image = _imageList[stringImageKey];
                return image;
            }

            if (objectWord != null)
            {
                // Numeric names are treated as face IDs only when a Word application is passed.
                // The face is copied through a borrowed button on a hidden command bar.
                int intFaceID = -1;
                int intCurrentFaceID = -1;
                if (int.TryParse(stringImage, out intFaceID))
                {
                    Microsoft.Office.Core.CommandBarButton commandBarButton = null;
                    Microsoft.Office.Interop.Word._Application application = (Microsoft.Office.Interop.Word._Application)objectWord;
                    foreach (Microsoft.Office.Core.CommandBar commandBar in application.CommandBars)
                    {
                        // The first button on a hidden bar that accepts a trial FaceId assignment
                        // is borrowed; a button that rejects it is skipped.
                        if (!commandBar.Visible)
                            if (commandBar.Controls != null)
                                foreach (Microsoft.Office.Core.CommandBarControl commandBarControl in commandBar.Controls)
                                {
                                    if (commandBarControl.Type == Microsoft.Office.Core.MsoControlType.msoControlButton)
                                    {
                                        commandBarButton = (Microsoft.Office.Core.CommandBarButton)commandBarControl;
                                        intCurrentFaceID = commandBarButton.FaceId;
                                        try
                                        {
                                            commandBarButton.FaceId = 666;
                                            break;
                                        }
                                        catch
                                        {
                                            intCurrentFaceID = -1;
                                            commandBarButton = null;
                                        }
                                    }
                                }
                        if (commandBarButton != null)
                            break;
                    }
                    if (commandBarButton != null)
                    {
                        try
                        {
                            // CopyFace puts the face on the clipboard, replacing its earlier
                            // content. The button's original FaceId is restored afterwards, even
                            // when reading the clipboard fails.
                            commandBarButton.FaceId = intFaceID;
                            commandBarButton.CopyFace();
                            image = System.Windows.Forms.Clipboard.GetImage();
                        }
                        catch { }
                        commandBarButton.FaceId = intCurrentFaceID;
                    }
                }
            }

            if (image == null)
            {
                // Leading backslashes are removed, so "\img\a.bmp" is treated as the relative path
                // "img\a.bmp".
                if (stringImage.StartsWith("\\"))
                    stringImage = stringImage.TrimStart('\\');

                string stringPathRoot = string.Empty;
                if (stringImage.Trim().Length > 0)
                    stringPathRoot = Path.GetPathRoot(stringImage);

                // A name without a drive or root is looked up by its file name alone, ignoring any
                // folder in it. The search order is the remembered image folder, otherwise
                // anywhere under the application base directory, then the executing assembly's
                // folder.
                if (stringPathRoot.Length == 0)
                {
                    string stringFilename = System.IO.Path.GetFileName(stringImage);

                    #region Search on ImagePath

                    // When the file exists in the remembered folder, the base-directory search is
                    // skipped, even if that file fails to load.
                    if (_imagePath.Length > 0 && File.Exists(System.IO.Path.Combine(_imagePath, stringFilename)))
                    {
                        try
                        {
                            image = new System.Drawing.Bitmap(Path.Combine(_imagePath, stringFilename));
                        }
                        catch { }
                    }

                    #endregion

                    #region Search on ApplicationDirectory

                    else
                    {
                        DirectoryInfo applicationDirectory = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
                        FileInfo[] files = applicationDirectory.GetFiles(stringFilename, SearchOption.AllDirectories);
                        if (files.Length > 0)
                        {
                            try
                            {
                                image = new System.Drawing.Bitmap(files[0].FullName);
                                // The folder where the file was found becomes the remembered image
                                // folder for later lookups.
                                _imagePath = System.IO.Path.GetDirectoryName(files[0].FullName);
                            }
                            catch { }
                        }
                    }

                    #endregion

                    #region Search on Thread Directory

                    if (image == null)
                    {
                        string stringAssemblyLocation = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(new System.Uri(System.Reflection.Assembly.GetExecutingAssembly().CodeBase).LocalPath), stringFilename);
                        if (File.Exists(stringAssemblyLocation))
                        {
                            try
                            {
                                image = new System.Drawing.Bitmap(stringAssemblyLocation);

                            }
                            catch { }
                        }
                    }

                    #endregion
                }

                else
                {
                    // A rooted name is loaded from its exact path; if no file is there, its file
                    // name is searched for under the application base directory.
                    if (File.Exists(stringImage))
                    {
                        try
                        {
                            image = new System.Drawing.Bitmap(stringImage);
                        }
                        catch
                        {
                        }
                    }

                    else
                    {
                        #region Search on ImagePath

                        if (_imagePath.Length > 0 && File.Exists(Path.Combine(_imagePath, stringImage)))
                        {
                            try
                            {
                                image = new System.Drawing.Bitmap(System.IO.Path.Combine(_imagePath, stringImage));
                            }
                            catch
                            { }

                        }

                        #endregion

                        #region Search on ApplicationDirectory

                        if (image == null)
                        {
                            string stringFilename = System.IO.Path.GetFileName(stringImage);
                            DirectoryInfo applicationDirectory = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
                            FileInfo[] files = applicationDirectory.GetFiles(stringFilename, SearchOption.AllDirectories);
                            if (files.Length > 0)
                            {
                                try
                                {
                                    image = new System.Drawing.Bitmap(files[0].FullName);
                                    _imagePath = System.IO.Path.GetDirectoryName(files[0].FullName);
                                }
                                catch { }
                            }
                        }

                        #endregion
                    }
                }

                // Only unmasked lookups fall back to embedded resources: first
                // "Symenex.Load.Images.<name>", then the resource entry with the extension
                // removed, then "NoImageAction.bmp". A masked lookup that finds no file returns
                // null.
                if (image == null && !boolMask)
                {
                    #region Search on resources

                    string[] arrayResourceNames = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceNames();
                    string stringResourceName = @"Symenex.Load.Images." + stringImage;
                    for (int intName = 0; intName < arrayResourceNames.Length; intName++)
                    {
                        if (string.Compare(arrayResourceNames[intName], stringResourceName, System.StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            try
                            {
                                image = new Bitmap(Assembly.GetExecutingAssembly().GetManifestResourceStream(arrayResourceNames[intName]));
                            }
                            catch
                            { }
                            break;
                        }
                    }
                    if (image == null)
                    {
                        try
                        {
                            // The resource entry name is the image name cut at its first dot, so
                            // "Save.bmp" and "Save.old.bmp" both look up "Save". The bitmap
                            // returned is copied into a new Bitmap.
                            System.Resources.ResourceManager resourceManager = new System.Resources.ResourceManager(@"Symenex.Load.Properties.Resources", System.Reflection.Assembly.GetExecutingAssembly());
                            int intDot = stringImage.IndexOf(".", 0);
                            if (intDot > 0)
                                stringImage = stringImage.Substring(0, intDot);

                            image = new Bitmap((System.Drawing.Bitmap)resourceManager.GetObject(stringImage));
                        }
                        catch
                        { }
                        if (image == null)
                        {
                            try
                            {
                                // The last fallback is the embedded default image; if that fails
                                // too, null is returned and nothing is cached.
                                image = new Bitmap(Assembly.GetExecutingAssembly().GetManifestResourceStream(@"Symenex.Load.Images.NoImageAction.bmp"));
                            }
                            catch
                            { }
                        }
                    }

                    #endregion
                }
                // Masked images from a face ID or a file are masked in place and cached that way.
                // The masked and unmasked versions of a name are separate objects under separate
                // keys.
                if (boolMask && image != null)
                {
                    Bitmap bmp = (Bitmap)image;
                    Helpers.SetMask(ref bmp);
                }
            }

            // Only found images are cached, so a name that loads nothing is searched for again on
            // every call.
            if (image != null)
                _imageList.Add(stringImageKey, image);

            return image;
        }

        /// <summary>
        /// Draws the image scaled to exactly the given size, without keeping its aspect ratio; the
        /// source image is not changed.
        /// </summary>
        public static System.Drawing.Image ResizeImage(System.Drawing.Image i, int intWidth, int intHeight)
        {
            Bitmap b = new Bitmap(intWidth, intHeight);
            using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(b))
            {
                g.DrawImage(i, 0, 0, intWidth, intHeight);
            }
            return b;
        }

        /// <summary>
        /// Declarations and comments give an empty string, and a Document node uses its root
        /// element. Every other node is cast to XmlElement, so a text node raises
        /// InvalidCastException.
        /// </summary>
        public static string GetAttributeValueByNames(XmlNode xmlNode, string stringAttributeNames)
        {
            if (xmlNode.NodeType == XmlNodeType.XmlDeclaration || xmlNode.NodeType == XmlNodeType.Comment)
                return string.Empty;
            
            if (xmlNode.NodeType == XmlNodeType.Document)
                return Helpers.GetAttributeValueByNames(((XmlDocument)xmlNode).DocumentElement, stringAttributeNames);
            else
                return Helpers.GetAttributeValueByNames((XmlElement)xmlNode, stringAttributeNames);
        }

        /// <summary>
        /// Tries each comma-separated name in turn and returns the first non-empty value, matching
        /// names ignoring case. For "Image,Icon" with image="" and icon="a.bmp", the result is
        /// "a.bmp"; with neither attribute present it is an empty string.
        /// </summary>
        public static string GetAttributeValueByNames(XmlElement xmlElement, string stringAttributeNames)
        {
            string stringResult = string.Empty;
            if (stringAttributeNames.Length > 0)
            {
                string[] arrayStringAttributeName;
                arrayStringAttributeName = stringAttributeNames.Split(',');
                if (arrayStringAttributeName != null && arrayStringAttributeName.Length > 0)
                {
                    foreach (string stringAttributeName in arrayStringAttributeName)
                    {
                        foreach (XmlAttribute xmlAttributeLoop in xmlElement.Attributes)
                        {
                            if (string.Compare(stringAttributeName, xmlAttributeLoop.Name, System.StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                stringResult = xmlAttributeLoop.Value;
                                break;
                            }
                        }
                        if (stringResult.Length > 0)
                            break;
                    }
                }
            }
            return stringResult;
        }

        public static XmlAttribute GetAttributeByName(XmlNode xmlNode, string stringAttributeName)
        {
            return Helpers.GetAttributeByName((XmlElement)xmlNode, stringAttributeName);
        }

        /// <summary>
        /// Returns the first attribute whose name matches ignoring case, or null for an empty name
        /// or no match.
        /// </summary>
        public static XmlAttribute GetAttributeByName(XmlElement xmlElement, string stringAttributeName)
        {
            XmlAttribute xmlAttributeResult = null;
            if (stringAttributeName.Length > 0)
            {
                foreach (XmlAttribute xmlAttributeLoop in xmlElement.Attributes)
                {
                    if (string.Compare(stringAttributeName, xmlAttributeLoop.Name, System.StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        xmlAttributeResult = xmlAttributeLoop;
                        break;
                    }
                }
            }
            return xmlAttributeResult;
        }

        /// <summary>
        /// Text starting with lowercase "ff" is read as hexadecimal ARGB: "ff0000ff" is 0xFF0000FF,
        /// giving alpha 255 and pure blue. Any other text is looked up by colour name, and empty
        /// text gives Color.Empty.
        /// </summary>
        public static System.Drawing.Color GetColor(string stringColor)
        {
            System.Drawing.Color color = System.Drawing.Color.Empty;
            if (stringColor.Length > 0)
            {
                if (stringColor.StartsWith("ff"))
                {
                    color = System.Drawing.Color.FromArgb(System.Convert.ToInt32(stringColor, 16));
                }
                else
                {
                    color = System.Drawing.Color.FromName(stringColor);
                }
            }
            return color;
        }

        /// <summary>
        /// Loads the assembly and its references the same way as ListTypes, but returns the
        /// Assembly itself, typed as object.
        /// </summary>
        public static object LoadAssembly(AppDomain appDomain, string stringAssemblyName)
        {
            object objectResult = null;

            string stringReferenceMessage = string.Empty;
            try
            {
                // Only a bare file name is prefixed with the executing assembly's folder; no
                // search is made.
                if (System.IO.Path.GetDirectoryName(stringAssemblyName).Length == 0)
                {
                    stringAssemblyName = System.IO.Path.GetDirectoryName(new System.Uri(System.Reflection.Assembly.GetExecutingAssembly().CodeBase).LocalPath) + @"\" + stringAssemblyName;
                }
                System.Reflection.Assembly assemblyInstance = null;
                try
                {
                    assemblyInstance = Helpers.LoadAssembly(stringAssemblyName);
                }
                catch (System.Exception ex)
                {
                    stringReferenceMessage = "Initial Load:" + ex.Message + System.Environment.NewLine + ex.StackTrace;
                    throw new System.Exception(stringReferenceMessage, ex);
                }
                System.Reflection.AssemblyName[] arrayAssemblyNames = assemblyInstance.GetReferencedAssemblies();
                for (int intPosition = 0; intPosition < arrayAssemblyNames.Length; intPosition++)
                {
                    try
                    {
                        bool boolAlreadyLoaded = false;
                        System.Reflection.Assembly[] arrayLoadedAssemblies = appDomain.GetAssemblies();
                        for (int intIndex = 0; intIndex < arrayLoadedAssemblies.Length; intIndex++)
                        {
                            if (arrayAssemblyNames[intPosition].FullName == arrayLoadedAssemblies[intIndex].FullName)
                            {
                                boolAlreadyLoaded = true;
                                break;
                            }
                        }
                        if (boolAlreadyLoaded)
                        {
                            continue;
                        }
                        try
                        {
                            string stringAssemblyFile = string.Empty;

                            stringAssemblyFile = Path.GetDirectoryName(stringAssemblyName) + @"\" + arrayAssemblyNames[intPosition].Name + ".dll";
                            if (!File.Exists(stringAssemblyFile))
                            {
                                stringAssemblyFile = Path.GetDirectoryName(stringAssemblyName) + @"\" + arrayAssemblyNames[intPosition].Name + ".exe";
                                if (!File.Exists(stringAssemblyFile))
                                {
                                    stringAssemblyFile = string.Empty;
                                }
                            }
                            if (stringAssemblyFile.Length > 0)
                            {
                                // A reference file found beside the assembly goes through LoadType
                                // with an empty type name, which also loads that file's own
                                // references.
                                LoadType(appDomain, stringAssemblyFile, string.Empty);
                            }
                            else
                            {
                                System.Reflection.Assembly.Load(arrayAssemblyNames[intPosition]);
                            }
                        }
                        catch (System.Exception ex)
                        {
                            throw ex;
                        }
                    }
                    catch (System.Exception ex)
                    {
                        stringReferenceMessage = stringReferenceMessage + arrayAssemblyNames[intPosition].Name + ":" + ex.Message + System.Environment.NewLine;
                    }
                }
                if (stringReferenceMessage.Length > 0)
                {
                    throw new System.Exception("Error during references load:" + System.Environment.NewLine + stringReferenceMessage);
                }
                // The result is the main assembly; its references are loaded but not returned.
                objectResult = assemblyInstance;
            }
            catch (System.Exception ex)
            {
                throw new System.Exception(ex.Message, ex);
            }
            return objectResult;
        }

        /// <summary>
        /// Sorts a control by its base class, testing Windows Forms first. Any exception during the
        /// test is wrapped with a "CheckControlType:" message.
        /// </summary>
        public static ControlType CheckControlType(object objectControl)
        {
            ControlType result = ControlType.Unknown;
            try
            {
                if (objectControl is System.Windows.Forms.UserControl)
                {
                    result = ControlType.WindowsForms;
                }
                else if (objectControl is System.Windows.Controls.UserControl)
                {
                    result = ControlType.Wpf;
                }
            }
            catch (Exception ex)
            {
                throw new Exception("CheckControlType:", ex);
            }
            return result;
        }

        /// <summary>
        /// Expands environment variables and returns the path unchanged when the file or its folder
        /// exists. Otherwise the path is taken as relative to the parent of the executing
        /// assembly's folder: "\Help\a.pdf", with the assembly in C:\App\bin, becomes
        /// C:\App\Help\a.pdf.
        /// </summary>
        public static string ResolveFilePathParameter(string stringPath)
        {
            stringPath = System.Environment.ExpandEnvironmentVariables(stringPath);
            if (!System.IO.File.Exists(stringPath))
            {
                string stringDirectory = stringPath;
                // The folder is everything before the last backslash; a path with no backslash is
                // tested as a folder itself.
                if (stringPath.Contains("\\"))
                    stringDirectory = stringPath.Substring(0, stringPath.LastIndexOf("\\"));

                if (!System.IO.Directory.Exists(stringDirectory))
                {
                    System.Uri urlLocation = new Uri(System.Reflection.Assembly.GetExecutingAssembly().CodeBase);
                    stringDirectory = System.IO.Path.GetDirectoryName(urlLocation.LocalPath);

                    DirectoryInfo applicationDirectory = new DirectoryInfo(stringDirectory);

                    if (stringPath.StartsWith("\\"))
                        stringPath = stringPath.Remove(0, 1);
                    // Parent is the folder above the executing assembly's folder, and the path is
                    // combined under it.
                    stringPath = System.IO.Path.Combine(applicationDirectory.Parent.FullName, stringPath);
                }
            }
            return stringPath;
        }

        /// <summary>
        /// Returns the path when the file exists or its folder exists. Otherwise it returns the
        /// first file with the same name found anywhere under the executing assembly's folder, or
        /// the expanded path if there is none.
        /// </summary>
        public static string ResolveImagePathParameter(string stringPath)
        {
            stringPath = System.Environment.ExpandEnvironmentVariables(stringPath);
            if (!System.IO.File.Exists(stringPath))
            {
                string stringFile = System.IO.Path.GetFileName(stringPath);

                string stringDirectory = System.IO.Path.GetDirectoryName(stringPath);
                if (!System.IO.Directory.Exists(stringDirectory))
                {
                    System.Uri urlLocation = new Uri(System.Reflection.Assembly.GetExecutingAssembly().CodeBase);
                    stringDirectory = System.IO.Path.GetDirectoryName(urlLocation.LocalPath);

                    DirectoryInfo applicationDirectory = new DirectoryInfo(stringDirectory);

                    // The search covers all subfolders, and the first match is used.
                    System.IO.FileInfo[] arrayFilesInfo = applicationDirectory.GetFiles(stringFile, System.IO.SearchOption.AllDirectories);
                    if (arrayFilesInfo != null && arrayFilesInfo.Length > 0)
                    {
                        stringPath = arrayFilesInfo[0].FullName;
                    }
                }
            }
            return stringPath;
        }

        /// <summary>
        /// Like ResolveImagePathParameter but without checking the file: only a missing folder
        /// starts the search. A bare file name, whose folder part is empty, is therefore always
        /// searched for.
        /// </summary>
        public static string ResolveFilePath(string stringPath)
        {
            stringPath = System.Environment.ExpandEnvironmentVariables(stringPath);
            string stringFile = System.IO.Path.GetFileName(stringPath);

            string stringDirectory = System.IO.Path.GetDirectoryName(stringPath);
            if (!System.IO.Directory.Exists(stringDirectory))
            {
                System.Uri urlLocation = new Uri(System.Reflection.Assembly.GetExecutingAssembly().CodeBase);
                stringDirectory = System.IO.Path.GetDirectoryName(urlLocation.LocalPath);

                DirectoryInfo applicationDirectory = new DirectoryInfo(stringDirectory);

                System.IO.FileInfo[] arrayFilesInfo = applicationDirectory.GetFiles(stringFile, System.IO.SearchOption.AllDirectories);
                if (arrayFilesInfo != null && arrayFilesInfo.Length > 0)
                {
                    stringPath = arrayFilesInfo[0].FullName;
                }
            }
            return stringPath;
        }

        /// <summary>
        /// Creates one object for each Shared element under the document root, keyed by its ID.
        /// </summary>
        public static SortedList<string, object> GetSharedObjects(XmlDocument xmlDocument, Document document)
        {
            return GetObjects(Helpers.GetNodes(xmlDocument.DocumentElement, "Shared"), document, string.Empty, string.Empty, null);
        }

        /// <summary>
        /// Same, and also sets the named property on each object when name, type and value are all
        /// given.
        /// </summary>
        public static SortedList<string, object> GetSharedObjects(XmlDocument xmlDocument, Document document, string stringPropertyName, string stringPropertyType, object objectPropertyValue)
        {
            return GetObjects(Helpers.GetNodes(xmlDocument.DocumentElement, "Shared"), document, stringPropertyName, stringPropertyType, objectPropertyValue);
        }

        /// <summary>
        /// Builds each object from its Assembly and Type attributes through LoadType and gives it
        /// Word and Document, plus one optional extra property. The ID is read from ID, Id or id,
        /// in that order. Nodes without an ID, or without both Assembly and Type, are skipped, and
        /// the first node with a given ID wins. document must be non-null whenever an object is
        /// created.
        /// </summary>
        public static SortedList<string, object> GetObjects(List<XmlNode> listObjectNodes, Document document, string stringPropertyName, string stringPropertyType, object objectPropertyValue)
        {
            SortedList<string, object> sortedListObjects = new SortedList<string, object>();
            if (listObjectNodes != null && listObjectNodes.Count > 0)
            {
                for (int intObject = 0; intObject < listObjectNodes.Count; intObject++)
                {
                    System.Xml.XmlAttribute xmlAttributeID = listObjectNodes[intObject].Attributes["ID"];
                    if (xmlAttributeID == null)
                    {
                        xmlAttributeID = listObjectNodes[intObject].Attributes["Id"];
                        if (xmlAttributeID == null)
                            xmlAttributeID = listObjectNodes[intObject].Attributes["id"];
                    }
                    if (xmlAttributeID != null)
                    {
                        if (!sortedListObjects.ContainsKey(xmlAttributeID.Value))
                        {
                            System.Xml.XmlAttribute xmlAttributeAssembly = listObjectNodes[intObject].Attributes["Assembly"];
                            System.Xml.XmlAttribute xmlAttributeType = listObjectNodes[intObject].Attributes["Type"];
                            if (xmlAttributeAssembly != null && xmlAttributeType != null)
                            {
                                object objectWork = Helpers.LoadType(AppDomain.CurrentDomain, xmlAttributeAssembly.Value, xmlAttributeType.Value);
                                Helpers.SetObjectProperty(objectWork, "Word", "System.Object", document.Application);
                                Helpers.SetObjectProperty(objectWork, "Document", "System.Object", document);
                                // The extra property is set only when name, type and value are all
                                // given, so a null value is never passed to it.
                                if (!string.IsNullOrEmpty(stringPropertyName) && !string.IsNullOrEmpty(stringPropertyType) && objectPropertyValue != null)
                                {
                                    Helpers.SetObjectProperty(objectWork, stringPropertyName, stringPropertyType, objectPropertyValue);
                                }
                                sortedListObjects.Add(xmlAttributeID.Value, objectWork);
                            }
                        }
                    }
                }
            }
            return sortedListObjects;
        }

        public static System.Reflection.MethodInfo[] GetObjectMethods(object objectWork)
        {
            return objectWork.GetType().GetMethods();
        }

        /// <summary>
        /// Reads a public property only when its type's full name equals stringPropertyType
        /// exactly, for example "System.String". Otherwise it returns null, the same as for a
        /// property whose value is null.
        /// </summary>
        public static object GetObjectProperty(object objectWork, String stringPropertyName, String stringPropertyType)
        {
            object objectResult = null;
            System.Reflection.PropertyInfo propertyInfo = objectWork.GetType().GetProperty(stringPropertyName);

            if ((propertyInfo != null) && (propertyInfo.PropertyType.ToString() == stringPropertyType))
            {
                object[] objectParameters = new object[0];
                try
                {
                    // Errors are wrapped with the object type, property name and type, and the
                    // innermost message and stack trace.
                    objectResult = objectWork.GetType().InvokeMember(propertyInfo.Name, System.Reflection.BindingFlags.GetProperty, null, objectWork, objectParameters);
                }
                catch (System.Exception ex)
                {
                    while (ex.InnerException != null) { ex = ex.InnerException; }
                    throw new System.Exception("GetObjectProperty (" + objectWork.GetType().ToString() + ")" + System.Environment.NewLine + "Property Name(" + stringPropertyName + ")" + System.Environment.NewLine + "Property Type(" + stringPropertyType + ")" + Environment.NewLine + ex.Message + Environment.NewLine + ex.StackTrace);
                }
            }
            return objectResult;
        }

        /// <summary>
        /// Sets a public property whose type name matches stringPropertyType. If that is not
        /// possible, it calls a public method of the same name that takes one parameter fitting the
        /// value's runtime type, or no parameter when the value is null. Returns true when either
        /// call ran, false when neither member exists.
        /// </summary>
        public static bool SetObjectProperty(object objectWork, String stringPropertyName, String stringPropertyType, object objectPropertyValue)
        {
            bool boolResult = false;

            // An empty type name skips the property and goes straight to the method fallback.
            if (stringPropertyType != null && stringPropertyType.Length > 0)
            {

                System.Reflection.PropertyInfo propertyInfo = objectWork.GetType().GetProperty(stringPropertyName);

                if ((propertyInfo != null) && (propertyInfo.PropertyType.ToString() == stringPropertyType))
                {
                    object[] objectParameters = new object[1] { objectPropertyValue };
                    try
                    {
                        objectWork.GetType().InvokeMember(propertyInfo.Name, System.Reflection.BindingFlags.SetProperty, null, objectWork, objectParameters);
                        boolResult = true;
                    }
                    catch (System.Exception ex)
                    {
                        while (ex.InnerException != null) { ex = ex.InnerException; }
                        // Exceptions whose Source is the tested name are rethrown as they are;
                        // others are wrapped with the type, name and value.
                        if (ex.Source.CompareTo("Symenex") == 0)
                            throw ex;
                        else
                            throw new System.Exception("SetObjectProperty (" + objectWork.GetType().ToString() + ")" + System.Environment.NewLine + "Property Name(" + stringPropertyName + ")" + System.Environment.NewLine + "Property Type(" + stringPropertyType + ")" + Environment.NewLine + "Property Value(" + objectPropertyValue.ToString() + ")" + Environment.NewLine + ex.Message + Environment.NewLine + ex.StackTrace);
                    }
                }
            }

            if (!boolResult)
            {
                if (objectPropertyValue != null)
                {
                    Type[] objectParameterTypes = new Type[1] { objectPropertyValue.GetType() };
                    System.Reflection.MethodInfo methodInfo = objectWork.GetType().GetMethod(stringPropertyName, objectParameterTypes);
                    if (methodInfo != null)
                    {
                        object[] objectParameters = new object[1] { objectPropertyValue };
                        try
                        {
                            methodInfo.Invoke(objectWork, objectParameters);
                            boolResult = true;
                        }
                        catch (System.Exception ex)
                        {
                            while (ex.InnerException != null) { ex = ex.InnerException; }
                            if (ex.Source.CompareTo("Symenex") == 0)
                                throw ex;
                            else
                                throw new System.Exception("SetObjectProperty (" + objectWork.GetType().ToString() + ")" + System.Environment.NewLine + "Method Name(" + stringPropertyName + ")" + System.Environment.NewLine + "Method Type(" + stringPropertyType + ")" + Environment.NewLine + "Method Value(" + objectPropertyValue.ToString() + ")" + Environment.NewLine + ex.Message + Environment.NewLine + ex.StackTrace);
                        }
                    }
                }
                else
                {
                    // A null value looks for a parameterless method of that name, so setting
                    // "Refresh" to null calls Refresh().
                    Type[] objectParameterTypes = new Type[0];
                    System.Reflection.MethodInfo methodInfo = objectWork.GetType().GetMethod(stringPropertyName, objectParameterTypes);
                    if (methodInfo != null)
                    {
                        object[] objectParameters = new object[0];
                        try
                        {
                            methodInfo.Invoke(objectWork, objectParameters);
                            boolResult = true;
                        }
                        catch (System.Exception ex)
                        {
                            while (ex.InnerException != null) { ex = ex.InnerException; }
                            throw new System.Exception("SetObjectProperty (" + objectWork.GetType().ToString() + ")" + System.Environment.NewLine + "Method Name(" + stringPropertyName + ")" + Environment.NewLine + ex.Message + Environment.NewLine + ex.StackTrace);
                        }
                    }
                }

            }
            return boolResult;
        }

        /// <summary>
        /// Copies the attributes of xmlNodeWork onto the public properties of the same name,
        /// converting each value to the property type. It then hands the whole node to a Data
        /// property of type XmlNode when the node has child nodes.
        /// </summary>
        public static void SetObjectProperties(object objectWork, XmlNode xmlNodeWork)
        {
            try
            {
                System.Reflection.PropertyInfo[] arrayPropertyInfo = objectWork.GetType().GetProperties();
                SortedList sortedListPropertyNames = new SortedList();
                for (int intProperty = 0; intProperty < arrayPropertyInfo.Length; intProperty++)
                {
                    sortedListPropertyNames.Add(arrayPropertyInfo[intProperty].Name, arrayPropertyInfo[intProperty].PropertyType);
                }

                // A first pass finds the tmp flag and collects the Tmp-prefixed values before any
                // property is set, because a Tmp value may come before or after the attribute it
                // replaces.
                bool boolTemporalValues = false;
                SortedList sortedListTempValues = new SortedList();
                foreach (System.Xml.XmlAttribute xmlAttribute in xmlNodeWork.Attributes)
                {
                    if (string.Compare(xmlAttribute.Name, "tmp", System.StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        if (string.Compare(xmlAttribute.Value, "true", System.StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            boolTemporalValues = true;
                            // The flag is set back to false in the XML itself, so the Tmp values
                            // apply to this call only, and later readers see the changed node.
                            xmlAttribute.Value = "false";
                        }
                    }
                    else
                    {
                        if (xmlAttribute.Name.StartsWith("Tmp") || xmlAttribute.Name.StartsWith("tmp"))
                        {
                            // "TmpBackColor" overrides "BackColor". Only the prefixes "Tmp" and
                            // "tmp" are recognised, and an element with both TmpX and tmpX makes
                            // the Add throw.
                            string stringPropertyName = xmlAttribute.Name.Substring(3);
                            if (sortedListPropertyNames.ContainsKey(stringPropertyName))
                                sortedListTempValues.Add(stringPropertyName, xmlAttribute.Value);
                        }
                    }
                }

                foreach (System.Xml.XmlAttribute xmlAttribute in xmlNodeWork.Attributes)
                {
                    // Attribute names must match property names in the SortedList, which compares
                    // them case-sensitively.
                    if (sortedListPropertyNames.ContainsKey(xmlAttribute.Name))
                    {
                        System.Type typePropertyType = (System.Type)sortedListPropertyNames.GetByIndex(sortedListPropertyNames.IndexOfKey(xmlAttribute.Name));
                        object[] objectPropertyValues = new object[1];

                        try
                        {
                            switch (typePropertyType.ToString())
                            {
                                // Colours go through GetColor, so both "ff00ff00" and "Red" work.
                                case "System.Drawing.Color":
                                    if (boolTemporalValues && sortedListTempValues.ContainsKey(xmlAttribute.Name))
                                        objectPropertyValues[0] = Helpers.GetColor(sortedListTempValues.GetByIndex(sortedListTempValues.IndexOfKey(xmlAttribute.Name)).ToString());
                                    else
                                        objectPropertyValues[0] = Helpers.GetColor(xmlAttribute.Value);
                                    break;
                                case "System.Drawing.Font":
                                    string[] arrayFontParameters = null;
                                    if (boolTemporalValues && sortedListTempValues.ContainsKey(xmlAttribute.Name))
                                        arrayFontParameters = sortedListTempValues.GetByIndex(sortedListTempValues.IndexOfKey(xmlAttribute.Name)).ToString().Split(',');
                                    else
                                        arrayFontParameters = xmlAttribute.Value.Split(',');

                                    if (arrayFontParameters != null && arrayFontParameters.Length > 0)
                                    {
                                        // "Arial,10" makes a 10-point Arial font and
                                        // "Arial,10,Bold" a bold one. The style must be exactly
                                        // Bold, Italic, Strikeout or Underline; otherwise it is
                                        // Regular. Any other number of parts leaves the value
                                        // null, and the property is then set to null. The size is
                                        // parsed with the current culture.
                                        switch (arrayFontParameters.Length)
                                        {
                                            case 2:
                                                objectPropertyValues[0] = new System.Drawing.Font(arrayFontParameters[0].ToString(), System.Convert.ToSingle(arrayFontParameters[1]));
                                                break;
                                            case 3:
                                                System.Drawing.FontStyle fontAttribute = System.Drawing.FontStyle.Regular;
                                                if (arrayFontParameters[2].ToString() == "Bold")
                                                    fontAttribute = System.Drawing.FontStyle.Bold;
                                                else
                                                    if (arrayFontParameters[2].ToString() == "Italic")
                                                    fontAttribute = System.Drawing.FontStyle.Italic;
                                                else
                                                        if (arrayFontParameters[2].ToString() == "Strikeout")
                                                    fontAttribute = System.Drawing.FontStyle.Strikeout;
                                                else
                                                            if (arrayFontParameters[2].ToString() == "Underline")
                                                    fontAttribute = System.Drawing.FontStyle.Underline;
                                                objectPropertyValues[0] = new System.Drawing.Font(arrayFontParameters[0].ToString(), System.Convert.ToSingle(arrayFontParameters[1]), fontAttribute);
                                                break;
                                        }
                                    }
                                    break;
                                default:
                                    // Other properties use Convert.ChangeType, which handles
                                    // IConvertible targets such as numbers, bool and string; for
                                    // example "12" becomes an int.
                                    if (boolTemporalValues && sortedListTempValues.ContainsKey(xmlAttribute.Name))
                                        objectPropertyValues[0] = System.Convert.ChangeType(sortedListTempValues.GetByIndex(sortedListTempValues.IndexOfKey(xmlAttribute.Name)), (System.Type)sortedListPropertyNames.GetByIndex(sortedListPropertyNames.IndexOfKey(xmlAttribute.Name)));
                                    else
                                        objectPropertyValues[0] = System.Convert.ChangeType(xmlAttribute.Value, (System.Type)sortedListPropertyNames.GetByIndex(sortedListPropertyNames.IndexOfKey(xmlAttribute.Name)));
                                    break;
                            }
                            objectWork.GetType().InvokeMember(xmlAttribute.Name, System.Reflection.BindingFlags.SetProperty, null, objectWork, objectPropertyValues);
                        }
                        catch (System.Exception ex)
                        {
                            // Any conversion or setter failure stops the whole method; properties
                            // set before it keep their new values.
                            throw new System.Exception(ex.Message + System.Environment.NewLine + ex.StackTrace);
                        }
                    }
                }
                try
                {
                    // Data receives the node itself, so the object sees any later changes made to
                    // it.
                    if (xmlNodeWork.HasChildNodes && sortedListPropertyNames.ContainsKey("Data") && sortedListPropertyNames.GetByIndex(sortedListPropertyNames.IndexOfKey("Data")).ToString() == "System.Xml.XmlNode")
                    {
                        object[] objectPropertyValues = new object[1] { xmlNodeWork};
                        try
                        {
                            objectWork.GetType().InvokeMember("Data", System.Reflection.BindingFlags.SetProperty, null, objectWork, objectPropertyValues);
                        }
                        catch (System.Exception ex)
                        {
                            throw new System.Exception(ex.Message + System.Environment.NewLine + ex.StackTrace);
                        }
                    }
                }
                catch (Exception ex)
                {
                    throw new Exception(ex.Message, ex);
                }

            }
            catch (System.Exception ex)
            {
                throw new System.Exception(ex.Message, ex);
            }
        }

        #endregion

        #region Private Definitions

        /// <summary>
        /// Folder where an image file was last found by a recursive search; relative lookups try it
        /// first.
        /// </summary>
        private static String _imagePath = string.Empty;

        /// <summary>
        /// Message prefixes a server method's exception can start with to steer the link loop
        /// instead of reporting an error. RunMethod rethrows them with the message intact.
        /// </summary>
        private static string PREFIX_REFRESH = @"eRefresh";
        private static string PREFIX_KILL_FOLLOWING_ACTIONS = @"eKillFollowingActions";

        private static string URI_FILE_PREFIX = @"FILE:\";

        /// <summary>
        /// Image cache keyed by name plus mask flag. Nothing in this class removes entries, so
        /// images stay for the life of the process.
        /// </summary>
        private static SortedList<string, System.Drawing.Image> _imageList = new SortedList<string, System.Drawing.Image>();
        
        /// <summary>
        /// Root of the panes configuration, set from outside. A dispatcher searches it for
        /// ObjectLinks the first time it runs while this is set.
        /// </summary>
        public static XmlNode _xmlDocumentPanesElement = null;

        /// <summary>
        /// ObjectLinks node from that configuration, kept once found and used by both dispatchers.
        /// </summary>
        private static XmlNode _xmlNodeObjectLinks;

        /// <summary>
        /// Server instances reused for links with TypeCached, keyed by the Assembly and Type text
        /// joined together.
        /// </summary>
        private static SortedList _sortedListMacroServers = new SortedList();
        /// <summary>
        /// Values recorded by cached links, keyed "document|ObjectID|ObjectCallback".
        /// </summary>
        private static SortedList _sortedListCache = new SortedList();
        /// <summary>
        /// Grouped values. The outer key is "document|Group", the inner key is
        /// "ObjectID|ObjectCallback", and the value is the recorded text with any
        /// VariableGroup#VariableName# prefix.
        /// </summary>
        private static SortedList<string, System.Collections.SortedList> _sortedListGroups = new SortedList<string, SortedList>();

        /// <summary>
        /// Source of user-facing messages such as STRING_MISSING_CACHED_PARAMETER, looked up in the
        /// executing assembly.
        /// </summary>
        private static System.Resources.ResourceManager _resourceManager = new System.Resources.ResourceManager("Symenex.Ribbon.Common.Resources", System.Reflection.Assembly.GetExecutingAssembly());

        /// <summary>
        /// Set through the Word property and read only by ActiveDocumentExists.
        /// </summary>
        private Microsoft.Office.Interop.Word.Application _applicationWord;
        /// <summary>
        /// Built by the first ShowHelpFilesMenu call that finds more than one PDF, then reused.
        /// </summary>
        private System.Windows.Forms.ContextMenu _helpFilesContextMenu;
        #endregion
    }
}
