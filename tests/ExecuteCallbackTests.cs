using System.Xml;
using Microsoft.Office.Interop.Word;
using Xunit;

namespace Symenex.Ribbon.Common.Tests
{
    /// <summary>
    /// A .NET server as the links name it: Word and Document are set on it before each call.
    /// </summary>
    public class TestServer
    {
        public object Word { get; set; }
        public object Document { get; set; }

        public string Greet(string stringName)
        {
            return "Hello " + stringName + " from " + ((Document)this.Document).Name;
        }
    }

    public class ExecuteCallbackTests
    {
        [Fact]
        public void RunsTheLinkedServerMethodWithTheValueAndTheDocument()
        {
            XmlDocument xmlDocument = new XmlDocument();
            xmlDocument.LoadXml("<Panes><ObjectLinks>"
                + "<Link Index='1' ObjectID='btnGreet' ObjectCallback='onAction' ServerType='1' Assembly='Symenex.Ribbon.Common.Tests.dll'"
                + " Type='Symenex.Ribbon.Common.Tests.TestServer' Method='Greet' ParameterType='System.String' ParameterValueMap='variable' />"
                + "</ObjectLinks></Panes>");
            Helpers._xmlDocumentPanesElement = xmlDocument.DocumentElement;
            Application application = new Application();
            object objectMissing = System.Type.Missing;
            application.Documents.Add(ref objectMissing, ref objectMissing, ref objectMissing, ref objectMissing);

            string stringMessage = string.Empty;
            object objectResult = Helpers.ExecuteCallback(new object[] { "btnGreet", "onAction", "Ann" }, application, ref stringMessage);

            Assert.Equal("Hello Ann from Document1", objectResult);
            Assert.Equal(string.Empty, stringMessage);
        }
    }
}
