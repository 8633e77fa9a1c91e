/*
 * Exercises Helpers.ExecuteCallback against the links that Fixtures' static constructor reads from
 * links.xml. Each call passes ObjectID, callback name and an optional value as the parameter
 * array, with an in-memory Word Application, Window or TestRibbon as the host. Each test checks
 * the returned object and the message written through the ref parameter, covering server results,
 * constructor arguments, reuse of one server, cached values per document, group joining, tab
 * activation and error texts. A failure message is its text, two newlines, the document name and a
 * colon, then the parameters joined with ", ". NewDomainCallback runs configurations other than
 * links.xml in a fresh AppDomain, so the links already taken in the test domain do not get in the
 * way.
 */
using Microsoft.Office.Interop.Word;
using Xunit;

namespace Symenex.Ribbon.Common.Tests
{
    /// <summary>
    /// The ribbon object the add-in hands in: ActivateTab takes custom tabs and throws for Office's
    /// own, which ActivateTabMso takes.
    /// </summary>
    public class TestRibbon
    {
        /// <summary>
        /// Records each activation as "custom:ID " or "mso:ID " in call order, so one string
        /// assertion checks both which method took each tab and the order.
        /// </summary>
        public string stringActivated = string.Empty;

        public void ActivateTab(string stringTabID)
        {
            // IDs starting with "Tab" throw here, so a tab such as TabHome can only reach
            // stringActivated through ActivateTabMso.
            if (stringTabID.StartsWith("Tab"))
                throw new System.ArgumentException(stringTabID);
            this.stringActivated += "custom:" + stringTabID + " ";
        }

        public void ActivateTabMso(string stringTabID)
        {
            this.stringActivated += "mso:" + stringTabID + " ";
        }
    }

    /// <summary>
    /// Runs a callback in an application domain of its own, where Helpers has not yet taken its
    /// links.
    /// </summary>
    public class NewDomainCallback : System.MarshalByRefObject
    {
        public string Run(string stringXml)
        {
            System.Xml.XmlDocument xmlDocument = new System.Xml.XmlDocument();
            xmlDocument.LoadXml(stringXml);
            // Sets the configuration before the first callback in this domain; Run never touches
            // Fixtures, so links.xml is not loaded here.
            Helpers._xmlDocumentPanesElement = xmlDocument.DocumentElement;
            string stringMessage = string.Empty;
            // This Application has no document open, so the expected messages end in "No
            // Document:" instead of a document name.
            Helpers.ExecuteCallback(new object[] { "btnGreet", "onAction" }, new Application(), ref stringMessage);
            // Only the string crosses back to the calling domain, while Run itself executes inside
            // the new domain because the class derives from MarshalByRefObject.
            return stringMessage;
        }

        public static string RunInNewDomain(string stringXml)
        {
            // Reusing the current setup information gives the new domain the same base directory,
            // so it can load this test assembly and the library.
            System.AppDomain appDomain = System.AppDomain.CreateDomain("NewDomainCallback", null, System.AppDomain.CurrentDomain.SetupInformation);
            try
            {
                // CreateInstanceAndUnwrap hands back a proxy, and the cast works because
                // NewDomainCallback is a MarshalByRefObject.
                NewDomainCallback newDomainCallback = (NewDomainCallback)appDomain.CreateInstanceAndUnwrap(typeof(NewDomainCallback).Assembly.FullName, typeof(NewDomainCallback).FullName);
                return newDomainCallback.Run(stringXml);
            }
            finally
            {
                // Unloading in finally discards the domain, and the static state Helpers took in
                // it, even when Run throws.
                System.AppDomain.Unload(appDomain);
            }
        }
    }

    public class ExecuteCallbackTests
    {
        /// <summary>
        /// Suffix of failure messages for the single open document, for example
        /// "\r\n\r\nDocument1:btnFail, onAction" on Windows.
        /// </summary>
        private static readonly string STRING_DOCUMENT1 = System.Environment.NewLine + System.Environment.NewLine + "Document1:";

        [Fact]
        public void RunsTheLinkedServerMethodWithTheValueAndTheDocument()
        {
            Application application = Fixtures.NewApplication(1);
            string stringMessage = string.Empty;

            // The expected text shows both the value "Ann" reaching TestServer.Greet and the
            // server's Document being set to the active Document1.
            object objectResult = Fixtures.Run(application, ref stringMessage, "btnGreet", "onAction", "Ann");

            Assert.Equal("Hello Ann from Document1", objectResult);
            Assert.Equal(string.Empty, stringMessage);

            // A null value among the parameters is passed on to the method as null.
            Assert.Equal("Hello  from Document1", Fixtures.Run(application, ref stringMessage, "btnGreet", "onAction", null));
        }

