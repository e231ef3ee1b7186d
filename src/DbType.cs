/*
 * Holds one static flag shared across the application domain, true until assigned; instances hold
 * no state.
 */
using System.Data;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.Web;
using System.Web.UI;
using System.Resources;
namespace MiteTo
{
    /// <summary>
    /// 数据库类型设置(IsMsSql为true时使用MsSql,否则使用ACCESS)
    /// </summary>

    public class DbType
    {

        public static bool IsMsSql=true;
        public DbType()
        {
        }

    }
}
