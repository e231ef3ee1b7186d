using System;
using System.IO;
using System.Xml; 
using System.Data;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.Web;
using System.Web.UI;
namespace MiteTo
{
	/// <summary>
	/// XML数据操作类
	/// </summary>
	public class clsXml
	{

		//过程名：Function XMLToDataSet
		//功能： 将XML对象直接转换成DataSet
		//参加：xmlData -- String -- XML数据
		//版本：2005-07-15
		public static DataSet XMLToDataSet(string  xmlData){
		    DataSet myDS = new DataSet();
			StringReader stream = null;
			XmlTextReader myXmlReader = null;
			try{
				stream = new StringReader(xmlData);  //实例化
				myXmlReader = new XmlTextReader(stream);
				myXmlReader.XmlResolver = null;  //不解析外部实体
				myDS.ReadXml(myXmlReader);  //从指定的XMLReader里读数据到DataSet
				myXmlReader.Close();  //关闭XmlReader的实例对象
			}
			catch(Exception E){
				// Errors are shown as a page alert, not thrown; the caller still gets the DataSet,
				// empty or partly filled.
				clsJavaScript.Show(E.Message);
			}
			return myDS;
		}
		//过程名： Function XMLFileToDataSet
		//功能：读入XML文件到DataSet中
		//参数：（xmlFile）- String - 要读入的文件路径(物理路径)
		//版本：2005-07-15
		public static DataSet XMLFileToDataSet(String xmlFile){
			StringReader stream = null;
			XmlTextReader myXmlReader= null;
			DataSet myDS = new DataSet();
			try{
				//实例化myXmlDocument类
				XmlDocument myXmlDocument = new XmlDocument();
				myXmlDocument.XmlResolver = null;  //不解析外部实体
				myXmlDocument.Load(xmlFile);   //使用XmlDocument来存储 XML 文件中的数据
				// Loading into XmlDocument first makes a malformed file fail there, before the
				// DataSet is touched.
				stream = new StringReader(myXmlDocument.InnerXml);
				myXmlReader = new XmlTextReader(stream);
				myXmlReader.XmlResolver = null;
				myDS.ReadXml(myXmlReader);  //从指定的XmlReader读数据到DataSet对象的实例
				myXmlReader.Close();

			}catch(Exception E){
				clsJavaScript.Show(E.Message);
			}
			return myDS;   //将得到的DataSet的实例作为过程的返回值
		}

		//过程名：Function DataSetToXML
		//功能：返回XML字符格式提取XML字符出来
		//参数：（xmlDS）-- DataSet -- 数据集对象
		//版本：2005-07-15
		public static string DataSetToXML(DataSet xmlDS){
			// Stays null when GetXml throws, including for a null DataSet; callers get null after
			// the alert.
			string xmlData = null;
			try{
				xmlData =xmlDS.GetXml();
			}catch(Exception E){
				clsJavaScript.Show(E.Message);
			}
			return xmlData;  //输出XML字符
		}

		//过程名：Function ConvertDataSetToXMLFile 
		//功能： 将DataSet转换为一个XML文件
		//参数：（xmlDS）-- DataSet -- 数据集对象
		//参数: (xmlFile)-- String -- 目录下名为newsCN.xml的文件
		//版 本：2005-07-15
		public static void ConvertDataSetToXMLFile(DataSet xmlDS,string  xmlFile){
			try{
				//验证XML文件头格式
				string xmlData="<?xml version=\"1.0\" encoding=\"utf-8\" ?>";
				// GetXml writes no declaration, so the utf-8 one above is prepended; it matches
				// the encoding newsFile is given.
				xmlData+= xmlDS.GetXml();
				clsFileOperations.newsFile(xmlFile,xmlData ,"utf-8");
			}catch(Exception E){
				clsJavaScript.Show(E.Message);
			}
		}

		
	}
}
