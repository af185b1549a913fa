/*
 * Static helpers for the web controls: text and markup cleanup, file and URL reading, path
 * resolution under ASP.NET, CRC checksums, password-based TripleDES encryption, and editing XML
 * trees whose elements are addressed by an "id" attribute. Most path and file helpers call
 * HttpContext.Current, so they work only while a request is being served. The id-based XML methods
 * all locate nodes through XmlGetNode, which walks the document in order with an XmlNodeReader.
 * Encrypt and Decrypt share one static cipher instance and reset its key and IV on every call, so
 * each result depends only on its arguments.
 */
using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Xml;
using System.Text;
using System.Text.RegularExpressions;
using System.Reflection;
using System.Security.Cryptography;
using System.Web;
using System.Web.UI;
using System.Drawing;

namespace SyleTo.WebControls
{
	internal class Util
	{
		// ********************************************
		//$$ CONSTANTS
		// ********************************************

		// This constanth define a timout for URL operation like get file from URL
		private const int URLOperationsTimeout = 5000;

		// ********************************************
		//$$ VARIABLES
		// ********************************************

		//myCryptService to encryprion
		private static SymmetricAlgorithm myCryptService =new TripleDESCryptoServiceProvider();  


		// ********************************************
		//$$ METHODS
		// ********************************************

		internal static string ClearTemplateCode(string TemplateCode)
		{
			// Null or empty input is returned unchanged. The steps run in order, and the result
			// has no CR, LF or tab left, so it is one line. Multiline makes ^ match after each
			// line break, which drops indentation of two or more whitespace characters. Trace: "
			// <b>\r\n\t<i>" loses its leading spaces, the single tab is too short for the first
			// pattern, and the later steps strip \r, \n and \t, giving "<b><i>".
			string tempLoadedText = TemplateCode;
			if (tempLoadedText !=null && tempLoadedText != string.Empty)
			{
				// Cleanup reduntunded spaces
				tempLoadedText = Regex.Replace(tempLoadedText, @"^\s{2,}", "", RegexOptions.Multiline);
				// Cleanup comments
				tempLoadedText = Regex.Replace(tempLoadedText, @"(<!--)([^>]|([^-]>))*-->", "");
				// Replace \r[white_symbol]\n to \r\n
				tempLoadedText = Regex.Replace(tempLoadedText, @"\r[\s]*\n", "\r\n");
				// Remove separate \r
				tempLoadedText = Regex.Replace(tempLoadedText, @"\r", "");
				// Remove separate \n
				tempLoadedText = Regex.Replace(tempLoadedText, @"\n", "");
				// Remove separate \t
				tempLoadedText = Regex.Replace(tempLoadedText, "\t", "");
			}
			return tempLoadedText;
		}


		/// <summary>
		/// If the path already names an existing file it is returned as is. Otherwise the
		/// app-relative part of Path is retried under each ancestor directory of the current
		/// request, from the top down. For example, with the app root mapping to C:\site\ and the
		/// request directory to C:\site\a\b, it tries C:\site\a\ and then C:\site\a\b\ followed by
		/// the relative part. The first combination that exists wins.
		/// </summary>
		internal static string CorrectDosPath(string Path)
		{
			string temp = Path;
			// Check on DOS
			if (System.IO.File.Exists(temp))
			{
				return temp;
			}

			// Correcting path for DOS
			string appPath = HttpContext.Current.Request.MapPath("~");
			string curPath = HttpContext.Current.Request.MapPath(".");
			string curDosPath  = curPath.Replace(appPath, "");
			string reqDosPath = Path.Replace(appPath, "");

			string[] ArrPath = curDosPath.Split('\\');

			string curPath2Test = appPath;
			for (int i = 0; i < ArrPath.Length; i++)
			{
				curPath2Test += ArrPath[i] + "\\";
				if (System.IO.File.Exists(curPath2Test + reqDosPath))
				{
					temp = curPath2Test + reqDosPath;
					break;
				}
			}

			// If no combination exists, the caller gets the original input back, never null.
			if (!System.IO.File.Exists(temp))
			{
				temp = Path;
			}

			return temp;
		}


		internal static void CreateTextFile(string Text, string Path)
		{
			StreamWriter s;
			// File.CreateText writes UTF-8 and replaces any existing file at Path.
			s = System.IO.File.CreateText(Path);
			s.Write(Text);
			s.Close();

		}


		/// <summary>
		/// Data must not be null. Only "\r\n" pairs are removed here, so a lone \n survives, unlike
		/// in ClearTemplateCode.
		/// </summary>
		internal static void DataCleanUp(ref string Data)
		{
			string tempData = Data.Trim();
			string regexString = @"(<!--)([^>]|([^-]>))*-->";
			tempData = Regex.Replace(tempData, regexString, "");
			regexString = @"\r[\s]*\n";
			tempData = Regex.Replace(tempData, regexString, "\r\n");
			regexString = "\r\n";
			tempData = Regex.Replace(tempData, regexString, "");
			regexString = "\t";
			tempData = Regex.Replace(tempData, regexString, "");
			// The second replace undoes double escaping. "a &amp; b & c" becomes "a &amp;amp; b
			// &amp; c" after the first replace, and "a &amp; b &amp; c" after the second, so text
			// that was already escaped stays escaped only once.
			regexString = @"&";
			tempData = Regex.Replace(tempData, regexString, "&amp;");
			regexString = @"&amp;amp;";
			tempData = Regex.Replace(tempData, regexString, "&amp;");
			Data = tempData;
		}


		/// <summary>
		/// Reverses EncodeValue token by token. Any &lt;br&gt; variant comes back as "&lt;BR&gt;",
		/// so the round trip does not keep the original tag text. Text that already held a token
		/// such as "%FA0" before encoding also decodes to the replaced character.
		/// </summary>
		internal static string DecodeValue(string txt)
		{
			string txtDecoded = "";
			txtDecoded = txt;
			txtDecoded = txtDecoded.Replace("%FA0", ";");
			txtDecoded = txtDecoded.Replace("%FB0", "'");
			txtDecoded = txtDecoded.Replace("%FD0", "\\");
			txtDecoded = txtDecoded.Replace("%FE0", "\"");
			txtDecoded = txtDecoded.Replace("%FG0", "=");
			txtDecoded = txtDecoded.Replace("%FH0", ",");
			txtDecoded = txtDecoded.Replace("%FFFBR", "<BR>");

			return txtDecoded;
		}


