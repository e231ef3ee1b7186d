/*
 * Static helpers that strip or reshape HTML-like markup using string splits, case-insensitive
 * IndexOf searches, or Regex.Split with caller-supplied patterns. They keep no state and never
 * call one another, so they can be chained, with a result that depends on the order of the chain.
 * Most return the input unchanged when their delimiter is absent; getAtt returns null instead.
 */
using System;
using System.Web.Security;
using System.Web.UI;
using System.Web;
using System.Text.RegularExpressions;
namespace MiteTo
{
	/// <summary>
	/// 用于过滤非法的字符
	/// </summary>
	public class clsSift
	{
		#region 过滤非法html标记
		/// <summary>
		/// Splits on '&lt;'. Pieces other than the last are rebuilt only when they contain '&gt;',
		/// with the first space-separated word of each '&gt;'-part upper-cased. The last piece is
		/// appended raw after a restored '&lt;'. The loop starts at 0, so the text before the first
		/// '&lt;' is also reprocessed if it holds '&gt;'. Traced: "a&lt;b&gt;c&lt;d&gt;e" gives
		/// "a&lt;B&gt;C&lt;d&gt;e".
		/// </summary>
		public static string siftHtml(string strString)
		{
            string str1 = strString;
            string[] strarr = str1.Split('<');
            string strhtml = "";
            strhtml += strarr[0];
            for (int i = 0; i < strarr.Length; i++)
            {
                if (i < strarr.Length - 1)
                {
                    string[] strarr1 = strarr[i].Split('>');
                    // A middle piece without '>' adds nothing, so it is dropped.
                    if (strarr1.Length >1)
                    {
                        for(int j=0;j<strarr1.Length;j++)
                        {
                            if(j==0)
                            {
                                strhtml+="<";
                            }
                            // Splits on single spaces only; tabs and newlines stay inside a word.
                            string[] strarr2=strarr1[j].Split(' ');
                            if(j<strarr1.Length-1)
                            {
                                for(int k=0;k<strarr2.Length;k++)
                                {
                                    if(k==0)
                                    {
                                        if(strarr2.Length==1)
                                        {
                                            strhtml+=strarr2[k].ToUpper();
                                        }
                                        else
                                        {
                                            strhtml =strhtml+strarr2[k].ToUpper()+" ";
                                        }
                                    }
                                    else
                                    {
                                        if(k<strarr2.Length-1)
                                        {
                                            strhtml =strhtml+strarr2[k]+" ";
                                        }
                                        else
                                        {
                                            strhtml +=strarr2[k];
                                        }
                                    }

                                }
                                strhtml +=">";
                                if(j>0)
                                {
                                    strhtml =strhtml+strarr1[j]+">";
                                }
                            }
                            else
                            {
                                for(int k=0;k<strarr2.Length;k++)
                                {
                                    if(k==0)
                                    {
                                        if(strarr2.Length==1)
                                        {
                                            strhtml +=strarr2[k].ToUpper();
                                        }
                                        else
                                        {
                                            strhtml =strhtml+strarr2[k].ToUpper()+" ";
                                        }
                                    }
                                    else
                                    {
                                        if(k<strarr2.Length-1)
                                        {
                                            strhtml =strhtml+strarr2[k]+" ";
                                        }
                                        else
                                        {
                                            strhtml +=strarr2[k];
                                        }
                                    }

                                }
                            }
                        }
                    }
                }
                else
                {
                    strhtml =strhtml+"<"+strarr[i];
                }
            }
            return strhtml;
		}
		#endregion

		#region 过滤非法script脚本
			public static string siftScript(string strstring) 
			{
				string str=""; 
                string strbad = strstring;
                // Split points are "<script" in any case followed by whitespace or '>', which the
                // lookahead leaves in the next piece. Each piece then keeps only the text after
                // its "</script>" closers, or stays whole if it has none. Traced:
                // "a<script>x</script>b" becomes "a" plus ">x</script>b", giving "ab"; an unclosed
                // "<script>x" keeps ">x".
                String[] strarry = System.Text.RegularExpressions.Regex.Split(strbad, "<SCRIPT(?=[\\s>])", RegexOptions.IgnoreCase);   
				if(strarry.Length>1) 
				{    
                    for (int i = 0;i<strarry.Length ;i++)    
					{      
                        String[] strarry2 = System.Text.RegularExpressions.Regex.Split(strarry[i], "</SCRIPT>", RegexOptions.IgnoreCase); 
						if(strarry2.Length>1)   
						{    
                            for (int j = 0;j<strarry2.Length;j++)      
							{       
								if(j!=0) str=str+strarry2[j];      
							} 
						}     
						else    
						{     
							str=str+strarry[i];    
						} 
					} 
					return str;  
				}

                return strbad;
				 
			}
		#endregion 

