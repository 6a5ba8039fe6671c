// Stand-in for the program's string table, whose strings are hidden: Get returns the id itself as
// text (Get(1078) gives "1078"), and decodes nothing.
namespace StockQuotes
{
    internal static class StringTable
    {
        public static string Get(int id)
        {
            return id.ToString();
        }
    }
}