		/// <summary>
		/// Swaps the six characters ; ' \ " = , and any br tag for %F tokens. Example: "a=b;&lt;br
		/// /&gt;" becomes "a%FG0b%FA0%FFFBR". The two tag patterns are case-sensitive, so a
		/// mixed-case tag such as "&lt;Br&gt;" is left as it is.
		/// </summary>
		internal static string EncodeValue(string txt)
		{
			string txtEncoded = "";
			txtEncoded = txt;
			txtEncoded = txtEncoded.Replace(";", "%FA0");
			txtEncoded = txtEncoded.Replace("'", "%FB0");
			txtEncoded = txtEncoded.Replace("\\", "%FD0");
			txtEncoded = txtEncoded.Replace("\"", "%FE0");
			txtEncoded = txtEncoded.Replace("=", "%FG0");
			txtEncoded = txtEncoded.Replace(",", "%FH0");
			txtEncoded = Regex.Replace(txtEncoded, @"<br[^>]*>", "%FFFBR");
			txtEncoded = Regex.Replace(txtEncoded, @"<BR[^>]*>", "%FFFBR");

			return txtEncoded;
		}


		/// <summary>
		/// Depth-first search of the control tree. Root itself is never tested, only its
		/// descendants.
		/// </summary>
		internal static Object FindScriptManager(Control _Parent)
		{
			if (_Parent == null)
			{
				return null;
			}

			try
			{
				// Reading Controls can throw for some controls. Any exception here ends the search
				// on this branch with null.
				if (_Parent.Controls == null)
				{
					return null;
				}
			}
			catch
			{
				return null;
			}

			bool isScriptManager;
			Type t;
			Object savedObject;

			foreach(Control child in _Parent.Controls )
			{
				isScriptManager = false;

				// Comparing the full type name at every level of the inheritance chain finds
				// subclasses of ScriptManager as well. It also needs no compile-time reference to
				// that type.
				for(t = child.GetType(); t != null; t = t.BaseType)
				{
					if (t.FullName.Equals("System.Web.UI.ScriptManager"))
					{
						isScriptManager = true;
						break;
					}
				}

				if (isScriptManager)
				{
					return child;
				}

				savedObject = FindScriptManager(child);
				if (savedObject != null)
				{
					return savedObject;
				}
			}
			

			return null;
		}


		/// <summary>
		/// Depth-first search that tests Root itself first and compares IDs exactly, with case.
		/// Unlike Control.FindControl, it ignores naming containers. Any exception, including a
		/// null Root, yields null.
		/// </summary>
		internal static System.Web.UI.Control FindControl (System.Web.UI.Control Root, string Id)
		{
			try
			{
				if (Root.ID == Id)
				{
					return Root;
				}

				System.Web.UI.Control tempControl;
				foreach (System.Web.UI.Control child in Root.Controls) 
				{
					tempControl = FindControl(child,Id);
					if (tempControl != null)
					{
						return tempControl;
					}
				}
			}
			catch
			{
				return null;
			}
			return null;
		}



		internal static void FormatToStyle (ref string String)
		{
			string delimitedData1 = "\r\n<style type=\"text/css\">\r\n";
			string delimitedData2 = "\r\n</style>\r\n";
			String = delimitedData1 + String + delimitedData2;
		}


		internal static void FormatToJavaScript (ref string String)
		{
			// The body goes inside HTML comment markers within the script element, and the closing
			// marker is prefixed with "//" so the script engine treats it as a comment.
			string delimitedData1 = "\r\n<script type=\"text/javascript\">\r\n<!--\r\n";
			string delimitedData2 = "\r\n// -->\r\n</script>\r\n";
			String = delimitedData1 + String + delimitedData2;
		}


		/// <summary>
		/// Tries Prefix1, Prefix2 and so on, and returns the first value that no element anywhere
		/// in the document uses as its id. For example, if "n1" and "n2" exist, the result is "n3".
		/// </summary>
		internal static string GenerateNodeID(ref XmlDocument _XMLData, string Prefix)
		{
			//$ Return the unique node id
			string p = "";
			XmlNode n = null;
			for (int i = 1; i < 100000; i++)
			{
				p = Prefix + i.ToString();
				n = _XMLData.SelectSingleNode("//*[@id='" + p + "']");
				if (n == null)
				{
					break;
				}
			}
			// n is still non-null only when all 99999 candidates were taken.
			if (n != null)
			{
				throw new Exception(new MessageCollection().GetMessageText("ER:CM042"));
			}

			return p;
		}


		internal static string GetApplPath()
		{
			string ApplPath = "";
			// CodeBase is a file URI, so it goes through Uri.LocalPath to get a plain directory
			// path.
			ApplPath = System.IO.Path.GetDirectoryName(new Uri(Assembly.GetExecutingAssembly().CodeBase).LocalPath);
			return ApplPath;
		}


		/// <summary>
		/// Tries three places in turn: the assembly's directory, the same path with a "\\" prefix
		/// (UNC form), and finally a search that climbs from the current request directory for a
		/// bin folder holding this assembly's dll.
		/// </summary>
		internal static string GetBinPath()
		{
			string BinPath		= "";
			byte Level			= 0;	
			string ConfigFile	= "";	
			string SavedPath	= "";

			BinPath = GetApplPath();
			if (System.IO.Directory.Exists( BinPath ))
			{
				SavedPath = BinPath;
			}
			else
			{
				BinPath = "\\\\" + BinPath;
				if (System.IO.Directory.Exists( BinPath ))
				{
					SavedPath = BinPath;
				}
				else
				{
					BinPath = HttpContext.Current.Request.MapPath(".");
					ConfigFile = System.Reflection.Assembly.GetExecutingAssembly().GetName().Name + ".dll";

					for (int i = 0; i < 250; i++)
					{
						if (System.IO.Directory.Exists(BinPath + "\\bin"))
						{
							if (System.IO.File.Exists(BinPath + "\\bin\\" + ConfigFile))
							{
								SavedPath = BinPath + "\\bin";
								break;
							}
						}

						// Drops the last path segment. Once no backslash is left, LastIndexOf
						// returns -1 and Substring throws.
						BinPath = BinPath.Substring(0, BinPath.LastIndexOf("\\"));
						Level++;

						// Level climbs by one on each failed iteration and reaches 250 on the last
						// one, so this branch either finds the bin folder or throws. It never
						// returns an empty path.
						if (Level >= 250)
						{
							throw new Exception("Unable to define the bin path!");
						}
					}
				}
			}

			return SavedPath;
		}


