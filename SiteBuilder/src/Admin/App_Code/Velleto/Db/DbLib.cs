/*
 * Builds SQL text and runs it over one ADO.NET connection whose provider is chosen by a driver
 * name, with helpers that turn name/value tables into INSERT and UPDATE statements. The
 * constructor picks the provider and the delimiters placed around column names. Open must be
 * called before commands run. A transaction started with BeginTransaction is attached to every
 * command created until it is committed or rolled back. Every query path goes through
 * GetDbCommand, which runs CheckInject on the text first, and GetData copies reader rows into a
 * detached DataTable with optional paging.
 */
using System;
using System.Text;
using System.Data;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.Collections;
using System.Text.RegularExpressions;
namespace Velleto.Db
{
    public class DbLib
    {
        private string _debug = "";
        private IDbConnection _dbConn = null;
        private IDbTransaction _dbTransaction = null;
        /// <summary>
        /// Placed around each column name that Insert and Update write. It stays empty unless the
        /// constructor or SetFieldDelimiter sets it.
        /// </summary>
        private string _leftDelimiter = "";//左分隔符 在面对oracle时是没有这个的
        private string _rightDelimiter = "";
        public string DebugInfo
        {
            get { return _debug; }
        }
        public IDbConnection DbConnection
        {
            get
            {
                return _dbConn;
            }
            set
            {
                _dbConn = value;
            }
        }
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="ConnectionString">连接字符串</param>
        /// <param name="DbDriver">数据库驱动程序，值为：OleDbDriver、SqlClientDriver、OdbcDriver</param>
        public DbLib(string ConnectionString, string DbDriver)
        {
            object Connection = null;
            // The driver name must match exactly, including case. Jet connection strings (matched
            // in any case) and SqlClient get square brackets; ODBC and other OleDb targets get no
            // delimiters. Any other driver name leaves Connection null, so setting
            // ConnectionString below throws NullReferenceException.
            if (DbDriver == "OleDbDriver")
            {
                Connection = new OleDbConnection();
                if (ConnectionString.ToLower().IndexOf("microsoft.jet") > -1)//access
                {
                    _leftDelimiter = "[";
                    _rightDelimiter = "]";
                }
            }
            else if (DbDriver == "SqlClientDriver")
            {
                Connection = new SqlConnection();
                _leftDelimiter = "[";
                _rightDelimiter = "]";
            }
            else if (DbDriver == "OdbcDriver")
            {
                Connection = new System.Data.Odbc.OdbcConnection();
            }
            _dbConn = (IDbConnection)Connection;
            _dbConn.ConnectionString = ConnectionString;
            
        }
        /// <summary>
        /// 设置字段的分隔符
        /// </summary>
        /// <param name="leftdelimiter">左分隔符 在mysql中是`</param>
        public void SetFieldDelimiter(string leftdelimiter,string rightdelimiter)
        {
            // Replaces whatever the constructor chose, and applies to Insert and Update calls made
            // afterwards.
            _leftDelimiter = leftdelimiter;
            _rightDelimiter = rightdelimiter;
        }
        /// <summary>
        /// 打开连接
        /// </summary>
        /// <exception cref="Exception">打开数据库错误</exception>
        public void Open()
        {
            // Opening an already open connection throws from the provider, so this state check
            // lets callers call Open() more than once.
            if (_dbConn.State != ConnectionState.Open)
            {
                _dbConn.Open();
            }
        }
        /// <summary>
        /// 关闭连接
        /// </summary>
        /// <exception cref="Exception">关闭数据库错误</exception>
        public void Close()
        {
            _dbConn.Close();
        }
        /// <summary>
        /// 开始一个事务
        /// </summary>
        public void BeginTransaction()
        {
            // The connection must already be open. The transaction is stored so that GetDbCommand
            // attaches it to each later command.
            _dbTransaction = _dbConn.BeginTransaction();
        }
        /// <summary>
        /// 提交一个事务
        /// </summary>
        public void CommitTransaction()
        {
            // Clearing the field stops later commands from being tied to a finished transaction.
            // Calling this with no transaction begun throws NullReferenceException.
            _dbTransaction.Commit();
            _dbTransaction = null;
        }
        /// <summary>
        /// 事务回滚
        /// </summary>
        public void RollbackTransaction()
        {
            _dbTransaction.Rollback();
            _dbTransaction = null;
        }
        /// <summary>
        /// 得到一个命令接口
        /// </summary>
        /// <param name="sql">Sql语句</param>
        /// <exception cref="Exception">打开数据库错误</exception>
        /// <returns>System.Data.IDbCommand对象</returns>
        public IDbCommand GetDbCommand(string sql)
        {
            // The check runs before the command is created, so a rejected statement never reaches
            // the provider.
            CheckInject(sql);
            IDbCommand cmd = _dbConn.CreateCommand();
            cmd.CommandText = sql;
            if (_dbTransaction != null)
            {
                cmd.Transaction = _dbTransaction;
            }
            return cmd;
        }

