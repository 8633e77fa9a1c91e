/*
 * Tests the XML lookup helpers: collecting nodes by name, finding a node by ID attribute,
 * case-insensitive attribute lookup over several names, colour parsing and reading embedded
 * resource text.
 */
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Xml;
using Xunit;

namespace Symenex.Ribbon.Common.Tests
{
    public class XmlHelperTests
    {
        private static XmlElement Load(string stringXml)
        {
            XmlDocument xmlDocument = new XmlDocument();
            xmlDocument.LoadXml(stringXml);
            return xmlDocument.DocumentElement;
        }

        [Fact]
        public void GetNodesDoesNotDescendIntoAMatch()
        {
            // The b with id 2 sits inside a matching b, so it is skipped. The b with id 3 under c
            // is still found.
            XmlElement xmlElement = Load("<a><b id='1'><b id='2' /></b><c><b id='3' /></c></a>");
            ArrayList arrayListNodes = new ArrayList();

            Helpers.GetNodes(xmlElement, arrayListNodes, "b");
            List<XmlNode> listNodes = Helpers.GetNodes(xmlElement, "b");

            Assert.Equal(new string[] { "1", "3" }, listNodes.ConvertAll(xmlNode => xmlNode.Attributes["id"].Value));
            // The ArrayList and List overloads must yield the same nodes in the same order.
            Assert.Equal(listNodes, arrayListNodes.ToArray());
        }

        [Fact]
        public void GetNodeByIDTriesLowercaseIdFirst()
        {
            // Both x (ID) and y (id) carry 'k', and y is returned, so lowercase id is tried first.
            // 'upper' exists only as ID and is found on the fallback.
            XmlElement xmlElement = Load("<a><x ID='k' /><y id='k' /><z ID='upper' /></a>");

            Assert.Equal("y", Helpers.GetNodeByID(xmlElement, "k").Name);
            Assert.Equal("z", Helpers.GetNodeByID(xmlElement, "upper").Name);
        }

        [Fact]
        public void AttributesAreFoundIgnoringCaseAndTheFirstNonEmptyWins()
        {
            // Image is empty, so the next name in the comma list, matched as IMG despite case,
            // supplies the value.
            XmlElement xmlElement = Load("<e Image='' IMG='picture.bmp' />");

            Assert.Equal("picture.bmp", Helpers.GetAttributeValueByNames(xmlElement, "image,img"));
            // Passing the owning document instead of the element is expected to find the same
            // attribute.
            Assert.Equal("picture.bmp", Helpers.GetAttributeValueByNames(xmlElement.OwnerDocument, "image,img"));
            // The attribute keeps its own spelling even though it was looked up as 'img'.
            Assert.Equal("IMG", Helpers.GetAttributeByName(xmlElement, "img").Name);
        }

        [Fact]
        public void GetColorReadsHexadecimalOrNames()
        {
            Assert.Equal(Color.Blue.ToArgb(), Helpers.GetColor("ff0000ff").ToArgb());
            Assert.Equal(Color.Red, Helpers.GetColor("Red"));
            // An empty string yields Color.Empty instead of an exception.
            Assert.Equal(Color.Empty, Helpers.GetColor(string.Empty));
        }

        [Fact]
        public void GetResourceTextMatchesNamesIgnoringCase()
        {
            // The resource is found despite different case. "BM" is the bitmap file header, so the
            // raw bytes come back as text.
            Assert.StartsWith("BM", Helpers.GetResourceText("symenex.load.images.NOIMAGEACTION.bmp"));
            Assert.Null(Helpers.GetResourceText("Symenex.Load.Images.Missing.bmp"));
        }
    }
}
