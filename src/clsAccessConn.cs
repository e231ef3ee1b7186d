using System;
using System.Data;
using System.Web;
using System.Data.OleDb;
namespace MiteTo
{
	/// <summary>
	/// Access数据库连接操作类
	/// </summary>
	public class clsAccessConn
	{
		/// <summary>
		/// ThreadStatic field initializers run only on the first thread; every other thread starts
		/// at the default null, which is the same value here.
		/// </summary>
		[ThreadStatic]   //每个请求线程各用自己的连接
		private static OleDbConnection connopen=null;    //创建一个连接
		[ThreadStatic]
		private static OleDbDataAdapter Adaptertable=null;   //创建Access的适配器
		[ThreadStatic]
		private static DataSet datasetjk=null;   //创建DataSet
		[ThreadStatic]
		private static OleDbCommand Commandtable=null;   //创建命令集OleDbCommand
		[ThreadStatic]
		private static OleDbDataReader Datareaderjk=null;   //创建数据读取OleDbDataReader
        /// <summary>
        /// Unlike the fields above, this is shared by all threads and must be set before any Acc
        /// method runs, since every connection is built from it.
        /// </summary>
        public static string SqlStr;  //数据连接串
           

		//过程名：function AccOpen
		//功能：打开ADO的连接
		//版本：2005-07-14
		private static void AccOpen(){
            // A connection left on this thread by an earlier call, including one that threw
            // midway, is closed and disposed here, so each call starts on a fresh connection.
            if (connopen==null)   //判断是否已经初始化
            {
                   connopen=new OleDbConnection( SqlStr );
			//实例化连接
            }else{
                 //先释放连接
				AccClose();  //关闭连接
				AccDispose();  
				//再重新实例化
				connopen = new OleDbConnection(SqlStr);
			}
			
			//判断一个连接是否已经存在
			if (connopen.State ==System.Data.ConnectionState.Closed) connopen.Open();
		}
		
		//过程名：Sub AccClose
		//功能：关闭ADO连接到数据库
		//版本：2005-07-14
		public static void AccClose(){
			// Closing an already closed connection is allowed, so this can be called at any time.
			if (connopen!=null) connopen.Close();
		} 
		
		//过程名：Sub AccDispose
		//功能：销毁ADO的连接
		//版本：2005-07-14
		public static void AccDispose(){
			if (connopen!=null){
				connopen.Dispose();
				connopen = null;
			}
		} 
		
		//过程名：Function AccNotReturn
		//功能：用于SQL不返回的操作
		//参数：SqL -- String  -- "SELECT Id, name, depart FROM biao1 ORDER BY Id DESC" 
		//版本：2005-07-14
		public static void AccNotReturn( string SQLStr){
			AccOpen();
			
			//以连接服务器和SQL语句，建立OleDbCommand对象
			OleDbCommand command = new OleDbCommand(SQLStr,connopen);
			// If the command throws, the connection stays open in connopen until the next AccOpen
			// on this thread replaces it.
			command.ExecuteNonQuery();
			// AccDispose sets connopen to null, so the AccClose after it does nothing; disposing
			// already closes the connection.
			AccDispose();
			AccClose();
		
		}
		
		//过程名：Function AccReturnDataSet
		//功能：用于SQL返回一个集
		//参数：SqL -- String  -- "SELECT Id, name, depart FROM biao1 ORDER BY Id DESC" 
		//TableName -- String -- "AccReturnDataSet"
		//版本：2005-07-14
		public static DataSet AccReturnDataSet(string SQLStr, string TableName){
			AccOpen();

			//创建OleDbDataAdapte对数据库的SQL语句的命令
			Adaptertable = new OleDbDataAdapter(SQLStr,connopen);  
			
			//创建一个数据集
			datasetjk = new DataSet();
			
			//调用Fill方法填充数据集
			Adaptertable.Fill(datasetjk,TableName);
			
			// Fill copies the rows into memory, so the returned DataSet stays usable after the
			// connection is gone.
			AccDispose();
			AccClose();
			
			//返回结果集
			return datasetjk;
		}		
		 
		//过程名：Function AccRetrunDataReader
		//功能：用于SQL返回一个集
		//参数：SqL -- String  -- "SELECT Id, name, depart FROM biao1 ORDER BY Id DESC" 
		//TableName -- String -- "AccReturnDataSet"
		//版本：2005-07-14
		public static string[,] AccRetrunDataReader(string SQLStr, string TableName){
			AccOpen();
			
			//创建OleDbDataAdapte对数据库的SQL语句的命令
			Adaptertable = new OleDbDataAdapter(SQLStr,connopen);  
			
			//创建一个数据集
			datasetjk = new DataSet();
			
			//调用Fill方法填充数据集
			Adaptertable.Fill(datasetjk,TableName);

			//设置数组 arrRetrunDataReader，输出结果
			DataTable myTab = datasetjk.Tables[TableName];
			// An empty result gives a 0 by column-count array, not null.
			string[,] arrRetrunDataReader = new string[myTab.Rows.Count,myTab.Columns.Count];

			for (int iy=0;iy<myTab.Rows.Count;iy++){
				for (int ix=0;ix<myTab.Columns.Count;ix++){
					// Every cell becomes a string; DBNull converts to an empty string.
					arrRetrunDataReader[iy,ix] = Convert.ToString(myTab.Rows[iy][ix]);
				}
			}
			//释放
			AccDispose();
			AccClose();
			return arrRetrunDataReader;
		}
		    
