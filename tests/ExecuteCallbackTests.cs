using Microsoft.Office.Interop.Word;
using Xunit;

namespace Symenex.Ribbon.Common.Tests
{
    public class ExecuteCallbackTests
    {
        [Fact]
        public void RunsTheLinkedServerMethodWithTheValueAndTheDocument()
        {
            Application application = Fixtures.NewApplication(1);
            string stringMessage = string.Empty;

            object objectResult = Fixtures.Run(application, ref stringMessage, "btnGreet", "onAction", "Ann");

            Assert.Equal("Hello Ann from Document1", objectResult);
            Assert.Equal(string.Empty, stringMessage);
        }
    }
}
