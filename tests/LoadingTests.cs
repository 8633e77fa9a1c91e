/*
 * Tests the assembly and type loading of Helpers in the current AppDomain, naming this test
 * assembly by its bare file name. It covers LoadType building a TestServer with constructor
 * arguments, its null result and its exception, ListTypes, and LoadAssembly both by name and by
 * full path.
 */
using System;
using System.Reflection;
using Xunit;

namespace Symenex.Ribbon.Common.Tests
{
    public class LoadingTests
    {
        private const string STRING_ASSEMBLY = "Symenex.Ribbon.Common.Tests.dll";
        private const string STRING_TYPE = "Symenex.Ribbon.Common.Tests.TestServer";

        [Fact]
        public void LoadTypeFindsABareNameBesideTheLibraryAndPassesTheConstructorParameters()
        {
            Microsoft.Office.Interop.Word.Application application = Fixtures.NewApplication(1);

            // The object array selects the four-parameter TestServer constructor, and RunMethod
            // then reads back what that constructor stored.
            object objectServer = Helpers.LoadType(AppDomain.CurrentDomain, STRING_ASSEMBLY, STRING_TYPE, new object[] { "v", 3, application, application.ActiveDocument });

            Assert.Equal("v 3 True Document1", Helpers.RunMethod(objectServer, "Constructed", new string[0], new object[0]));
        }

        [Fact]
        public void LoadTypeGivesNullForAnUnknownTypeAndNamesAMissingAssembly()
        {
            // A known assembly with an unknown type gives null rather than an exception.
            Assert.Null(Helpers.LoadType(AppDomain.CurrentDomain, STRING_ASSEMBLY, "Symenex.Ribbon.Common.Tests.NoSuchServer"));

            Exception exception = Assert.ThrowsAny<Exception>(() => Helpers.LoadType(AppDomain.CurrentDomain, "NoSuchServer.dll", STRING_TYPE));
            // A missing assembly throws, and the message names the file after "Assembly Name -> ".
            Assert.Contains("Assembly Name -> NoSuchServer.dll", exception.Message);
        }

        [Fact]
        public void ListTypesAndLoadAssemblyReturnTheAssemblyAndItsTypes()
        {
            Type[] types = Helpers.ListTypes(AppDomain.CurrentDomain, STRING_ASSEMBLY);
            Assembly assembly = (Assembly)Helpers.LoadAssembly(AppDomain.CurrentDomain, STRING_ASSEMBLY);

            Assert.Contains(types, type => type.FullName == STRING_TYPE);
            Assert.Equal("Symenex.Ribbon.Common.Tests", assembly.GetName().Name);
            // Loading by full path returns the same Assembly object as loading by bare name.
            Assert.Same(assembly, Helpers.LoadAssembly(new Uri(assembly.CodeBase).LocalPath));
        }
    }
}
