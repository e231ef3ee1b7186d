/*
 * Runs SQL Server commands through System.Data.SqlClient using the static connection string
 * SqlStr, which callers must set before any call. Each method opens its own connection in a using
 * block, so nothing is held between calls. Most public methods catch command failures and pass the
 * message to clsJavaScript.Show instead of throwing. The stored-procedure methods let exceptions
 * reach the caller. Query sends parameters through PrepareCommand and RunProcedure through
 * BuildQueryCommand, and both replace null input values with DBNull.Value.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Collections.Generic;
namespace MiteTo
{
/// <summary>
/// SQL数据库连接操作类 (.NET SQL数据操作模块) (.cs)
/// </summary>
public class clsSqlConn
{
public static string SqlStr=null;
    #region '执行多条Update,Insert,Delete语句,返回值为多少条该语句被执行([set1],[get1])
    /// <summary>
	/// 执行多条SQL语句，实现数据库事务。 
	/// </summary>
	/// <param name="SQLStringList">多条SQL语句</param>		
    public static int ExecuteSqlTran(List<String> SQLStringList)  
    {
        int ItemNum = 0;
        using (SqlConnection conn = new SqlConnection(SqlStr))
        {
            conn.Open();
            SqlCommand cmd = new SqlCommand();
            cmd.Connection = conn;
            // All statements share one transaction. Either all commit, or on the first failure the
            // rollback undoes the earlier ones, the message is shown and 0 is returned. The
            // connection is opened before the try, so a connection failure throws instead.
            SqlTransaction tx = conn.BeginTransaction(); //启动一个本地数据库事务，
            cmd.Transaction = tx;
            try
            {
                for (int n = 0; n < SQLStringList.Count; n++)
                {
                    string strsql = SQLStringList[n];
                    // Statements whose trimmed length is 0 or 1 are skipped but still counted: for
                    // ["UPDATE ...", " ", "DELETE ..."], two statements run and 3 is returned.
                    if (strsql.Trim().Length > 1)
                    {
                        cmd.CommandText = strsql;
                        cmd.ExecuteNonQuery();
                    }
                }
                tx.Commit();
                // The result is the list size, not the number of rows affected.
                ItemNum = SQLStringList.Count;
            }
            catch (System.Exception E)
            {
                tx.Rollback();
                clsJavaScript.Show(E.Message);
                ItemNum = 0;

            }
        }
        return ItemNum;

    }
    #endregion

  /// <summary>
  /// The parameter SQLStr holds the statement, while SqlStr, differing only in case, is the static
  /// connection string used for the connection. Failures are shown and swallowed, so callers get no
  /// signal.
  /// </summary>
  public static void SQLNotReturn( string SQLStr)   
  {   
  //创建连接   
  //创建SqlConnection类的实例对象
  using (SqlConnection myConnection = new SqlConnection(SqlStr))  
  {   
  //创建执行字符串   
  using (SqlCommand myCommand = new SqlCommand(SQLStr, myConnection))
  {
  try  
  {   
  //捕获异常语句   
  ///打开连接数据库连接
  myConnection.Open(); 
  //执行ExecuteNonQuery
  myCommand.ExecuteNonQuery();
  }
   catch(Exception E)
  {
  clsJavaScript.Show(E.Message);  
  }  
  }
  }   
  }  
  //过程名：function sqlPaging
  //功能：给出SQL语句，位于第nPage页的intPageValue条数据。
  //数据类型：strSql 字符串 构成的SQL语句
  //数据类型：intPageValue 整数 每页显示纪录数
  //数据类型：nPage 整数 第几页数据
  //数据类型：arrField 字符串 数组， 需要返回的数据库的字段。
  //返回结果：当前页数据组成的DataTable
  //版本：2005-07-16
 
    public static System.Data.DataTable sqlPaging(string strSql,
                                      int intPageValue,
                                      int nPage,
                                      string[] arrField,Boolean bitDataTable) 
{   
            //数据表格
           
            DataTable dataTab = new DataTable();
            // Reads the query with a forward-only reader, skipping (nPage - 1) * intPageValue rows
            // and copying the next intPageValue rows into a string-typed table with one column per
            // arrField name. Traced: intPageValue 10 and nPage 3 skip 20 rows and return rows 21
            // to 30.
            using (SqlConnection myConnection = new SqlConnection(SqlStr))
            {   
              
                try
                {
                    //捕获异常语句
                    //打开连接数据库连接
                    myConnection.Open();
                    //声明执行字符串
                    SqlCommand myCommand = new SqlCommand(strSql, myConnection);
                    //执行ExecuteReader
                    SqlDataReader myReader = myCommand.ExecuteReader();


                    //数据表结构 列的个数

                    int intFieldCount = arrField.Length;

                    //创建一个新的数据表对象
                    dataTab = new DataTable("sqlPaging");

                    for (int f = 0; f < intFieldCount; f++)
                    {
                        dataTab.Columns.Add(arrField[f],
                                          Type.GetType("System.String"));
                    }


                    //最小的数据表和传入值保持不变
                    if (intPageValue == 0)
                    {
                        // A zero page size or page number is treated as 1. A negative nPage makes
                        // the skip count negative, so the first page is read.
                        intPageValue = 1;
                    }

                    if (nPage == 0)
                    {
                        nPage = 1;
                    }

                    //创建一个空数组
                    string[,] arrRecord = new string[intPageValue, intFieldCount];


                    /*
                    *读数据
                    */
                    if (nPage != 1)
                    {
                        //先略过前(nPage-1) * intPageValue 纪录
                        for (int i = 0; i < ((nPage - 1) * intPageValue); i++)
                        {
                            // The Read result is ignored here. Once rows run out, the first Read
                            // in the page loop returns false and the table stays empty.
                            myReader.Read();
                        }
                    }

                    /*
                    * 读取当前页 intPageValue条纪录
                    */
                    for (int i = 0; i < intPageValue; i++)
                    {
                        //----------------判断SqlDataReader类的实例对象是否返回真值--------------------------------
                        //如不为真结束循环

                        if (myReader.Read() == false)
                        {
                            break;
                        }

                        //创建新行
                        DataRow myNewRow = dataTab.NewRow();
                        //-----从SqlDataReader类的实例对象返回业务编号赋与变量----------
                        for (int j = 0; j < intFieldCount; j++)
                        {
                            // A database null becomes an empty string through Convert.ToString. A
                            // name missing from the result set throws, which the catch reports,
                            // and the rows added so far are returned.
                            myNewRow[arrField[j]] = Convert.ToString(myReader[arrField[j]]);
                        }

                        //添加一行
                        dataTab.Rows.Add(myNewRow);

                    }

                    //关闭数据库连接
                    myConnection.Close();

                }
                catch (Exception E)
                {
                    // If Open or ExecuteReader fails, the returned table is the initial unnamed
                    // one with no columns.
                    clsJavaScript.Show(E.Message);
                }
            }
            //返回值

            return dataTab;
        }
     //版本：2005-07-14
    /// <summary>
    /// 用于SQL返回一个集
    /// </summary>
    /// <param name="SQLStr">SQL语句</param>
    /// <param name="TableName">表名</param>
    /// <returns></returns>
    public static DataSet SQLReturnDataSet(string SQLStr,string TableName) 
    {
        using (SqlConnection myConnection = new SqlConnection(SqlStr))
        {

            DataSet myDataSet = new DataSet();
            // On failure the message is shown and the DataSet comes back empty or partly filled.
            try
            {
                myConnection.Open();
                SqlDataAdapter myDataAdapter = new SqlDataAdapter(SQLStr, myConnection);
                myDataAdapter.Fill(myDataSet, TableName);

            }
            catch (Exception E)
            {
                clsJavaScript.Show(E.Message);

            }
            return myDataSet;
        }
    }
    public static DataSet Query(String SQLString, params SqlParameter[] cmdParms)  
    {
      using (SqlConnection connection =new SqlConnection(SqlStr))
      {
        SqlCommand cmd = new SqlCommand();
        // PrepareCommand opens the connection outside the try, so an Open failure throws, whereas
        // a Fill failure is shown and yields an empty DataSet.
        PrepareCommand(cmd, connection, null, SQLString, cmdParms);  //初始化Comment
        SqlDataAdapter da = new SqlDataAdapter(cmd); //创建一个SqlDataAdapter
        using (da)
        {
            DataSet ds = new DataSet();//DataSet对象实例化
            try
            {
                da.Fill(ds, "ds");  //将SQL命令影响的行填充缓冲区
                // Detaches the SqlParameter objects, which can belong to only one command's
                // collection at a time, so the caller may reuse them. This step is skipped when
                // Fill fails.
                cmd.Parameters.Clear(); //清空命令的参数集
            }
            catch (System.Exception ex)
            {
                clsJavaScript.Show(ex.Message);
            }
            return ds;  //返回数据集
        }

      }
    }
    /// <summary>
    /// Prepares cmd on conn, opening conn only when it is not already open, and attaches the
    /// optional transaction and parameters.
    /// </summary>
    private static void PrepareCommand(SqlCommand cmd, SqlConnection conn, SqlTransaction trans, String cmdText, SqlParameter[] cmdParms)
    {
        if (conn.State != ConnectionState.Open)   //如果连接不是开启状态,则打开
            conn.Open();
        cmd.Connection = conn;  // SqlCommand类中指定SQL的连接
        cmd.CommandText = cmdText; // 类中指定SQL文
        if (trans != null)
            cmd.Transaction = trans;
        cmd.CommandType = CommandType.Text;//指定SQL命令类型是文本
        if (cmdParms != null)  //把SQL语句参数集存入cmd中
        {
            foreach (SqlParameter parameter in cmdParms)
            {
                // A null Value on an input or input-output parameter would leave it unsent, so
                // DBNull.Value is used to send SQL NULL; output parameters keep null. A null entry
                // in cmdParms throws here, unlike BuildQueryCommand, which skips null entries.
                if ((parameter.Direction == ParameterDirection.InputOutput ||
                    parameter.Direction == ParameterDirection.Input) &&  //如果为输入参数且参数值为Null时设置成DBNull,
                    (parameter.Value == null))
                {
                    parameter.Value = DBNull.Value;

                }
                cmd.Parameters.Add(parameter);
            }
        }
    }
    #region 公共方法  
    /// <summary>
    /// 执行存储过程,不返回结果
    /// </summary>
    /// <param name="storedProcName">存储过程名</param>
    /// <param name="parameters">存储过程参数</param>
    public static void RunProcedure(string storedProcName, IDataParameter[] parameters)
    {
        using (SqlConnection connection = new SqlConnection(SqlStr))
        {
            connection.Open();
            SqlCommand command = BuildQueryCommand(connection, storedProcName, parameters);
            command.CommandType = CommandType.StoredProcedure;
            // The returned reader is not read or kept. Disposing the connection at the end of the
            // using block closes it.
            command.ExecuteReader(CommandBehavior.CloseConnection);
        }
    }
    /// <summary>
    /// 执行存储过程
    /// </summary>
    /// <param name="storedProcName">存储过程名</param>
    /// <param name="parameters">存储过程参数</param>
    /// <param name="tableName">DataSet结果中的表名</param>
    /// <returns>DataSet</returns>
    public static DataSet RunProcedure(string storedProcName, IDataParameter[] parameters, string tableName)
    {
        // There is no catch here, so open, build or fill failures reach the caller. Fill leaves an
        // already open connection open, so the connection is closed explicitly before return.
        using (SqlConnection connection = new SqlConnection(SqlStr))
        {
            DataSet dataSet = new DataSet();
            connection.Open();
            SqlDataAdapter sqlDA = new SqlDataAdapter();
            sqlDA.SelectCommand = BuildQueryCommand(connection, storedProcName, parameters);
            sqlDA.Fill(dataSet, tableName);
            connection.Close();
            return dataSet;
        }
    }
    /// <summary>
    /// 执行存储过程
    /// </summary>
    /// <param name="storedProcName">存储过程名</param>
    /// <param name="parameters">存储过程参数</param>
    /// <param name="tableName">DataSet结果中的表名</param>
    /// <returns>DataSet</returns>
    public static DataSet RunProcedure(string storedProcName, IDataParameter[] parameters, string tableName, int Times)
    {
        using (SqlConnection connection = new SqlConnection(SqlStr))
        {
            DataSet dataSet = new DataSet();
            connection.Open();
            SqlDataAdapter sqlDA = new SqlDataAdapter();
            sqlDA.SelectCommand = BuildQueryCommand(connection, storedProcName, parameters);
            // CommandTimeout is in seconds, with 0 meaning no limit; a negative Times throws
            // ArgumentException.
            sqlDA.SelectCommand.CommandTimeout = Times;
            sqlDA.Fill(dataSet, tableName);
            connection.Close();
            return dataSet;
        }
    }
    /// <summary>
    /// 构建 SqlCommand 对象(用来返回一个结果集，而不是一个整数值)
    /// </summary>
    /// <param name="connection">数据库连接</param>
    /// <param name="storedProcName">存储过程名</param>
    /// <param name="parameters">存储过程参数</param>
    /// <returns>SqlCommand</returns>
    private static SqlCommand BuildQueryCommand(SqlConnection connection, string storedProcName, IDataParameter[] parameters)
    {
        SqlCommand command = new SqlCommand(storedProcName, connection);
        command.CommandType = CommandType.StoredProcedure;
        // Each parameter is cast to SqlParameter, so a parameter from another provider throws
        // InvalidCastException, and a null array throws. Null entries are skipped.
        foreach (SqlParameter parameter in parameters)
        {
            if (parameter != null)
            {
                // 检查未分配值的输出参数,将其分配以DBNull.Value.
                if ((parameter.Direction == ParameterDirection.InputOutput ||
                    parameter.Direction == ParameterDirection.Input) &&
                    (parameter.Value == null))
                {
                    // Uses the same null-to-DBNull rule as PrepareCommand, so unset input values
                    // are sent as SQL NULL.
                    parameter.Value = DBNull.Value;
                }
                command.Parameters.Add(parameter);
            }
        }
        return command;
    }
    #endregion
}
}