		#region 过滤非法TABLE标记
		//过程名：Function siftTable 
		//功能： 清掉非法的表格标记
		//参数: strstring 要清除表格标记的字符 
		//版本：2004-04-15
		public static string siftTable(string strstring) 
		{ 
			int start;   //开始 
			int end;     //尾部 
			string str=""; 
			// Four stages (table, tbody, tr, td) each delete the closing tag case-insensitively,
			// then cut opening tags by prefix from "<name" through the next '>', leaving the
			// content. A found '>' lies past the prefix, so end > 1 holds. end is -1 when none
			// follows, which ends the stage with that unclosed tag left in place.
			string strtable = Regex.Replace(strstring, "</table>", "", RegexOptions.IgnoreCase); 
			str = strtable; 
			while(strtable.ToLower().IndexOf("<table")>-1) 
			{     //清掉标记<table>    
				start=strtable.ToLower().IndexOf("<table"); 
				end=strtable.ToLower().IndexOf(">",start);    
				if(end>1)      
				{     
					strtable = strtable.Remove(start, end+1-start); 
				} 
				else
				{
					break;
				}
				str = strtable;   
			}     	   
			strtable = Regex.Replace(strtable, "</tbody>", "", RegexOptions.IgnoreCase);   
			while(strtable.ToLower().IndexOf("<tbody")>-1)     
			{     //清掉标记<tbody>    
				start=strtable.ToLower().IndexOf("<tbody"); 
				end=strtable.ToLower().IndexOf(">",start);    
				if(end>1)   
				{     
					strtable = strtable.Remove(start, end+1-start); 
				}   
				else
				{
					break;
				}
				str = strtable;  
			}   
			strtable = Regex.Replace(strtable, "</tr>", "", RegexOptions.IgnoreCase);   
			while(strtable.ToLower().IndexOf("<tr")>-1)   
			{     //清掉标记<tr>   
				start=strtable.ToLower().IndexOf("<tr");   
				end=strtable.ToLower().IndexOf(">",start);  
				if(end>1)   
				{     
					strtable = strtable.Remove(start, end+1-start);   
				}    
				else
				{
					break;
				}
				str = strtable;  
			}   
			strtable = Regex.Replace(strtable, "</td>", "", RegexOptions.IgnoreCase);      
			while(strtable.ToLower().IndexOf("<td")>-1)   
			{     //清掉标记<td>   
				start=strtable.ToLower().IndexOf("<td");   
				end=strtable.ToLower().IndexOf(">",start);     
				if(end>1)   
				{     
					strtable = strtable.Remove(start, end+1-start);    
				}    
				else
				{
					break;
				}
				str =strtable;   
			}    
			return str; 
		} 
		#endregion

		#region 过滤掉无用html标记(IMG , Object)
		/// <summary>
		/// 过滤掉非法的IMG标记(1 过滤IMG标记)
		/// </summary>
		/// <param name="strstring">待过滤的HTML字符串</param>
		/// <returns>返回已过滤的HTML字符串</returns>
		public static string siftImg(string strstring) 
		{ 
			int i; 
			int j;  
			string str="";	
			string strbad=strstring; 
			// Splits at "<img" tags; each later piece drops its text up to the first '>' and has
			// its remaining '>' restored. Traced: "a<img src=x>b>c" gives "a" and " src=x>b>c",
			// then "ab>c". A later piece with no '>' is kept whole, so an unclosed tag loses only
			// "<img".
			String[] strarry = System.Text.RegularExpressions.Regex.Split(strbad,"<IMG(?=[\\s>])",RegexOptions.IgnoreCase); 
			if(strarry.Length>1) 
			{      
				for(i=0;i<strarry.Length;i++)      
				{       
					String[] strarry2 = System.Text.RegularExpressions.Regex.Split(strarry[i],">",RegexOptions.IgnoreCase);    
					if(i>0 && strarry2.Length>1)     
					{      
						for(j=0;j<strarry2.Length;j++)       
						{        
							if(j!=0)        
							{           
								str=str+strarry2[j];	        
								if(j<strarry2.Length-1)         
								{          
									str=str+">"; 
								}     
							}      
						}     
					} 
					else 
					{      
						str=str+strarry[i];     
					}    
				} 
				return str;   
			} 
			else 
			{       
				return strbad;    
			}   
		} 		
		#endregion

		#region 过滤掉非法 <Object>标记(2 过滤Object标记)
		/// <summary>
		/// 过滤掉非法的Object标记(2 过滤Object标记)
		/// </summary>
		/// <param name="strstring">待过滤的HTML字符串</param>
		/// <returns>返回已过滤的HTML字符串</returns>
		 