        [Fact]
        public void LinksRunInNumericIndexOrderAndTheLastResultIsReturned()
        {
            string stringMessage = string.Empty;

            // Only one result comes back; "ten" is expected from whichever of btnOrder's links
            // runs last.
            Assert.Equal("ten", Fixtures.Run(Fixtures.NewApplication(1), ref stringMessage, "btnOrder", "onAction"));
        }

        [Fact]
        public void ConstructorMapsPassVariableConstantApplicationAndDocument()
        {
            string stringMessage = string.Empty;

            // "v 7 True Document1" comes from the four-parameter TestServer constructor: the
            // passed value, an int, a non-null Application and the active document's name.
            Assert.Equal("v 7 True Document1", Fixtures.Run(Fixtures.NewApplication(1), ref stringMessage, "btnConstruct", "onAction", "v"));
        }

        [Fact]
        public void ForceCacheRunsOnlyInitialRunLinksAndPassesItThroughInitialRun()
        {
            Application application = Fixtures.NewApplication(1);
            string stringMessage = string.Empty;

            // The trailing bool changes which of btnInitial's links run: true is expected to give
            // "True" and false "later".
            Assert.Equal("True", Helpers.ExecuteCallback(new object[] { "btnInitial", "onLoad" }, application, ref stringMessage, true));
            Assert.Equal("later", Helpers.ExecuteCallback(new object[] { "btnInitial", "onLoad" }, application, ref stringMessage, false));
        }

        [Fact]
        public void TypeCachedReusesOneServer()
        {
            Application application = Fixtures.NewApplication(1);
            string stringMessage = string.Empty;

            // Getting 1 and then 2 shows that both calls reached the same TestServer instance and
            // its call counter.
            Assert.Equal(1, Fixtures.Run(application, ref stringMessage, "btnCount", "onAction"));
            Assert.Equal(2, Fixtures.Run(application, ref stringMessage, "btnCount", "onAction"));
        }

        [Fact]
        public void ControlMessagesStopTheChainOrSetTheRefreshIndicator()
        {
            Application application = Fixtures.NewApplication(1);
            string stringMessage = string.Empty;
            Helpers.eRefreshUI refreshUI = Helpers.eRefreshUI.None;

            // btnKill stops the chain with a null result but leaves the message empty, so it is
            // not reported as a failure.
            Assert.Null(Fixtures.Run(application, ref stringMessage, "btnKill", "onAction"));
            Assert.Equal(string.Empty, stringMessage);

            // This overload takes eRefreshUI by ref; btnRefresh still returns "ran" and raises the
            // indicator from None to Parent.
            object objectResult = Helpers.ExecuteCallback(new object[] { "btnRefresh", "onAction" }, application, ref stringMessage, ref refreshUI, false);
            Assert.Equal("ran", objectResult);
            Assert.Equal(Helpers.eRefreshUI.Parent, refreshUI);
        }

        [Fact]
        public void FailuresStopTheChainWithTheirMessageAndTheDocument()
        {
            Application application = Fixtures.NewApplication(1);
            string stringMessage = string.Empty;

            // A throwing server method yields null and a message that starts with the server's
            // type, holds the exception text and ends with the document and the parameters.
            Assert.Null(Fixtures.Run(application, ref stringMessage, "btnFail", "onAction"));
            Assert.StartsWith("Run Method From Symenex.Ribbon.Common.Tests.TestServer", stringMessage);
            Assert.Contains("Disk full", stringMessage);
            Assert.EndsWith(STRING_DOCUMENT1 + "btnFail, onAction", stringMessage);

            // Compared in full: the text for an execution method ExecuteCallback does not run,
            // then the document suffix.
            Fixtures.Run(application, ref stringMessage, "btnVba", "onAction");
            Assert.Equal("Unknow metod of execution (VBA)" + STRING_DOCUMENT1 + "btnVba, onAction", stringMessage);
        }

        [Fact]
        public void CachedValuesReachLaterLinksPerDocument()
        {
            Application application = Fixtures.NewApplication(1);
            // A Window carries its own document, so values cached through it stay with Document1
            // even after another document becomes active.
            Window window = new Window(application.ActiveDocument);
            string stringMessage = string.Empty;

            // Before boxQuantity has a value, btnQuantity stops with null and the message names
            // the missing ObjectID.
            Assert.Null(Fixtures.Run(window, ref stringMessage, "btnQuantity", "onAction", "a"));
            Assert.Equal("A value this action needs has not been given yet: boxQuantity" + STRING_DOCUMENT1 + "btnQuantity, onAction, a", stringMessage);
            // The optional variant still runs, and "X" takes the place of the missing value.
            Assert.Equal("a+X", Fixtures.Run(window, ref stringMessage, "btnQuantityOptional", "onAction", "a"));
            Assert.Equal(string.Empty, stringMessage);

            // Caching "5" under boxQuantity for Document1 lets btnQuantity join it with the passed
            // "a".
            Fixtures.Run(window, ref stringMessage, "boxQuantity", "onChange", "5");
            Assert.Equal("a+5", Fixtures.Run(window, ref stringMessage, "btnQuantity", "onAction", "a"));

            // The window's document keeps the value; the application's active one has none.
            Fixtures.AddDocument(application);
            // With the Application as host, the document used is ActiveDocument, which AddDocument
            // has just made Document2.
            Assert.Null(Fixtures.Run(application, ref stringMessage, "btnQuantity", "onAction", "a"));
            Assert.Equal("a+5", Fixtures.Run(window, ref stringMessage, "btnQuantity", "onAction", "a"));
        }

