using System.Collections.Generic;
using System.Xml;
using Microsoft.Office.Interop.Word;
using Xunit;

namespace Symenex.Ribbon.Common.Tests
{
    public class SharedObjectTests
    {
        [Fact]
        public void SharedNodeWithLowercaseIdGetsItsObject()
        {
            XmlDocument xmlDocument = new XmlDocument();
            xmlDocument.LoadXml("<Configuration><Shared id='lower' Assembly='Symenex.Ribbon.Common.Tests.dll' Type='Symenex.Ribbon.Common.Tests.TestServer' /></Configuration>");
            Document document = Fixtures.NewApplication(1).ActiveDocument;

            SortedList<string, object> sortedListObjects = Helpers.GetSharedObjects(xmlDocument, document);

            Assert.Equal(new string[] { "lower" }, sortedListObjects.Keys);
        }
    }
}
