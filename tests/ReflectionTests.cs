/*
 * Exercises the reflection helpers against TestServer and TestSettings. It covers calling a method
 * chosen by name and exact parameter type names, passing its exceptions through or wrapping them,
 * and setting one member by name. The last test loads a TestSettings from XML attributes. It
 * checks how colours and fonts are parsed, and that a Tmp-prefixed value applies for one pass
 * only, after which the element's tmp flag is set to "false".
 */
using System;
using System.Drawing;
using System.Xml;
using Xunit;

namespace Symenex.Ribbon.Common.Tests
{
    /// <summary>
    /// An object whose settings come from XML attributes.
    /// </summary>
    public class TestSettings
    {
        /// <summary>
        /// Filled only through Title, so a test can see SetObjectProperty fall back to calling a
        /// one-argument method when no property has the name.
        /// </summary>
        public string stringTitle = string.Empty;

        public Color BackColor { get; set; }
        public Color ForeColor { get; set; }
        public Font TextFont { get; set; }
        public Font TitleFont { get; set; }
        public int Width { get; set; }
        /// <summary>
        /// SetObjectProperties is expected to put the source element itself here, not a copy.
        /// </summary>
        public XmlNode Data { get; set; }

        public void Title(string stringValue)
        {
            this.stringTitle = stringValue;
        }
    }

    public class ReflectionTests
    {
        /// <summary>
        /// Parameter type list for calls to one-string overloads, shared by several tests.
        /// </summary>
        private static readonly string[] _arrayStringTypes = new string[] { "System.String" };

        [Fact]
        public void RunMethodCallsTheMethodWithTheExactTypes()
        {
            TestServer server = new TestServer();

            Assert.Equal("a+b", Helpers.RunMethod(server, "Join", new string[] { "System.String", "System.String" }, new object[] { "a", "b" }));
            // The same method name with a one-string signature is expected to give null rather
            // than throw.
            Assert.Null(Helpers.RunMethod(server, "Join", _arrayStringTypes, new object[] { "a" }));
        }

        [Fact]
        public void RunMethodPassesControlMessagesAndWrapsOtherFailures()
        {
            TestServer server = new TestServer();

            // These control messages must reach the caller with their text unchanged, unlike other
            // failures.
            Assert.Equal("eRefresh,1", Assert.ThrowsAny<Exception>(() => Helpers.RunMethod(server, "Fail", _arrayStringTypes, new object[] { "eRefresh,1" })).Message);
            Assert.Equal("eKillFollowingActions", Assert.ThrowsAny<Exception>(() => Helpers.RunMethod(server, "Fail", _arrayStringTypes, new object[] { "eKillFollowingActions" })).Message);

            // With a 1001-character argument, the wrapped message shows only its first 50
            // characters plus "(...)", then the full inner message after a line break.
            string stringLong = new string('x', 1001);
            string stringMessage = Assert.ThrowsAny<Exception>(() => Helpers.RunMethod(server, "Fail", _arrayStringTypes, new object[] { stringLong })).Message;
            Assert.StartsWith("Run Method From Symenex.Ribbon.Common.Tests.TestServer" + Environment.NewLine + "Method Name(Fail)" + Environment.NewLine + "Method Type(System.String)" + Environment.NewLine
                + "Method Value(" + new string('x', 50) + "(...))" + Environment.NewLine + stringLong, stringMessage);
        }

        [Fact]
        public void SetObjectPropertySetsAPropertyOrCallsAOneArgumentMethod()
        {
            TestSettings settings = new TestSettings();

            Assert.True(Helpers.SetObjectProperty(settings, "Width", "System.Int32", 4));
            Assert.True(Helpers.SetObjectProperty(settings, "Title", "System.String", "Report"));
            // An unknown member name gives false instead of an exception.
            Assert.False(Helpers.SetObjectProperty(settings, "Missing", "System.String", "x"));

            Assert.Equal(4, settings.Width);
            Assert.Equal("Report", settings.stringTitle);
        }

        [Fact]
        public void SetObjectPropertiesParsesColoursAndFontsAndAppliesTemporaryValuesOnce()
        {
            XmlDocument xmlDocument = new XmlDocument();
            // 'ff0000ff' is read as ARGB hex, giving blue. A font is name,size[,style]. Because
            // tmp='true', TmpWidth=9 overrides Width=5 on this pass.
            xmlDocument.LoadXml("<control BackColor='ff0000ff' ForeColor='Red' TextFont='Arial,10' TitleFont='Arial,12,Bold' Width='5' TmpWidth='9' tmp='true'><Item /></control>");
            TestSettings settings = new TestSettings();

            Helpers.SetObjectProperties(settings, xmlDocument.DocumentElement);

            Assert.Equal(Color.Blue.ToArgb(), settings.BackColor.ToArgb());
            Assert.Equal(Color.Red, settings.ForeColor);
            Assert.Equal(10f, settings.TextFont.Size);
            Assert.Equal(FontStyle.Regular, settings.TextFont.Style);
            Assert.Equal(FontStyle.Bold, settings.TitleFont.Style);
            Assert.Equal(9, settings.Width);
            Assert.Same(xmlDocument.DocumentElement, settings.Data);
            // The flag is switched off after use, so the temporary value is not applied again.
            Assert.Equal("false", xmlDocument.DocumentElement.GetAttribute("tmp"));

            // On the second pass tmp is "false", so the plain Width of 5 applies.
            Helpers.SetObjectProperties(settings, xmlDocument.DocumentElement);
            Assert.Equal(5, settings.Width);
        }
    }
}