		public static string siftObject(string strstring) 
		{ 
			//定义变量   
			int i; 
			int j;  
			string str=""; 
			string strbad=strstring;  
			  
			//用自定义的方案来分割字符串:   
			String[] strarry = System.Text.RegularExpressions.Regex.Split(strbad,"<Object(?=[\\s>])",RegexOptions.IgnoreCase);    
			if(strarry.Length>1)      
			{          
				for( i=0;i<strarry.Length;i++)     
				{      
					// Piece 0 is searched too. Only text after "</object>" closers survives, so
					// the block body goes with both tags, and a piece with no closer is kept
					// whole.
					String[] strarry2 = System.Text.RegularExpressions.Regex.Split(strarry[i],"</Object>",RegexOptions.IgnoreCase); 
					if(strarry2.Length>1)    
					{      
						for(j=0;j<strarry2.Length;j++)      
						{        
							if(j!=0)        
							{           
								str=str+strarry2[j];        
							}       
						}    
					} 
					else 
					{      
						str=str+strarry[i];    
					}    
				} 
				return str; 
			} 
			else 
			{       
				return strbad;    
			}   

		} 
		#endregion

		#region 过滤掉非法 <HTML>标记(3过滤HTML标记)
		/// <summary>
		/// 过滤掉非法的HTML标记(3过滤HTML标记)
		/// </summary>
		/// <param name="strstring">待过滤的HTML字符串</param>
		/// <returns>返回已过滤的HTML字符串</returns>

		public static string siftHTML(string strstring) 
		{ 
			//定义变量   
			int i; 
			int j;  
			string str=""; 
			string strbad=strstring;  
			//用自定义的方案来分割字符串:   
			String[] strarry = System.Text.RegularExpressions.Regex.Split(strbad, "<",RegexOptions.IgnoreCase);    
			if(strarry.Length > 1)      
			{          
				for(i=0; i<strarry.Length; i++)     
				{      
					// Each piece holding '>' keeps only the text after its first '>' and loses its
					// other '>' characters, piece 0 included. Traced: "a<b>c</b>d" splits into
					// "a", "b>c" and "/b>d", giving "acd".
					String[] strarry2 = System.Text.RegularExpressions.Regex.Split(strarry[i], ">",RegexOptions.IgnoreCase); 
					if(strarry2.Length>1)    
					{      
						for(j=0;j<strarry2.Length;j++)    
						{        
							if(j!=0)       
							{           
								str=str+strarry2[j];      
							}     
						}     
					} 
					else 
					{      
						str=str+strarry[i];    
					}    
				}    
				return str;   
			} 
			else 
			{       
				return strbad;   
			}   
		} 
		#endregion

		#region 过滤掉 <a>标记(4 过滤掉a标记)
		//过程名：Function siftA 
		//功能： 清掉非法的<a>标记,用于清除列表搜索中的不必要的内容
		//参数: strstring 要清除表格标记的字符 
		//版本：2005-07-08
		public static string siftA(string strstring) 
		{ 
			int start;   //开始 
			int end;     //尾部 
			string str=""; 
			// Only the exact closing forms "</a>" and "</A>" are removed.
			string strtable = strstring.Replace("</a>","").Replace("</A>",""); 

			str = strtable; 
			// Cuts any opening text starting with "<a" in any case through its next '>', so "<A
			// href=x>go</a>" becomes "go". With no '>' after it, end is -1 and the loop stops.
			while(strtable.ToLower().IndexOf("<a")>-1) 
			{     //清掉标记<a>    
				start=strtable.ToLower().IndexOf("<a"); 
				end=strtable.ToLower().IndexOf(">",start);    
				if(end>1)      
				{     
					strtable = strtable.Remove(start, end+1-start); 
				} 
				else
				{
					break;
				}
				str = strtable;   
			}     	   

			return str; 
		} 
		#endregion

		#region 过滤掉自定义的<>符号(5 过滤掉自定义的标记)
		//过程名：Function siftPublic 
		//功能： 清掉非法的< >之间标记内容,用于清除列表搜索中的不必要的内容
		//参数: strstring 要清除表格标记的字符 
		//参数: strBegin 要清除内容的起始字符
		//参数: strEnd 要清除内容的结束字符
		//版本：2005-07-19
		public static string siftPublic(string strstring,string strBegin,string strEnd) 
		{ 
			int start;   //开始 
			int end;     //尾部 
			string str=""; 
			string strtable = strstring;
			str = strtable; 
			// Repeatedly removes the first span from strBegin through the next strEnd, both
			// compared in lower case. Traced: "a[x]b[y]c" with "[" and "]" yields "abc". An end at
			// index -1, 0 or 1 stops the loop, so "[]z" comes back unchanged.
			while(strtable.ToLower().IndexOf(strBegin.ToLower())>-1) 
			{     //清掉以strBegin开头的标记    
				start=strtable.ToLower().IndexOf(strBegin.ToLower()); 
				end=strtable.ToLower().IndexOf(strEnd.ToLower(),start);    
				if(end>1)      
				{     
					strtable = strtable.Remove(start, end+strEnd.Length-start); 
				} 
				else
				{
					break;
				}
				str = strtable;   
			}     	   

			return str; 
		}
		#endregion

