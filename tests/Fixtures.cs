using System;
using System.IO;
using System.Xml;
using Microsoft.Office.Interop.Word;
using Xunit;

// Helpers keeps its links, caches and servers in static fields for the whole process, so the
// tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Symenex.Ribbon.Common.Tests
{
    /// <summary>
    /// A .NET server as links.xml names it: Word, Document and AutoRefresh are set on it before each
    /// call.
    /// </summary>
    public class TestServer
    {
        private int _intCalls = 0;
        private string _stringConstructed = string.Empty;

        public TestServer()
        {
        }

        public TestServer(string stringValue, int intNumber, Application application, Document document)
        {
            this._stringConstructed = stringValue + " " + intNumber + " " + (application != null) + " " + document.Name;
        }

        public object Word { get; set; }
        public object Document { get; set; }
        public bool AutoRefresh { get; set; }

        public string Greet(string stringName)
        {
            return "Hello " + stringName + " from " + ((Document)this.Document).Name;
        }

        public string Echo(string stringValue)
        {
            return stringValue;
        }

        public string Join(string stringFirst, string stringSecond)
        {
            return stringFirst + "+" + stringSecond;
        }

        public string Constructed()
        {
            return this._stringConstructed;
        }

        public int Count()
        {
            this._intCalls++;
            return this._intCalls;
        }

        public string Fail(string stringMessage)
        {
            throw new InvalidOperationException(stringMessage);
        }
    }

    /// <summary>
    /// The add-in's side: the links it configures, and Word with its documents.
    /// </summary>
    public static class Fixtures
    {
        /// <summary>
        /// Helpers takes the ObjectLinks node once, so every test reads the same links.
        /// </summary>
        static Fixtures()
        {
            XmlDocument xmlDocument = new XmlDocument();
            xmlDocument.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "links.xml"));
            Helpers._xmlDocumentPanesElement = xmlDocument.DocumentElement;
        }

        public static Application NewApplication(int intDocuments)
        {
            Application application = new Application();
            for (int intDocument = 0; intDocument < intDocuments; intDocument++)
                Fixtures.AddDocument(application);
            return application;
        }

        public static Document AddDocument(Application application)
        {
            object objectMissing = Type.Missing;
            return application.Documents.Add(ref objectMissing, ref objectMissing, ref objectMissing, ref objectMissing);
        }

        public static object Run(object objectWord, ref string stringMessage, params object[] objectParameters)
        {
            stringMessage = string.Empty;
            return Helpers.ExecuteCallback(objectParameters, objectWord, ref stringMessage);
        }
    }
}
