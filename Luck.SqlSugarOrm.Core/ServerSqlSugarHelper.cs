/*
 * Wraps the creation of one SqlSugarScope per instance. The constructor passes the database type
 * and connection string to a private switch, which builds the scope with auto-closing connections
 * and attribute-based key metadata. The Instance property then hands that scope out to callers.
 */
using System;
using SqlSugar;
using Luck.Common.Core;

namespace Luck.SqlSugarOrm.Core
{
    /// <summary>
    /// SqlSugar 封装 基础方法帮助类
    /// </summary>
    public class ServerSqlSugarHelper
    {
        /// <summary>
        /// Assigned once, from the constructor. No instance exists if construction throws, so a
        /// reachable helper always has this set.
        /// </summary>
        private SqlSugarScope _SqlSugarRepository;

        /// <summary>
        /// 获取 SqlSugarScope 数据库操作对象
        /// </summary>
        public SqlSugarScope Instance
        {
            get { return _SqlSugarRepository; }
        }

        /// <summary>
        /// 设置数据库类型
        /// </summary>
        /// <param name="dbType">枚举值</param>
        /// <param name="connectionString">连接字符串</param>        
        public ServerSqlSugarHelper(DatabaseType dbType, string connectionString)
        {
            GetRepository(dbType, connectionString);
        }
        /// <summary>
        /// 设置数据对象的连接，如果是别的数据类型还需要自己扩展哦~
        /// </summary>
        /// <param name="dbType">枚举值</param>
        /// <param name="connectionString">连接字符串</param>
        private void GetRepository(DatabaseType dbType, string connectionString)
        {
            // Only SqlServer and MySql produce a scope, and the two branches differ only in the
            // DbType passed to SqlSugar. Supporting another database type means adding another
            // case here.
            switch (dbType)
            {
                case DatabaseType.SqlServer:
                    _SqlSugarRepository = new SqlSugarScope(new ConnectionConfig()
                    {
                        ConnectionString = connectionString,
                        DbType = SqlSugar.DbType.SqlServer,//设置数据库类型
                        IsAutoCloseConnection = true,//自动释放数据务，如果存在事务，在事务结束后释放
                        InitKeyType = InitKeyType.Attribute//从特性读取主键自增列信息
                    });
                    break;
                case DatabaseType.MySql:
                    _SqlSugarRepository = new SqlSugarScope(new ConnectionConfig()
                    {
                        ConnectionString = connectionString,
                        DbType = SqlSugar.DbType.MySql,//设置数据库类型
                        IsAutoCloseConnection = true,//自动释放数据务，如果存在事务，在事务结束后释放
                        InitKeyType = InitKeyType.Attribute//从特性读取主键自增列信息
                    });
                    break;
                default:
                    // Any other enum value throws from the constructor, so a helper with an unset
                    // Instance is never handed out.
                    throw new Exception("在工厂 GarvetraSqlSugarHelper 中试图创建 _SqlSugarRepository 时，发现数据库类型不明确（考虑遗漏了类型）");
            }
        }
    }
}
