// Stand-in for combit List & Label's data providers: an object list is a table of rows, one
// row per object, one column per public property.
using System.Collections;
using System.Collections.Generic;

namespace combit.Reporting.DataProviders
{
    public interface IDataProvider
    {
        string RootTableName { get; }
        IEnumerable Items { get; }
    }

    public class ObjectDataProvider : IDataProvider
    {
        public ObjectDataProvider(IEnumerable enumerable) { Items = enumerable; }
        public ObjectDataProvider(IEnumerable enumerable, int maximumRecursionDepth) : this(enumerable) { }
        public string RootTableName { get; set; }
        public IEnumerable Items { get; }
    }

    public class DataProviderCollection : List<IDataProvider>
    {
    }
}