        /// <summary>
        /// 检查SQL是否被注入
        /// </summary>
        /// <param name="sql"></param>
        public static void CheckInject(string sql)
        {
            // First pattern: some text, then WHERE or UNION, then later one of the listed words
            // followed by whitespace, ignoring case. "SELECT * FROM t WHERE id=1; DROP TABLE t"
            // matches. "UPDATE t SET a=1 WHERE id=2" does not, because its keyword comes before
            // WHERE. The words match inside quoted values too, so "SELECT * FROM t WHERE
            // name='update x'" also throws.
            System.Text.RegularExpressions.Regex r = new Regex(@".+(where|union).+((create|delete|update|drop|truncate|exec|insert)\s+)",RegexOptions.IgnoreCase);
            if (r.IsMatch(sql))
            {
                throw new Exception("非法的SQL，可能有人恶意构造有注入隐患的SQL语句");
            }
            // Second pattern: a semicolon followed, after optional whitespace, by "--", as in "x';
            // --".
            r = new Regex(@";\s*\-\-", RegexOptions.IgnoreCase);
            if (r.IsMatch(sql))
            {
                throw new Exception("非法的SQL，可能有人恶意构造有注入隐患的SQL语句");
            }
        }

        /// <summary>
        /// 执行一条Sql语句，并返回受影响的行数
        /// </summary>
        /// <param name="sql"></param>
        /// <returns></returns>
        public int ExecuteNonQuery(string sql)
        {
            try
            {
                // Set before the command is built, so DebugInfo shows this statement even when
                // CheckInject or execution fails.
                _debug = sql;
                IDbCommand cmd = GetDbCommand(sql);
                return cmd.ExecuteNonQuery();
            }
            catch (Exception err)
            {
                // The new exception carries the original message and the SQL text. The original
                // exception object is not attached, so its type and stack trace are not kept.
                throw new Exception(string.Format("Execute SQL Error : {0}\r\nSQL : {1}", err.Message, sql));
            }
        }
        /// <summary>
        /// 执行一条Sql语句，并返回第一行第一列的数据
        /// </summary>
        /// <param name="sql">Sql语句</param>
        /// <exception cref="Exception">打开数据库错误</exception>
        /// <returns>返回第一行第一列的数据</returns>
        public object ExecuteScalar(string sql)
        {
            // Unlike ExecuteNonQuery, this neither updates DebugInfo nor wraps errors.
            IDbCommand cmd = GetDbCommand(sql);
            return cmd.ExecuteScalar();
        }
        /// <summary>
        /// 在数据库上获得一个datareader
        /// </summary>
        /// <param name="sql"></param>
        /// <returns></returns>
        public IDataReader ExecuteReader(string sql)
        {
            IDbCommand cmd = GetDbCommand(sql);
            // The caller owns the returned reader and must close it.
            return cmd.ExecuteReader();
        }
        public DataTable GetData(string sql)
        {
            // A FirstResult of 0 with a MaxResult of -1 means no rows are skipped and there is no
            // limit.
            return GetData(sql, 0, -1);
        }
        /// <summary>
        /// 把单引号替换为合法的两个单引号，另外还处理两个单引号多余的情况
        /// </summary>
        /// <param name="strin">源字符串</param>
        /// <returns>替换后的字符串</returns>
        public string ReplaceSingleQuotes(string strin)
        {
            // Holds the shift added by earlier insertions, because each match's Index points into
            // the unmodified original string.
            int sur=0;
            Regex r = new Regex(@"'+");
            MatchCollection mc = r.Matches(strin);
            for (int x = 0; x < mc.Count; x++)
            {
                // Only runs of odd length get one extra quote, so an already doubled '' stays as
                // it is. For x'y'''z, the run at 1 becomes '' (shift 1). The run of three at
                // original index 3 is then found at 4 and becomes four quotes, giving x''y''''z.
                if (mc[x].Groups[0].Value.Length % 2 > 0)
                {
                    strin = strin.Substring(0, mc[x].Index + sur) + mc[x].Groups[0].Value + "'" + strin.Substring(mc[x].Index + sur + mc[x].Groups[0].Value.Length);
                    sur++;
                }

            }
            return strin;

        }
        /// <summary>
        /// 执行一条SQL语句，不存在返回为空
        /// </summary>
        /// <param name="sql">Sql语句</param>
        /// <exception cref="Exception">打开数据库错误</exception>
        /// <returns>返回DataTable对象的SQL查询结果</returns>
        public DataTable GetData(string sql,int FirstResult,int MaxResult)
        {
            using IDataReader dr = ExecuteReader(sql);
            // Columns are built from the reader's schema by name and .NET type. Two result columns
            // with the same name make Columns.Add throw DuplicateNameException.
            DataTable ScmDt = dr.GetSchemaTable();
            DataTable dt = new DataTable();
            for (int x = 0; x < ScmDt.Rows.Count; x++)
            {
                DataColumn dc = new DataColumn(ScmDt.Rows[x]["ColumnName"].ToString(), (Type)ScmDt.Rows[x]["DataType"]);
                dt.Columns.Add(dc);
            }
            // Skips rows for paging. If there are fewer rows than FirstResult, the loop stops
            // early and the copy loop below finds none.
            for (int x = 0; x < FirstResult; x++)
            {
                if (!dr.Read()) break;
            }
            int rowCount = 0;
            // dr.Read() runs before the limit check, so once MaxResult rows are copied one more
            // row is read and dropped. A MaxResult of 0 returns no rows, and -1 never counts. With
            // FirstResult 10 and MaxResult 5, the table holds rows 11 to 15.
            while (dr.Read() && (rowCount < MaxResult || MaxResult == -1))
            {
                DataRow NewRow = dt.NewRow();
                for (int x = 0; x < dr.FieldCount; x++)
                {
                    NewRow[x] = dr.GetValue(x);
                }
                dt.Rows.Add(NewRow);
                if(MaxResult>0)rowCount++;
                
            }
            dr.Close();
            return dt;
        }
        public int Insert(string TableName, Hashtable NameValueCollections)
        {
            string Names = "";
            string Values = "";
            // Names and values are appended in the same key order, so each column lines up with
            // its value whatever order the Hashtable gives.
            foreach (String Name in NameValueCollections.Keys)
            {
                Names += _leftDelimiter + Name + _rightDelimiter + ",";
                object Value = NameValueCollections[Name];
                if ((Value == null) || (Value == System.DBNull.Value))
                {
                    Values += "NULL,";
                }
                else if (Value.GetType() == typeof(string))
                {

                    string _VALUE = Value.ToString();
                    // A string starting with "exp:" is written with the prefix removed and without
                    // quotes or escaping, so "exp:Hits+1" becomes Hits+1 in the SQL.
                    if (_VALUE.StartsWith("exp:"))
                    {
                        //是表达式

                        Values += "" + _VALUE.Substring(4) + ",";
        
                    }
                    else
                    {
                        Values += "'" + ReplaceSingleQuotes( _VALUE ) + "',";
                    }
                }
                else if (Value.GetType() == typeof(System.DateTime))
                {
                    // The DateTime is written in quotes using its ToString() for the current
                    // culture.
                    Values += "'" + Value + "',";
                }
                else if (Value.GetType() == typeof(System.Boolean))
                {
                    // Booleans appear in the SQL as the text True or False.
                    Values += Value + ",";
                }
                else
                {
                    Values += Value + ",";
                }

            }
            if (Names.Length > 0)
            {
                // Removes the trailing comma. With an empty Hashtable both lists stay empty,
                // giving "INSERT INTO t() VALUES()".
                Names = Names.Substring(0, Names.Length - 1);
            }
            if (Values.Length > 0)
            {
                Values = Values.Substring(0, Values.Length - 1);
            }
            // The table name is used as given, without delimiters. The result is the affected row
            // count.
            string sql = "INSERT INTO " + TableName + "(" + Names + ") VALUES(" + Values + ")";
            _debug = sql;
            return ExecuteNonQuery(sql);
        }
        public int Update(string TableName, Hashtable NameValueCollections, string wheres)
        {
            string Values = "";
            foreach (String Name in NameValueCollections.Keys)
            {
          
                object Value = NameValueCollections[Name];
                // Uses the same value mapping as Insert, with each pair written as delimited
                // name=value.
                if ((Value == null) || (Value == System.DBNull.Value))
                {
                    Values += _leftDelimiter + Name + _rightDelimiter + "= NULL,";
                }
                else if (Value.GetType() == typeof(string))
                {
                    string _VALUE = Value.ToString();

                    if (_VALUE.StartsWith("exp:"))
                    {
                        //是表达式
                        Values +=  _leftDelimiter + Name + _rightDelimiter + "=" + _VALUE.Substring(4) + ",";
                        
                    }
                    else
                    {
                        Values +=  _leftDelimiter + Name +_rightDelimiter+ "='" + ReplaceSingleQuotes(_VALUE) + "',";
                    }
                    
                }
                else if (Value.GetType() == typeof(System.DateTime))
                {
                    Values +=  _leftDelimiter + Name + _rightDelimiter + "='" + Value + "',";
                }
                else if (Value.GetType() == typeof(System.Boolean))
                {
                    Values +=  _leftDelimiter + Name + _rightDelimiter + "=" + Value + ",";
                }
                else
                {
                    Values +=  _leftDelimiter + Name + _rightDelimiter + "=" + Value + ",";

                }
                

            }
            if (Values.Length > 0)
            {
                Values = Values.Substring(0, Values.Length - 1);
            }
            string sql = "UPDATE " + TableName + " SET " + Values;
            // Only a non-empty condition adds WHERE, so an empty wheres string updates every row,
            // and a null one throws at .Length.
            if (wheres.Length > 0)
            {
                sql += " WHERE " + wheres;
            }
            _debug = sql;
            return ExecuteNonQuery(sql);
        }
        public string BytesToString(byte[] b)
        {
            // Writes two uppercase hex digits per byte after a 0x prefix: {0x0A, 0xFF} gives
            // "0x0AFF", and an empty array gives "0x".
            System.Text.StringBuilder Buffer = new System.Text.StringBuilder(b.Length * 2);
            for (int x = 0; x < b.Length; x++)
            {
                Buffer.AppendFormat("{0:X2}", b[x]);
            }
            return "0x" + Buffer.ToString();
        }
    }
}
