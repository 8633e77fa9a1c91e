/*
 * Checks that Helpers.GetSharedObjects turns Shared configuration nodes into server objects keyed
 * by their ID. Each object gets the Word application and the document from Fixtures.
 */
using System.Collections.Generic;
using System.Xml;
using Microsoft.Office.Interop.Word;
using Xunit;

namespace Symenex.Ribbon.Common.Tests
{
    public class SharedObjectTests
    {
        /// <summary>
        /// Wraps the nodes in a Configuration root and expands each SERVER token into TestServer's
        /// assembly and type attributes. It asks for the Boolean AutoRefresh to be set to true on
        /// each object built.
        /// </summary>
        private static SortedList<string, object> GetSharedObjects(string stringNodes, Document document)
        {
            XmlDocument xmlDocument = new XmlDocument();
            xmlDocument.LoadXml("<Configuration>" + stringNodes.Replace("SERVER", "Assembly='Symenex.Ribbon.Common.Tests.dll' Type='Symenex.Ribbon.Common.Tests.TestServer'") + "</Configuration>");
            return Helpers.GetSharedObjects(xmlDocument, document, "AutoRefresh", "System.Boolean", true);
        }

        [Fact]
        public void BuildsOneObjectPerSharedIDWithWordAndDocumentSet()
        {
            Document document = Fixtures.NewApplication(1).ActiveDocument;

            // 'two' is nested in Pane and spelt Id. The second 'one' points at a missing assembly,
            // yet the expected keys stay one and two, so the duplicate neither adds an entry nor
            // makes the call fail.
            SortedList<string, object> sortedListObjects = GetSharedObjects("<Shared ID='one' SERVER /><Pane><Shared Id='two' SERVER /></Pane><Shared ID='one' Assembly='NoSuchServer.dll' Type='X' />", document);

            Assert.Equal(new string[] { "one", "two" }, sortedListObjects.Keys);
            object objectShared = sortedListObjects["two"];
            // The created object is expected to hold the very application and document passed in.
            Assert.Same(document.Application, Helpers.GetObjectProperty(objectShared, "Word", "System.Object"));
            Assert.Same(document, Helpers.GetObjectProperty(objectShared, "Document", "System.Object"));
            Assert.Equal(true, Helpers.GetObjectProperty(objectShared, "AutoRefresh", "System.Boolean"));
        }

        [Fact]
        public void SharedNodeWithLowercaseIdGetsItsObject()
        {
            Document document = Fixtures.NewApplication(1).ActiveDocument;

            Assert.Equal(new string[] { "lower" }, GetSharedObjects("<Shared id='lower' SERVER />", document).Keys);
        }
    }
}