        [Fact]
        public void GroupJoinsItsMembersInKeyOrderOnceAllAreGiven()
        {
            Application application = Fixtures.NewApplication(1);
            string stringMessage = string.Empty;

            // The expected result turns "Main___Street__1_a" into "Main|Street#1 a": three
            // underscores become "|", two become "#" and one becomes a space.
            Fixtures.Run(application, ref stringMessage, "boxStreet", "onChange", "Main___Street__1_a");
            // Only the street has been given, so the message names boxClient, the group member
            // still missing.
            Assert.Null(Fixtures.Run(application, ref stringMessage, "btnAddress", "onAction"));
            Assert.Equal("A value of the group this action needs has not been given yet: boxClient" + STRING_DOCUMENT1 + "btnAddress, onAction", stringMessage);

            Fixtures.Run(application, ref stringMessage, "boxClient", "onChange", "42");
            // Members are joined with "|" in key order, client first, although the street was
            // given first.
            Assert.Equal("Client#Id#42|Main|Street#1 a", Fixtures.Run(application, ref stringMessage, "btnAddress", "onAction"));

            // A null value is kept as an empty member.
            Fixtures.Run(application, ref stringMessage, "boxStreet", "onChange", null);
            // The emptied street keeps its place, so the join still ends in "|".
            Assert.Equal("Client#Id#42|", Fixtures.Run(application, ref stringMessage, "btnAddress", "onAction"));

            // The group "forcenewdocument" opens a new document and leaves it active, also when
            // no document was open.
            Fixtures.Run(application, ref stringMessage, "boxNewDocument", "onChange", "x");
            // Document1 was active before; the group's handling adds Document2 and leaves it
            // active.
            Assert.Equal("Document2", application.ActiveDocument.Name);
            Application applicationEmpty = Fixtures.NewApplication(0);
            Fixtures.Run(applicationEmpty, ref stringMessage, "boxNewDocument", "onChange", "x");
            // With no document open, the new document is the first one added, Document1.
            Assert.Equal("Document1", applicationEmpty.ActiveDocument.Name);
        }

        [Fact]
        public void RibbonVariantActivatesTabsAndRunsBothCallbacks()
        {
            TestRibbon ribbon = new TestRibbon();
            string stringMessage = string.Empty;
            Helpers.eRefreshUI refreshUI = Helpers.eRefreshUI.None;

            // The callback field names two callbacks separated by a comma, and this overload takes
            // the ribbon that the tabs are activated on.
            object objectResult = Helpers.ExecuteCallback(new object[] { "tabs", "onActivateTab,onAction" }, Fixtures.NewApplication(1), ref stringMessage, ribbon, ref refreshUI, false);

            Assert.Equal("switched", objectResult);
            // CustomTab went through ActivateTab and TabHome through ActivateTabMso, in that
            // order.
            Assert.Equal("custom:CustomTab mso:TabHome ", ribbon.stringActivated);

            // The ribbon variant takes a null value too, and leaves the document that
            // "forcenewdocument" opens active.
            Application application = Fixtures.NewApplication(0);
            // The value is the third element and is null here.
            Helpers.ExecuteCallback(new object[] { "boxNewDocument", "onChange", null }, application, ref stringMessage, ribbon, ref refreshUI, false);
            Assert.Equal("Document1", application.ActiveDocument.Name);
        }

        [Fact]
        public void MissingLinksGiveTheResourceMessages()
        {
            string stringNoDocument = System.Environment.NewLine + System.Environment.NewLine + "No Document:btnGreet, onAction";

            // A root without ObjectLinks and an empty ObjectLinks element give different messages,
            // each in its own domain.
            Assert.Equal("No ObjectLinks element was found in the configuration." + stringNoDocument, NewDomainCallback.RunInNewDomain("<Configuration />"));
            Assert.Equal("The configuration's ObjectLinks element holds no links." + stringNoDocument, NewDomainCallback.RunInNewDomain("<Configuration><ObjectLinks /></Configuration>"));
        }
    }
}
