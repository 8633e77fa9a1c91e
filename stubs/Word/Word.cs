// Stand-in for Word's object model (Microsoft.Office.Interop.Word): Word is the host of the
// add-in and is not on this machine. It keeps its documents in memory and holds only the members
// the library calls.
using System.Collections;
using System.Collections.Generic;

namespace Microsoft.Office.Interop.Word
{
    public interface _Application
    {
        Documents Documents { get; }
        Document ActiveDocument { get; }
        Microsoft.Office.Core.CommandBars CommandBars { get; }
    }

    /// <summary>
    /// A new application has no documents, and keeps one hidden command bar with one button, as
    /// Word keeps hidden bars.
    /// </summary>
    public class Application : _Application
    {
        private Documents _documents;
        private Microsoft.Office.Core.CommandBars _commandBars = new Microsoft.Office.Core.CommandBars();

        public Application()
        {
            this._documents = new Documents(this);
            Microsoft.Office.Core.CommandBar commandBar = new Microsoft.Office.Core.CommandBar();
            commandBar.Controls.Add(new Microsoft.Office.Core.CommandBarButton());
            this._commandBars.Add(commandBar);
        }

        public Documents Documents
        {
            get { return this._documents; }
        }

        public Document ActiveDocument
        {
            get { return this._documents.Active; }
        }

        public Microsoft.Office.Core.CommandBars CommandBars
        {
            get { return this._commandBars; }
        }
    }

    /// <summary>
    /// Added documents are named "Document1", "Document2", ... as unsaved Word documents are, and
    /// the one added last is active.
    /// </summary>
    public class Documents : IEnumerable
    {
        private Application _application;
        private List<Document> _listDocuments = new List<Document>();
        private int _intAdded = 0;

        internal Document Active;

        internal Documents(Application application)
        {
            this._application = application;
        }

        public int Count
        {
            get { return this._listDocuments.Count; }
        }

        public Document Add(ref object Template, ref object NewTemplate, ref object DocumentType, ref object Visible)
        {
            this._intAdded++;
            Document document = new Document(this._application, "Document" + this._intAdded);
            this._listDocuments.Add(document);
            document.Activate();
            return document;
        }

        public IEnumerator GetEnumerator()
        {
            return this._listDocuments.GetEnumerator();
        }
    }

    public class Document
    {
        private Application _application;
        private string _stringName;

        internal Document(Application application, string stringName)
        {
            this._application = application;
            this._stringName = stringName;
        }

        public string Name
        {
            get { return this._stringName; }
        }

        /// <summary>
        /// An unsaved document has no folder, so its full name is its name.
        /// </summary>
        public string FullName
        {
            get { return this._stringName; }
        }

        public Application Application
        {
            get { return this._application; }
        }

        public void Activate()
        {
            this._application.Documents.Active = this;
        }
    }

    /// <summary>
    /// A window shows one document of its application.
    /// </summary>
    public class Window
    {
        private Document _document;

        public Window(Document document)
        {
            this._document = document;
        }

        public Document Document
        {
            get { return this._document; }
        }

        public Application Application
        {
            get { return this._document.Application; }
        }
    }
}
