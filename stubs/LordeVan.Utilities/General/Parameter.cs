// Stands in for LordeVan.Utilities.General.Parameter of the maker's utility library (not published).
using System.Data;

namespace LordeVan.Utilities.General
{
    /// <summary>An input parameter of a stored procedure or SQL text run through IdbUtility.</summary>
    public class Parameter
    {
        public Parameter(string name, SqlDbType type, object value)
        {
            Name = name;
            Type = type;
            Value = value;
        }

        public Parameter(string name, SqlDbType type, object value, int size) : this(name, type, value)
        {
            Size = size;
        }

        public string Name { get; }
        public SqlDbType Type { get; }
        public object Value { get; }
        public int Size { get; }
    }
}