		//过程名：Function AccPaging
		//功能：给出SQL语句，位于第nPage页的intPageValue条数据。
		//参数：strSql String 构成的SQL语句
		//参数：intPageValue 整数 每页显示纪录数
		//参数：nPage 整数 第几页数据
		//参数：arrField 字符串 数组， 需要返回的数据库的字段。
		//返回结果：当前页数据组成的二维数组
		//版本：2004-12-28
		public static string[,] AccPaging(string strSql, 
										  int intPageValue,
										  int nPage, 
										  string[] arrField) {
			AccOpen();
			
			Commandtable = new OleDbCommand(strSql,connopen);
			Datareaderjk = Commandtable.ExecuteReader();

			// arrField lists the columns to copy, in output order; each name must exist in the
			// result or the reader indexer throws.
			int intFieldCount = arrField.Length;
			//创建一个空数组
			//最小的数据表和传入值保持不变
			if(intPageValue == 0) intPageValue = 1;
			// Zero becomes 1 for both page size and page number; negative values pass through, and
			// a negative page size makes the array allocation throw.
			if(nPage == 0) nPage = 1;
			// The array always has intPageValue rows; on a short last page the unused rows stay
			// null.
			string[,] arrRecord = new string[intPageValue ,intFieldCount];

			//读取当前页面数据
			if(nPage !=1) {
				//先略过前(nPage-1)*intPageValue记录
				for(int i=0;i<((nPage -1)*intPageValue);i++){
					// Skipping reads and discards rows, e.g. page 3 of size 10 reads 20 rows
					// first. Reads past the end return false harmlessly, and the page loop then
					// stops at once.
					Datareaderjk.Read();
				}
			}

			//读取当前页intPageValue条记录
			for(int i=0;i<intPageValue;i++) {
                    if(Datareaderjk.Read()==false){
						 break;
                   }
					 for(int j=0;j<intFieldCount ;j++){
						 arrRecord[i,j]=Convert.ToString(Datareaderjk[arrField[j]]);
					 }
			}
			//释放所有

			AccDispose();
			AccClose();
			
			return arrRecord;
		}
        //过程名：function AccPaging
        //功能：给出SQL语句，位于第nPage页的intPageValue条数据。
        //数据类型：strSql 字符串 构成的SQL语句
        //数据类型：intPageValue 整数 每页显示纪录数
        //数据类型：nPage 整数 第几页数据
        //数据类型：arrField 字符串 数组， 需要返回的数据库的字段。
        //返回结果：当前页数据组成的DataTable
        //版本：2005-07-16
        public static System.Data.DataTable AccPaging(string strSql,
                                  int intPageValue,
                                  int nPage,
                                  string[] arrField, bool bitDataTable)
        {
            AccOpen();
            //数据表格

            Commandtable = new OleDbCommand(strSql, connopen);
            Datareaderjk = Commandtable.ExecuteReader();

            //数据表结构 列的个数

            int intFieldCount = arrField.Length;

            //创建一个新的数据表对象
            DataTable dataTab = new DataTable("sqlPaging");

            for (int f = 0; f < intFieldCount; f++)
            {
                // Every column is typed as string, whatever the database type.
                dataTab.Columns.Add(arrField[f],
                                  Type.GetType("System.String"));
            }


            //最小的数据表和传入值保持不变

            if (intPageValue == 0)
            {
                intPageValue = 1;
            }

            if (nPage == 0)
            {
                nPage = 1;
            }

            //创建一个空数组
            string[,] arrRecord = new string[intPageValue , intFieldCount];


            /*
            *读数据
            */
            if (nPage != 1)
            {
                //先略过前(nPage-1) * intPageValue 纪录
                for (int i = 0; i < (nPage - 1) * intPageValue; i++)
                {
                    Datareaderjk.Read();
                }
            }

            /*
            * 读取当前页 intPageValue条纪录
            */
            for (int i = 0; i < intPageValue; i++)
            {
                //----------------判断OleDbDataReader类的实例对象是否返回真值--------------------------------
                //如不为真结束循环

                if (Datareaderjk.Read() == false)
                {
                    // Only rows actually read are added, so a short last page gives fewer than
                    // intPageValue rows, unlike the array overload.
                    break;
                }

                //创建新行
                DataRow myNewRow = dataTab.NewRow();
                //-----从OleDbDataReader类的实例对象返回业务编号赋与变量----------
                for (int j = 0; j < intFieldCount; j++)
                {
                    myNewRow[arrField[j]] = Convert.ToString(Datareaderjk[arrField[j]]);
                }

                //添加一行
                dataTab.Rows.Add(myNewRow);

            }

            //关闭数据库连接
            AccDispose();
            AccClose();

            return dataTab;
        }
	
