using System;
using System.Xml;
using Symenex.Ribbon.Common;

namespace Example
{
    /// <summary>
    /// A server class that links.xml names. The library sets Document before each call.
    /// </summary>
    public class QuoteServer
    {
        public object Document { get; set; }

        public string Quote(string stringCustomer, int intQuantity)
        {
            string stringDocumentName = ((Microsoft.Office.Interop.Word.Document)this.Document).Name;
            return string.Format("Quote for {0} in {1}: {2} x 2.50 = {3:0.00}", stringCustomer, stringDocumentName, intQuantity, intQuantity * 2.5m);
        }
    }

    /// <summary>
    /// Does the add-in's part: loads the configuration, starts Word with one document and calls
    /// the links of each "ObjectID:ObjectCallback[:value]" argument in turn.
    /// Usage: Example.exe links.xml box:onChange:42 btn:onAction:Ann
    /// </summary>
    public class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine("Usage: Example.exe links.xml ObjectID:ObjectCallback[:value] ...");
                return 1;
            }

            XmlDocument xmlDocument = new XmlDocument();
            xmlDocument.Load(args[0]);
            Helpers._xmlDocumentPanesElement = xmlDocument.DocumentElement;

            Microsoft.Office.Interop.Word.Application application = new Microsoft.Office.Interop.Word.Application();
            object objectMissing = Type.Missing;
            application.Documents.Add(ref objectMissing, ref objectMissing, ref objectMissing, ref objectMissing);

            for (int intArgument = 1; intArgument < args.Length; intArgument++)
            {
                string stringMessage = string.Empty;
                object objectResult = Helpers.ExecuteCallback(args[intArgument].Split(new char[] { ':' }, 3), application, ref stringMessage);

                Console.WriteLine(args[intArgument]);
                Console.WriteLine("  result: " + (objectResult == null ? "(none)" : objectResult.ToString()));
                if (stringMessage.Length > 0)
                    Console.WriteLine("  message: " + stringMessage.Replace(Environment.NewLine, " / "));
            }
            return 0;
        }
    }
}
