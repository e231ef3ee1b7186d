using System;
using System.Web;
namespace MiteTo
{
	/// <summary>
	/// 客户端脚本输出类
	/// </summary>
	public class clsJavaScript
	{
		//过程名：Sub Show
		//功能：向当前页面输出弹出提示框的脚本
		//参数：strMessage -- String -- 提示信息
		public static void Show(string strMessage)
		{
			HttpContext.Current.Response.Write("<script type=\"text/javascript\">alert(\"" + HttpUtility.JavaScriptStringEncode(strMessage) + "\");</script>");
		}
	}
}