		//过程名：function AccPagingID
		//功能：给出表名和条件，返回第nPage页intPageValue条数据的id范围子句及总记录数。
		//参数：strTabAndWhere String 表名和条件
		//参数：intPageValue 整数 每页显示纪录数
		//参数：nPage 整数 第几页数据
		//参数：TableName String 表名
		//返回结果：id范围子句 + "|" + 总记录数
		//版本：2004-12-28
		
		public static string AccPagingID(
			string strTabAndWhere, 	//表名和条件						
			int intPageValue,   	//每页显示的条数 
			int nPage,   	//第几页
			string TableName		//表名	
		)	
		{
			AccOpen();
			// strTabAndWhere follows FROM directly, so it carries the table name plus any WHERE
			// and ORDER BY. The whole Id column is loaded just to count rows and pick the page
			// bounds.
			Adaptertable = new OleDbDataAdapter("SELECT Id FROM " + strTabAndWhere,connopen);  
			datasetjk = new DataSet();
			//调用Fill方法填充数据集
			Adaptertable.Fill(datasetjk,TableName);
					//设置数组 arrRetrunDataReader，输出结果
			DataTable myTab = datasetjk.Tables[TableName];
			
			// Total row count, returned after the "|" whether or not the page has rows.
			int intRowCount = myTab.Rows.Count;  
			//总行数

			//设置当前页的值	
			if(nPage == 0) nPage = 1;
				//第一页为0
			
			string strSql ;
			// Stays empty when the page has no rows, so the result is then just "|" followed by
			// the count.
			strSql = "";
			// The page starts at row index intPageValue*(nPage-1). With 25 rows and size 10, page
			// 3 starts at 20; page 4 would start at 30 and returns no clause.
			if (intRowCount > intPageValue*(nPage-1))   //当前页有记录
			{	
				//判断总行数是否小于 intPageValue * nPage
				if((intRowCount - 1)  < (intPageValue * nPage))
				{ //小于
					// Last page, full or short: the range ends at the final row. 25 rows, size 10,
					// page 3 uses rows 20 to 24; 30 rows uses 20 to 29. Id must convert to Int32.
					int intExtreIdValue1 = Convert.ToInt32(myTab.Rows[intPageValue*(nPage-1)][0]);
					int intExtreIdValue2 = Convert.ToInt32(myTab.Rows[intRowCount - 1 ][0]);
					
					//在SQL语句中 （Id >=65）AND (id <=23)
					//不能放置（id >=23）AND (id <=65)
					//==================
					if(intExtreIdValue1 < intExtreIdValue2)
					{
						// The smaller Id goes first, so the clause is valid whether the rows were
						// sorted ascending or descending. It selects by Id value, so it matches
						// exactly the page's rows only when the source was ordered by Id.
						strSql = "(id >= " + intExtreIdValue1 + ") AND (id <= " + intExtreIdValue2 + ")";
					}
					else
					{
						strSql = "(id >= " + intExtreIdValue2 + ") AND (id <= " + intExtreIdValue1 + ")";
					}
					//=============================
				}
				else
				{ //大于

					//计算页方程：
					//第 (intPageValue*nPage -1)  个元素开始
					int intExtreIdValue1 = Convert.ToInt32(myTab.Rows[intPageValue*(nPage-1)][0]);
					// Full page followed by more rows: page 2 of size 10 uses rows 10 to 19.
					int intExtreIdValue2 = Convert.ToInt32(myTab.Rows[intPageValue*nPage-1][0]);
					
					//在SQL语句中 （Id >=65）AND (id <=23)
					//不能放置（id >=23）AND (id <=65)

					//==================
					if(intExtreIdValue1 < intExtreIdValue2)
					{
						strSql = "(id >= " + intExtreIdValue1 + ") AND (id <= " + intExtreIdValue2 + ")";
					}
					else
					{
						strSql = "(id >= " + intExtreIdValue2 + ") AND (id <= " + intExtreIdValue1 + ")";
					}
					//=============================
				}

			}

			//释放所有
			AccDispose();
			AccClose();
			//返回id范围的查询子句
			//返回所有记录数
			return (strSql + "|" + intRowCount );
		}
	}
}