		/// <summary>
		/// Table-driven CRC-16 with polynomial 0x1021, start value 0xFFFF and no reflection (the
		/// CCITT-FALSE variant). For "123456789" it gives 29B1. Characters outside ASCII become '?'
		/// before hashing, so different strings can share a checksum.
		/// </summary>
		internal static string GetCRC16(string String)
		{
			//$ Return CRC16 of the String. {<---}
			string rv;
			int i, j;
			ulong Reg, Check;
			ulong[] crcTable = new ulong[256];

			byte[] Data = Encoding.ASCII.GetBytes( String );

			// The table is rebuilt on every call. Each entry is the remainder of the index byte
			// shifted into the high half of a 16-bit register and divided by the polynomial over
			// eight shifts.
			for (i = 0; i < 256; i++ )
			{
				Reg = (ulong)i;
				Reg = Reg << 8;
				for (j = 0; j < 8; j++ )
				{
					Check = Reg & 0x8000;
					Reg = Reg <<1;
					if (Check != 0) 
					{
						Reg = Reg ^ 0x1021;
					}
				}
				Reg = Reg & 0xFFFF; 
				crcTable[i] = Reg;
			}  

			Reg = 0xFFFF; 

			for (i = 0; i < Data.Length; i++)
			{
				// Reg is a ulong and keeps growing past 16 bits. Only bits 8 to 15 feed the table
				// index, and the mask after the loop keeps the low 16 bits.
				Reg = (Reg << 8) ^ crcTable[(( Reg >> 8) & 0xFF) ^ Data[i]];
			}
			Reg = Reg & 0xFFFF;
			// The "X" format drops leading zeros, so 0x0ABC is returned as "ABC", not "0ABC".
			rv = Reg.ToString("X");

			return rv;
		}


		internal static string GetCRC32(string String)
		{
			//$ Return CRC32 of the String. {<---}
			string rv = "";
			CRC32 c = new CRC32();
			byte[] DataInBytes= Encoding.ASCII.GetBytes( String );
			byte[] hash = c.ComputeHash(DataInBytes);
			StringBuilder hashResultString = new StringBuilder(hash.Length*2 + hash.Length/8);
			string s;

			// BitConverter.ToString on a single byte yields two uppercase hex digits with no dash,
			// so the bytes are joined in the order ComputeHash returns them.
			for (int hc = 0; hc < hash.Length; hc++)
			{
				s = BitConverter.ToString(hash,hc,1);
				hashResultString.Append(s);
			}

			rv = hashResultString.ToString().TrimEnd(' ');
			return rv;
		}


		/// <summary>
		/// Reads the text as month/day/year, split on '/'. Null or blank input gives
		/// DateTime.MinValue. Fewer than three parts, non-numeric parts or an impossible date
		/// throw, and any parts after the third are ignored.
		/// </summary>
		internal static DateTime GetDateFromString(string strDateTime)
		{
			//$ Retutn Date and Time [DateTime object]
			DateTime dt = DateTime.MinValue;
			if (strDateTime != null)
			{
				if (strDateTime.Trim() != "")
				{
					string[] str = strDateTime.Split('/');
					if (str.Length < 3)
					{
						throw new Exception("Wrong DateTime string.");
					}
					int month = int.Parse( str[0] );
					int day = int.Parse( str[1] );
					int year = int.Parse( str[2] );
					dt = new DateTime(year, month, day);
				}
			}

			return dt;
		}


		internal static void GetImageSize(string URL, out int Width, out int Height)
		{
			// These defaults are replaced on success. If loading fails, the exception reaches the
			// caller.
			Width = 16;
			Height = 16;

			System.Drawing.Image img = null;

			// Absolute http(s) URLs are fetched with the 5000 ms timeout. Anything else is treated
			// as a virtual path and mapped against the current request.
			if (URL.ToLower().IndexOf("http://") == 0 || URL.ToLower().IndexOf("https://") == 0)
			{
				WebRequest myWebRequest = WebRequest.Create(URL);
				myWebRequest.Timeout = URLOperationsTimeout;
				Stream myWebStream = myWebRequest.GetResponse().GetResponseStream();
				img = System.Drawing.Image.FromStream(myWebStream);
				myWebStream.Close();
			}
			else
			{
				Stream fsImage = new FileStream(HttpContext.Current.Request.MapPath(URL), FileMode.Open,FileAccess.Read, FileShare.Read);
				img = System.Drawing.Image.FromStream(fsImage);
				fsImage.Close();
			}

			Width = img.Width;
			Height = img.Height;
			img.Dispose();
		}


		/// <summary>
		/// Inserts "Active" before the extension: "menu.gif" becomes "menuActive.gif". A name
		/// without a dot, such as "menu", becomes "menuActive." with a trailing dot.
		/// </summary>
		internal static string GetFileAsActive(string FileWithExtention)
		{
			string fileName = "";
			if (FileWithExtention == null) FileWithExtention = "";
			FileWithExtention = FileWithExtention.Trim();
			if		(FileWithExtention == "")	return "";
			fileName = Util.GetFileName(FileWithExtention) + "Active." + Util.GetFileExtention(FileWithExtention);
			return fileName;
		}

