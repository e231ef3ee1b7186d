using System.IO;
using System.Text;
namespace MiteTo
{
	/// <summary>
	/// 文件操作类
	/// </summary>
	public class clsFileOperations
	{
		//过程名：Sub newsFile
		//功能：创建或覆盖文件，以指定编码写入内容
		//参数：strPath -- String -- 文件物理路径
		//参数：strContent -- String -- 文件内容
		//参数：strEncoding -- String -- 编码名称，如 "utf-8"
		public static void newsFile(string strPath, string strContent, string strEncoding)
		{
			File.WriteAllText(strPath, strContent, Encoding.GetEncoding(strEncoding));
		}
	}
}