        #region 返回自定义的<>符号标记的内容
        //过程名：Function GetPublic 
		//功能： 返回非法的< >之间标记内容,用于清除列表搜索中的不必要的内容
		//参数: strstring 要清除表格标记的字符 
		//参数: strBegin 要清除内容的起始字符
		//参数: strEnd 要清除内容的结束字符
		//版本：2005-07-19
		public static string [] GetPublic(string strstring,string strBegin,string strEnd) 
		{ 

			// strBegin is a case-sensitive regex. Each piece after a match yields the text between
			// its first '>' and the next strEnd, or null if either is missing. Traced: "<a
			// href=x>one</a><a>two</a>" with "<a" and "</a>" gives "one" and "two"; no match gives
			// an empty array.
			Regex reg =new Regex(strBegin);
			
			string [] htmlCat =reg.Split(strstring);

			string [] Result =new string[htmlCat.Length-1];

			for(int i=1;i<htmlCat.Length;i++)
			{
				int start=htmlCat[i].ToLower().IndexOf(">");
				int end=start<0?-1:htmlCat[i].ToLower().IndexOf(strEnd.ToLower(),start);    
				if(end>-1) Result[i - 1] = htmlCat[i].Substring(start + 1, end - start - 1);
			}
			return Result; 
		}


        public static string GetStrPublic(string strstring, string strBegin, string strEnd)   
        {
                string result=strstring;

				// Returns the first span from strBegin through the next strEnd, both included and
				// compared in lower case, or the whole input if either is missing. Traced:
				// "x<b>y</b>z" with "<b>" and "</b>" gives start 1 and end 5, so length 5-1+4 = 8
				// and the result "<b>y</b>".
				int start=strstring.ToLower().IndexOf(strBegin.ToLower());  
                
				int end=start<0?-1:strstring.ToLower().IndexOf(strEnd.ToLower(),start); 
				
                if(end>-1) result = strstring.Substring(start, end - start + strEnd.Length);

				return result;

 		}
		#endregion

        #region 返回HTML字符串中某个属性

		//过程名：Function getAtt 
		//功能： 返回HTML字符串中某个属性  eg <a href="" target="_blank">超级链接</a>
		//参数:  过滤内容：legend.Text.Replace("<a ", "").Trim().Split('>')[0];
		//版本：2005-07-19
		public static string getAtt(string strstring , string strAtt) 
		{ 
			string str="";string strResult="";
			try
			{
				// strAtt is a case-sensitive regex. No match leaves one piece, and the index
				// error, like a null input, is caught and returned as null.
				str = Regex.Split(strstring, strAtt)[1];
			}
			catch
			{
				return null;
			}
			// For <a href="u.htm"> and "href", the remainder ="u.htm"> loses its =" pair and is
			// cut at the next quote, giving u.htm.
			strResult=  str.Replace("=\"", "").Trim().Split('"')[0];
			return strResult;
		} 
		#endregion


		#region clsLable 过滤指定的标记
		public static string [] clsLable(string strstring,string strBegin,string strEnd) 
		{ 
			// The slot count comes from strBegin as a case-insensitive regex, while spans are
			// found by literal IndexOf, so the two agree only when strBegin has no regex
			// metacharacters.
			int count=Regex.Split(strstring,strBegin,RegexOptions.IgnoreCase).Length;
			string [] strResult=new string[count-1];
			int start;   //开始 
			int end;     //尾部 
			string strtable = strstring;
		

			for(int i=0;i<strResult.Length;i++)
			{     //开始匹配 
				start=strtable.ToLower().IndexOf(strBegin.ToLower()); 
				if(start>-1)
				{
					end=strtable.ToLower().IndexOf(strEnd.ToLower(),start);
					if(end>1)      
					{     
						strResult[i]=strtable.Substring(start,end+strEnd.Length-start);
						// Removing each copied span lets the next IndexOf reach the following
						// occurrence. Traced: "a<b>1</b>c<b>2</b>" gives "<b>1</b>", then
						// "<b>2</b>". A slot stays null if no strEnd follows.
						strtable = strtable.Remove(start, end + strEnd.Length - start);
					}      	   

				}
			} 
			return strResult; 
		} 

		#endregion
    }
}