		internal static string GetFileName(string FileWithExtention)
		{
			string fileName = "";
			if (FileWithExtention == null) FileWithExtention = "";
			FileWithExtention = FileWithExtention.Trim();
			if		(FileWithExtention == "")	return "";

			// The split is at the last dot, so "a.b.c" yields "a.b", and ".cfg" yields an empty
			// name.
			int fileExtentionMarkPos = FileWithExtention.LastIndexOf(".");
			if (fileExtentionMarkPos > -1)
				fileName = FileWithExtention.Substring(0, fileExtentionMarkPos);
			else
				fileName = FileWithExtention;
			return fileName;
		}

		internal static string GetFileExtention(string FileWithExtention)
		{
			string fileExtention = "";
			if (FileWithExtention == null) FileWithExtention = "";
			FileWithExtention = FileWithExtention.Trim();
			if		(FileWithExtention == "")	return "";

			// The split is at the last dot, so "a.b.c" yields "c". A name without a dot yields "".
			int fileExtentionMarkPos = FileWithExtention.LastIndexOf(".");
			if (fileExtentionMarkPos > -1)
				fileExtention = FileWithExtention.Substring(fileExtentionMarkPos+1);
			else
				fileExtention = "";
			return fileExtention;
		}
		

		/// <summary>
		/// Turns a path into an app-rooted "~/" form. For example, if the app root maps to C:\site\
		/// and the file to C:\site\img\a.gif, the steps give "\img\a.gif", then "/img/a.gif", then
		/// "~/img/a.gif".
		/// </summary>
		internal static string GetRootPath(string Path)
		{
			string RealPath = Path;
			string relativePath = "";
			string mappedPath = System.Web.HttpContext.Current.Server.MapPath(RealPath);
			string appPath = System.Web.HttpContext.Current.Request.MapPath("~");
	
			string dosPath = Util.CorrectDosPath(mappedPath);
			relativePath = dosPath.Replace(appPath,@"\");
			string relativeUrl = relativePath.Replace(@"\", "/");
			// If the mapped path lies outside the application folder, the replace changes nothing
			// and the drive letter comes first, so the input is returned unchanged. An empty
			// relativeUrl would make Substring throw.
			if (relativeUrl.Substring(0,1) == "/")
			{
				RealPath = "~" + relativeUrl;
			}

			return RealPath;
		}


		internal static string GetStringCRC(string Data, string Prefix)
		{
			string tempString="";
			// The prefix, "z" by default, is always prepended to the CRC32 hex.
			if(Prefix == "" || Prefix == null) Prefix = "z";
			tempString = GetCRC32(Data);
			tempString = Prefix + tempString;

			return tempString; 
		}


		internal static string GetStringCRC16(string Data, string PrefixOnDemand)
		{
			string tempString="";
			if(PrefixOnDemand == "" || PrefixOnDemand == null) PrefixOnDemand = "z";
			tempString = GetCRC16(Data);
			// The prefix is added only when the hex starts with a digit, so "29B1" becomes "z29B1"
			// while "ABC" is returned as is.
			if (tempString!="" && Regex.IsMatch(tempString, @"^[0-9]"))
			{
				tempString = PrefixOnDemand + tempString;
			}

			return tempString; 
		}


		/// <summary>
		/// The caller owns the returned stream and must close it.
		/// </summary>
		internal static Stream GetStreamFromURL(string URL, int Timeout)
		{
			WebRequest myWebRequest;
			Stream myWebStream = null;
			myWebRequest = WebRequest.Create(URL);
			myWebRequest.Timeout = Timeout;

			myWebStream = myWebRequest.GetResponse().GetResponseStream();

			return myWebStream;

		}


		internal static string GetTextFileFromURL(string FileURL)
		{
			// Uses the class-wide 5000 ms timeout.
			return GetTextFileFromURL(FileURL, URLOperationsTimeout);
		}

		internal static string GetTextFileFromURL(string FileURL, int Timeout)
		{
			//$ Read file from URL or relative path and return it as string.
			string rv = "";
			if (FileURL.ToLower().IndexOf("http://") == 0 || FileURL.ToLower().IndexOf("https://") == 0)
			{
				Stream receiveStream;
				receiveStream = GetStreamFromURL(FileURL, Timeout);
				StreamReader readStream = new StreamReader(receiveStream);
				rv = readStream.ReadToEnd();
				readStream.Close();
				return rv;
			}
			else
			{
				// Non-URL input is mapped against the current request and then passed through
				// CorrectDosPath, so a file can also be found in a parent folder of the request
				// directory.
				string fileName = System.Web.HttpContext.Current.Request.MapPath(FileURL);
				fileName = CorrectDosPath(fileName);
				rv = ReadFromTextFile(fileName);
				return rv;
			}
		}


		internal static bool IsFileExists(string FileURL)
		{
			//$ Check file on UTL or relative path.
			bool rv = false;

			// For http(s) URLs, a full request must succeed within 5000 ms. Any failure, including
			// an HTTP error status, reads as false.
			if (FileURL.ToLower().IndexOf("http://") == 0 || FileURL.ToLower().IndexOf("https://") == 0)
			{
				rv = URLIsActive(FileURL);
				return rv;
			}
			else
			{
				string fileName = System.Web.HttpContext.Current.Request.MapPath(FileURL);
				fileName = CorrectDosPath(fileName);
				rv = System.IO.File.Exists(fileName);
				return rv;
			}
		}


		/// <summary>
		/// Runs the stylesheet against a document that holds only an empty &lt;root/&gt; element,
		/// so the output depends only on the stylesheet. XSLCode must still be well-formed XML, or
		/// LoadXml throws.
		/// </summary>
		internal static string ParseXSLCode(string XSLCode)
		{
			//$ this method parse XSL code. 
			//$
			//$ This method appied when XSLCode did not have root node 
			//$ (like not valid XML). To arrange this, we have to create
			//$ virtual XML document. 
			string rv = "";
			XmlDocument myXml = new XmlDocument();
			XmlDocument myXsl = new XmlDocument();
			XmlInit(ref myXml, "root");
			myXsl.LoadXml( XSLCode );
			rv = XMLplusXSLtoHTML(myXml, myXsl);
			return rv;
		}


		internal static string ReadFromTextFile(string Path)
		{
			string r = "";
			// FileShare.Read lets other readers open the file at the same time but blocks writers
			// until it is closed.
			FileStream f = new FileStream(Path,FileMode.Open,FileAccess.Read, 
				FileShare.Read);
			StreamReader sr = new StreamReader(f);
			r = sr.ReadToEnd();  // it could be a problem if file is huge
			sr.Close();
			f.Close();
			return r;
		}


		/// <summary>
		/// Null or empty input gives "". Only outer whitespace and every CR, LF and tab are
		/// removed; inner spaces and comments stay, unlike in ClearTemplateCode.
		/// </summary>
		internal static string RemoveEscapeSymbols(string Text)
		{
			string text = Text;
			if (text != null && text != String.Empty)
			{
				text = text.Trim();
				text = text.Replace("\r", "").Replace("\n", "").Replace("\t", "");
			}
			else
			{
				text = "";
			}
			
			return text;
		}


		internal static void SetXSLVariable(XmlDocument XSLDocument, string VarName, string VarValue)
		{
			//$ Set VARIABLE by name in the XSL transformation
			XmlNodeList MyXNList = XSLDocument.GetElementsByTagName("xsl:variable");
			// GetElementsByTagName matches the qualified name, so variables written with another
			// namespace prefix are not found. Only the first variable with a matching name is
			// changed, and setting InnerText replaces its whole content. Every xsl:variable
			// checked before the match must have a name attribute, or GetNamedItem returns null
			// and the access throws.
			for (int i=0; i<MyXNList.Count; i++)
			{
				if (MyXNList[i].Attributes.GetNamedItem("name").Value == VarName)
				{
					MyXNList[i].InnerText = VarValue;	
					break;
				}
			}
		}


		/// <summary>
		/// Unlike DataCleanUp, line breaks are kept; only CR-whitespace-LF runs are shortened to
		/// CRLF.
		/// </summary>
		internal static void StyleCleanUp(ref string StyleData, string _ApplicationPath)
		{
			string tempData = StyleData;
			string regexString = @"(/\*)([^/]|([^\*]/))*\*/"; // there are not nesting /* at all !!!
			tempData = Regex.Replace(tempData, regexString, "");
			regexString = @"\r[\s]*\n";
			tempData = Regex.Replace(tempData, regexString, "\r\n");
			regexString = "\t";
			tempData = Regex.Replace(tempData, regexString, "");
			// Every "~" is replaced, not just the ones that start a URL. With _ApplicationPath
			// "/app", "url(~/img/a.gif)" becomes "url(/app/img/a.gif)".
			regexString = "~";
			tempData = Regex.Replace(tempData, regexString, _ApplicationPath);
			StyleData = tempData;
		}


		private static bool URLIsActive(string URL)
		{
			//$ Check URL

			string FileName = "";
			if (URL.ToLower().IndexOf("http://") == 0 || URL.ToLower().IndexOf("https://") == 0)
			{
				try
				{
					HttpWebRequest request = (HttpWebRequest)WebRequest.Create(URL);
					request.Timeout = URLOperationsTimeout;
					request.GetResponse().Close();
					return true;
				}
				catch
				{
					return false;
				}
			}
			else
			{
				FileName = System.Web.HttpContext.Current.Request.MapPath(URL);
				// For local paths, a trailing "/" means the target must be an existing directory;
				// otherwise it must be an existing file.
				if (URL.LastIndexOf("/") != URL.Length - 1 && System.IO.File.Exists(FileName) )
				{
					return true;
				}
				if (URL.LastIndexOf("/") == URL.Length - 1 && System.IO.Directory.Exists(FileName) )
				{
					return true;
				}
				return false;
			}
		}


		internal static string UrlEncodeSpecial(string String)
		{
			string rv = "";
			if (String == null || String == "")
			{
				return rv;
			}

			rv = String;
			// Only the apostrophe and the asterisk are percent-encoded; every other character
			// passes through untouched.
			rv = rv.Replace("'", "%27");
			rv = rv.Replace("*", "%2A");

			return rv;
		}


		internal static string Decrypt(string Source ,string Password)
		{
			// Mirrors Encrypt: Base64 text in, key and IV rebuilt from Password and the cipher's
			// IV length, UTF-8 text out. A wrong password usually fails on the padding check with
			// a CryptographicException.
			byte[] DecodeBytes = Convert.FromBase64String(Source);
			MemoryStream BufferString = new MemoryStream(DecodeBytes,0,DecodeBytes.Length);
			myCryptService.Key = FormatKey(Password);
			// Key and IV are set before CreateDecryptor, which reads the current values. This
			// order matters because the cipher object is shared with Encrypt.
			myCryptService.IV = FormatV(myCryptService.IV.Length);
			CryptoStream DecryptedStream = new CryptoStream(BufferString, myCryptService.CreateDecryptor(), CryptoStreamMode.Read);
			StreamReader sr= new StreamReader(DecryptedStream);
			return sr.ReadToEnd();
		}

		internal static string Encrypt(string Source, string Password)
		{
			byte[] bytIn = System.Text.Encoding.UTF8.GetBytes(Source);
			MemoryStream ms = new MemoryStream();
			myCryptService.Key = FormatKey(Password);
			myCryptService.IV = FormatV(myCryptService.IV.Length);
			CryptoStream cs = new CryptoStream(ms, myCryptService.CreateEncryptor(), CryptoStreamMode.Write);
			cs.Write(bytIn, 0, bytIn.Length);
			// FlushFinalBlock writes the padded last block. Without it the ciphertext would be cut
			// short and Decrypt would fail.
			cs.FlushFinalBlock();
			// GetBuffer can return more bytes than were written, so only ms.Length bytes are
			// encoded.
			return Convert.ToBase64String(ms.GetBuffer(), 0, (int)ms.Length);
		}

		/// <summary>
		/// Builds the IV from a fixed ASCII prefix, cut or space-padded to ivLength. For TripleDES
		/// the block is 8 bytes, so the first 8 characters are used.
		/// </summary>
		private static byte[] FormatV(int ivLength)
		{
			//$ Private routine for the IV string formatting.
			string prefix = "ajcdr634298wjvnw628rwejfw2w";
			byte[] rv;
			if (prefix.Length > ivLength)
			{
				rv =Encoding.ASCII.GetBytes(prefix.Substring(0, ivLength));
				return rv;
			}
			else
			{
				rv =Encoding.ASCII.GetBytes(prefix.PadRight(ivLength));
				return rv;
			}
		}
		

		/// <summary>
		/// Picks the smallest legal key size that holds the password's characters, then truncates
		/// or space-pads the password to that many bytes. For TripleDES the legal sizes are 128 to
		/// 192 bits in steps of 64. A 10-character password (80 bits) yields 16 bytes, a
		/// 20-character one (160 bits) yields 24, and a 30-character one is cut to 24. Characters
		/// outside ASCII become '?'.
		/// </summary>
		private static byte[] FormatKey(string Key)
		{
			//$ Private routine for the Key string formatting.
			if (myCryptService.LegalKeySizes.Length > 0) 
			{
				int lessSize = myCryptService.LegalKeySizes[0].MinSize;
				while(Key.Length*8 > lessSize && myCryptService.LegalKeySizes[0].SkipSize > 0 && lessSize < myCryptService.LegalKeySizes[0].MaxSize)
				{
					lessSize += myCryptService.LegalKeySizes[0].SkipSize;
				}
				if (Key.Length > lessSize/8)
				{
					return System.Text.Encoding.ASCII.GetBytes(Key.Substring(0, lessSize/8));
				}
				else
				{
					return System.Text.Encoding.ASCII.GetBytes(Key.PadRight(lessSize/8,' '));
				}
			}
			else
			{
				return System.Text.Encoding.ASCII.GetBytes(Key);
			}
		}


		/// <summary>
		/// Appends a new element, carrying the given id and an optional title, as the last child of
		/// the document element. When ParentID is not empty, it goes under the element with that id
		/// instead. A null ParentID is not treated like "", so the lookup finds nothing and throws.
		/// NewID is not checked for uniqueness here; see GenerateNodeID and XmlCheckDuplicatedIDs.
		/// </summary>
		internal static void XmlAddNode(ref XmlDocument _XMLData, string Name, string NewID, string Title, string ParentID)
		{
			MessageCollection msgC = new MessageCollection();

			if (_XMLData == null)
			{
				throw new Exception(msgC.GetMessageText("ER:CM031"));
			}
			XmlNode rootNode = _XMLData.DocumentElement;
			if (rootNode == null)
			{
				throw new Exception(msgC.GetMessageText("ER:CM032"));
			}

			if (ParentID != "")
			{
				rootNode = XmlGetNode(ref _XMLData, ParentID);
				if (rootNode == null)
				{
					throw new Exception(msgC.GetMessageText("ER:CM033", ParentID));
				}
			}

			XmlElement NewNode = _XMLData.CreateElement(Name);
			XmlAttribute NodeAttr = _XMLData.CreateAttribute("id");
			NodeAttr.Value = NewID;
			NewNode.Attributes.Append(NodeAttr);
			if (Title != "")
			{
				XmlAttribute NodeAttr2 = _XMLData.CreateAttribute("title");
				NodeAttr2.Value = Title;
				NewNode.Attributes.Append(NodeAttr2);
			}

			rootNode.AppendChild(NewNode);

		}	// Method::AddNode


		/// <summary>
		/// Inserts a new element directly before or after the element with CurrentID, under the
		/// same parent. Using the document element as CurrentID makes XmlDocument throw, because a
		/// document holds only one root element.
		/// </summary>
		internal static void XmlAddSiblingNode(ref XmlDocument _XMLData, string Name, string NewID, string Title, string CurrentID, bool Before)
		{
			MessageCollection msgC = new MessageCollection();

			if (_XMLData == null)
			{
				throw new Exception(msgC.GetMessageText("ER:CM031"));
			}

			XmlNode MyNode;
			MyNode	= XmlGetNode(ref _XMLData, CurrentID);
			if (MyNode == null)
			{
				throw new Exception(msgC.GetMessageText("ER:CM033", CurrentID));
			}

			XmlElement NewNode = _XMLData.CreateElement(Name);
			XmlAttribute NodeAttr = _XMLData.CreateAttribute("id");
			NodeAttr.Value = NewID;
			NewNode.Attributes.Append(NodeAttr);
			if (Title != "")
			{
				XmlAttribute NodeAttr2 = _XMLData.CreateAttribute("title");
				NodeAttr2.Value = Title;
				NewNode.Attributes.Append(NodeAttr2);
			}

			if (Before)
				MyNode.ParentNode.InsertBefore(NewNode, MyNode);
			else
				MyNode.ParentNode.InsertAfter(NewNode, MyNode);
		
		}	// Method::AddSiblingNode


		/// <summary>
		/// Walks every element in document order. The first id seen twice throws a message that
		/// contains that id. Elements with a missing or empty id are ignored.
		/// </summary>
		internal static void XmlCheckDuplicatedIDs(ref XmlDocument _XMLData) 
		{
			//$ Return error in the case of the same Ids
			Hashtable HashIds = new Hashtable();
			string hashKey = "";

			XmlNodeReader Xreader = null;
			try
			{
				Xreader = new XmlNodeReader(_XMLData);

				while(Xreader.Read())
				{
					if (Xreader.NodeType == XmlNodeType.Element)
					{
						if (Xreader.Name != "")
						{
							hashKey = Xreader.GetAttribute("id");
							if (hashKey != "" && hashKey != null)
							{
								// Find id in HASHTABLE
								if (HashIds.Contains(hashKey)) //$ Id duplicated !!!
								{
									throw new Exception(new MessageCollection().GetMessageText("ER:CM029", hashKey)); ;
								}
								else
								{
									HashIds.Add(hashKey, "");
								}
							}
						}
					}
				}
			}
			finally 
			{
				if (Xreader != null) 
				{
					Xreader.Close();
					Xreader = null;
				}
				if (HashIds != null) 
				{
					HashIds.Clear();
					HashIds = null;
				}
			}
		}


		/// <summary>
		/// Builds a detached copy that is not inserted anywhere. Node must belong to _XMLData,
		/// because clones keep their owner document and SetAttributeNode rejects nodes from another
		/// document.
		/// </summary>
		internal static XmlElement XmlCopyNode(XmlDocument _XMLData, XmlNode Node, string NewName, string ID, bool KeepChildNodes)
		{
			//$ Returns new node created from the Node node. Attributes of the original node are copyed.
			XmlElement NewNode = null;
			string nName = NewName;

			MessageCollection msgC = new MessageCollection();

			if (_XMLData == null)
			{
				throw new Exception(msgC.GetMessageText("ER:CM031"));
			}

			if (nName == "" || nName == null) nName = Node.Name;


			NewNode = _XMLData.CreateElement(nName);
			for (int i = 0; i < Node.Attributes.Count; i++)
			{
				NewNode.SetAttributeNode((XmlAttribute)Node.Attributes[i].CloneNode(true));
			}
			if (KeepChildNodes)
			{
				for (int i = 0; i < Node.ChildNodes.Count; i++)
				{
					NewNode.AppendChild((XmlNode)Node.ChildNodes[i].CloneNode(true));
				}
			}
			// A non-empty ID overwrites any id copied from Node; otherwise the copy keeps the
			// original id.
			if (ID != "" && ID != null)
			{
				XmlAttribute nAttr = null;
				nAttr = (XmlAttribute)NewNode.Attributes.GetNamedItem("id");
				if (nAttr == null)
				{
					nAttr = _XMLData.CreateAttribute("id");
					nAttr.Value = ID;
					NewNode.Attributes.Append(nAttr);
				}
				else
				{
					nAttr.Value = ID;
				}
			}
			return NewNode;
		}


		/// <summary>
		/// A null node, a missing attribute or a blank value yields DateTime.MinValue. Other values
		/// are parsed as month/day/year by GetDateFromString and may throw.
		/// </summary>
		internal static DateTime XmlGetAttributeDate(XmlNode myNode, string AttributeName)
		{
			DateTime dtDate = DateTime.MinValue;
			if (myNode == null)
				return dtDate;

			XmlAttribute attr = myNode.Attributes[AttributeName];
			if (attr != null) 
			{
				if (attr.Value.Trim() != "")
				{
					dtDate = GetDateFromString(attr.Value.Trim()); 
				}
			}
			return dtDate;
		}


		internal static string XmlGetAttributeValue(ref XmlDocument _XMLData, string NodeID, string Name)
		{
			MessageCollection msgC = new MessageCollection();
			string rv = "";
			if (_XMLData == null)
			{
				throw new Exception(msgC.GetMessageText("ER:CM031"));
			}

			XmlNode MyNode;
			MyNode	= XmlGetNode(ref _XMLData, NodeID);
			if (MyNode == null)
			{
				throw new Exception(msgC.GetMessageText("ER:CM033", NodeID));
			}

			// A missing attribute and an empty one both return "", so callers cannot tell them
			// apart.
			XmlAttribute nAttr = MyNode.Attributes[Name];
			if (nAttr == null)
			{
				rv = "";
			}
			else
			{
				rv = nAttr.Value;
			}
			return rv;
		}


		internal static XmlNode XmlGetNode(ref XmlDocument _XMLData, string id)
		{
			int Index; //it just for this method.
			XmlNode nd = XmlGetNode(ref _XMLData, id, out Index);
			return nd;
		}

		/// <summary>
		/// Index counts the elements with a non-empty id that come before the match in document
		/// order. With elements whose ids are a, b, (none), c, searching for c gives Index 2. A
		/// null or empty id never matches.
		/// </summary>
		internal static XmlNode XmlGetNode(ref XmlDocument _XMLData, string id, out int Index)
		{
			//$ Returns:
			//$		Node with the same ID or null
			//$		when return node its index
			//$		when error return index = -1
			//$ Parameters:
			//$ id - is Node Attribute id value!
			//$ Index - yeild index from 0 to appropriate items.

			Index = 0;
			XmlNode rv = null;
			string tempId = "";

			// Using XMLNodeReader to search the appropriate node in the file

			XmlNodeReader Xreader = null;
			try 
			{
				Xreader = new XmlNodeReader(_XMLData);
				while(Xreader.Read())
				{
					if (Xreader.NodeType == XmlNodeType.Element)
					{
						if (Xreader.Name != "")
						{
							tempId = Xreader.GetAttribute("id");
							if (tempId != null && tempId != "")
							{
								// Find node
								if (tempId == id) 
								{
									// The reader cannot hand back the XmlNode itself, so the
									// element is fetched again by name and id through XPath.
									rv = _XMLData.SelectSingleNode("//" + Xreader.Name + "[@id='" + tempId + "']");
									break;
								}
								Index += 1;
							}
						}
					}
				}
			}
			finally
			{
				if (Xreader != null) 
				{
					Xreader.Close();
					Xreader = null;
				}
			}

			if (rv == null)
			{
				Index = -1;
			}

			return rv;
		}


		/// <summary>
		/// Counts only elements with a non-empty id, so found indexes from XmlGetNode run from 0 to
		/// this count minus one.
		/// </summary>
		internal static int XmlGetNodeCount(ref XmlDocument _XMLData)
		{
			//$ Return node count in the XML object
			int i = 0;
			string tempId = "";

			// Using XMLNodeReader to search the appropriate node in the file

			XmlNodeReader Xreader = null;
			try 
			{
				Xreader = new XmlNodeReader(_XMLData);
				while(Xreader.Read())
				{
					if (Xreader.NodeType == XmlNodeType.Element)
					{
						if (Xreader.Name != "")
						{
							tempId = Xreader.GetAttribute("id");
							if (tempId != "" && tempId != null) 
							{
								i += 1;
							}
						}
					}
				}
			}
			finally
			{
				if (Xreader != null) 
				{
					Xreader.Close();
					Xreader = null;
				}
			}
			return i;
		}


		/// <summary>
		/// Direct children of the document element are level 1, and each further ancestor adds 1;
		/// for root/item/item the inner item is level 2. The loop stops after 250 steps, which
		/// keeps the byte result from overflowing.
		/// </summary>
		internal static byte XmlGetNodeLevel(ref XmlDocument _XMLData, string NodeID)
		{
			//$ Returns node level in the XML Tree
			MessageCollection msgC = new MessageCollection();
			byte rv = 1;

			// Error testing
			if (_XMLData == null)
			{
				throw new Exception(msgC.GetMessageText("ER:CM031"));
			}

			XmlNode MyNode;
			MyNode	= XmlGetNode(ref _XMLData, NodeID);
			if (MyNode == null)
			{
				throw new Exception(msgC.GetMessageText("ER:CM033", NodeID));
			}

			XmlNode n = MyNode;
			for (int i = 0; i < 250; i++)
			{
				n = n.ParentNode;
				// if n == null, or reach root node, end procedure
				if (n == null ||
					(n.NodeType == XmlNodeType.Element && n == _XMLData.DocumentElement) == true)
				{
					break;
				}
				rv +=1;
			}
			return rv;
		}


		/// <summary>
		/// Walks the siblings in one direction only and skips any whose name is not "item". It
		/// returns true on the first "item" found.
		/// </summary>
		internal static bool XmlHasSiblingItem(XmlNode _XmlNode, bool Next)
		{
			bool rv = false;
			XmlNode n = _XmlNode;
			for (int i = 0; i < 100000; i++)
			{
				if (Next)
				{
					n = n.NextSibling;
				}
				else
				{
					n = n.PreviousSibling;
				}
				if (n == null)
				{
					break;
				}

				if (n != null)
				{
					if (n.Name == "item")
					{
						rv = true;
						break;
					}
				}
			}

			return rv;
		}


		/// <summary>
		/// Checks only the immediate parent; grandparents are not examined.
		/// </summary>
		internal static bool XmlHasParentItem(XmlNode _XmlNode)
		{
			bool rv = false;
			XmlNode n = _XmlNode.ParentNode;
			if (n != null)
			{
				if (n.Name == "item")
				{
					rv = true;
				}
			}

			return rv;
		}


		/// <summary>
		/// A null document is created through the ref parameter. An existing document loses all its
		/// content and is left with an empty root and a UTF-8 declaration.
		/// </summary>
		internal static void XmlInit(ref XmlDocument _XMLData, string RootNodeName)
		{
			if (_XMLData == null)
				_XMLData = new XmlDocument();
			_XMLData.LoadXml("<" + RootNodeName + " />");
    
			XmlDeclaration xmldecl;
			xmldecl = _XMLData.CreateXmlDeclaration("1.0", null, null);
			xmldecl.Encoding = "UTF-8";
			_XMLData.InsertBefore(xmldecl, _XMLData.DocumentElement);
		}


		/// <summary>
		/// Transforms myXml with myXsl and returns the output as a string without its XML
		/// declaration. Null settings and a null resolver mean script blocks and document() are
		/// disabled and external stylesheets cannot be resolved.
		/// </summary>
		internal static string XMLplusXSLtoHTML(XmlDocument myXml, XmlDocument myXsl)
		{
			string result="";
			string errorResult="";

			System.Xml.Xsl.XslCompiledTransform xslt = new System.Xml.Xsl.XslCompiledTransform();
			MemoryStream tempStream = new MemoryStream();
			StreamReader resultsFile = new StreamReader(tempStream);
			try
			{
				xslt.Load(myXsl, null, null);
				xslt.Transform(myXml, null, tempStream);
				// The stream position must go back to 0 after writing, or ReadToEnd would return
				// nothing.
				tempStream.Flush();
				tempStream.Position=0;
				result = resultsFile.ReadToEnd();
				string buf = @"<\?xml[^>]*>";
				// Delete header if it exist 
				if ( Regex.IsMatch(result, buf))
				{
					result = Regex.Replace(result, buf, "");
				}
			}
			catch(Exception myErr)
			{
				// Errors are caught here so the streams close in finally. They are then rethrown
				// as a plain Exception that carries only the message.
				result = "";
				errorResult = myErr.Message;
				if (errorResult == "")
				{ 
					errorResult = "An error occurred in the XMLplusXSLtoHTML method!";
				}
			}

			finally
			{
				resultsFile.Close();
				tempStream.Close();
			}

			if (errorResult != "")
			{
				throw new Exception(errorResult);
			}

			return result;
		}


		/// <summary>
		/// Creates the attribute when it is missing and overwrites it otherwise.
		/// </summary>
		internal static void XmlSetAttribute(ref XmlDocument _XMLData, string NodeID, string Name, string Value)
		{
			//$ Sets Value of the attribute with Name

			MessageCollection msgC = new MessageCollection();

			// Error testing
			if (_XMLData == null)
			{
				throw new Exception(msgC.GetMessageText("ER:CM031"));
			}

			XmlNode MyNode;
			MyNode	= XmlGetNode(ref _XMLData, NodeID);
			if (MyNode == null)
			{
				throw new Exception(msgC.GetMessageText("ER:CM033", NodeID));
			}

			XmlAttribute nAttr = (XmlAttribute)MyNode.Attributes.GetNamedItem(Name);

			// Create Attribute if Missed
			if (nAttr == null)
			{
				nAttr = _XMLData.CreateAttribute(Name);
				nAttr.Value = Value;
				MyNode.Attributes.Append(nAttr);
			}
			else
			{
				nAttr.Value = Value;
			}
		}


		/// <summary>
		/// Sets the text of the first element named NodeName anywhere in the document, replacing
		/// any children it had. If none exists, a new element is appended under the document
		/// element.
		/// </summary>
		internal static void XmlSetInnerText(ref XmlDocument _XMLData, string NodeName, string Value)
		{
			//$ Sets InnerText value of the node with the NodeName

			MessageCollection msgC = new MessageCollection();

			// Error testing
			if (_XMLData == null)
			{
				throw new Exception(msgC.GetMessageText("ER:CM031"));
			}

			XmlNode rootNode = _XMLData.DocumentElement;
			
			XmlElement eNode = (XmlElement)_XMLData.SelectSingleNode("//" + NodeName);
			// Create Node if Missed
			if (eNode == null)
			{
				eNode = _XMLData.CreateElement(NodeName);
				eNode.InnerText = Value;
				rootNode.AppendChild(eNode);
			}
			else
			{
				eNode.InnerText = Value;
			}
		}
	}
}
