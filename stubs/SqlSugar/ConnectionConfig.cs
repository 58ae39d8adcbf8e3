// Stand-in for SqlSugar (not served): the connection settings the code passes to SqlSugarScope.
namespace SqlSugar
{
    public enum DbType
    {
        MySql = 0,
        SqlServer = 1
    }

    public enum InitKeyType
    {
        Attribute = 0,
        SystemTable = 1
    }

    public class ConnectionConfig
    {
        public string ConnectionString { get; set; }
        public DbType DbType { get; set; }
        /// <summary>Close the connection after each command, or when the open transaction ends.</summary>
        public bool IsAutoCloseConnection { get; set; }
        /// <summary>Kept for the callers; this stand-in maps no entities, so it changes nothing.</summary>
        public InitKeyType InitKeyType { get; set; }
    }

    public class SugarParameter
    {
        public SugarParameter(string name, object value)
        {
            ParameterName = name;
            Value = value;
        }

        public string ParameterName { get; set; }
        public object Value { get; set; }
    }

    /// <summary>Outcome of Ado.UseTran: IsSuccess, or the exception that rolled it back.</summary>
    public class DbResult<T>
    {
        public bool IsSuccess { get; set; }
        public string ErrorMessage { get; set; }
        public System.Exception ErrorException { get; set; }
        public T Data { get; set; }
    }
}
