/*
 * Static helpers used across the site builder. They cover directory and file creation, reading,
 * writing, copying, moving and deletion on backslash-separated paths. String helpers make random
 * ids, fold full-width characters, re-encode text, extract substrings, split text into chunks, and
 * strip or escape HTML. Network and process helpers fetch pages through WebClient or a raw TCP
 * socket, resolve host names and run external programs. The members share no state, and the text
 * file helpers default to gb2312 when no encoding is given.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Text;
using System.IO;
using System.Collections;
using System.Text.RegularExpressions;
using System.Web.UI.WebControls;
using System.Net.Sockets;
using System.Net;
using System.Diagnostics;
using ICSharpCode.SharpZipLib.Zip;

namespace Velleto.Common
{
    /// <summary>
    /// Holds only static members, so callers use them without creating an instance.
    /// </summary>
    public class Util
    {
        public Util()
        {
        }


        /// <summary>
        /// 创建目录
        /// </summary>
        /// <param name="path"></param>
        public static void CreateDirs(string path)
        {
            // Splits on backslash and rebuilds the path prefix by prefix, creating each missing
            // level in turn; e.g. "D:\site\a" checks "D:\", then "D:\site\", then "D:\site\a\".
            // Forward slashes are not split on, so they stay inside one segment.
            string[] paths = path.Split(new char[] { '\\' });
            string currentPath = "";
            for (int i = 0; i < paths.Length; i++)
            {
                // Every prefix gets a trailing backslash, and an empty segment from a doubled or
                // trailing separator just repeats a prefix already checked.
                currentPath += paths[i] + "\\";
                if (!Directory.Exists(currentPath))
                    Directory.CreateDirectory(currentPath);
            }
        }

        /// <summary>
        /// 创建一组随机数，如果随机数在10以内，直接放入结果中，大于10 转化为对应的字母放入
        /// </summary>
        /// <param name="len"></param>返回的个数

        public static string GetRandomString(int len)
        {
            // Seeding from a new Guid's hash gives each call its own seed, even when calls land
            // within the same clock tick.
            Random rnd = new Random(Guid.NewGuid().GetHashCode());
            StringBuilder result = new StringBuilder();
            for (int i = 0; i < len; i++)
            {
                // Next(36) yields 0..35. Values 0..9 are appended as digits and 10..35 map to
                // 'a'..'z' (r - 10 + 97); e.g. r = 12 gives 'c'. The result is exactly len
                // lowercase alphanumerics, or empty when len is 0 or less.
                int r = rnd.Next(36);
                if (r < 10)
                    result.Append(r);
                else
                    result.Append(Convert.ToChar(r - 10 + 97));
            }
            return result.ToString();
        }

        /// <summary>
        /// 写文件
        /// </summary>
        /// <param name="path">文件全路径</param>
        /// <param name="filedata">数据</param>
        public static void WriteFile(string path, string filedata)
        {
            // Uses the same gb2312 default as ReadFile, so text written and read back through the
            // short overloads decodes the same way.
            WriteFile(path, filedata, "gb2312");
        }

        /// <summary>
        /// 写文件
        /// </summary>
        /// <param name="path">文件全路径</param>
        /// <param name="filedata">数据</param>
        public static void WriteFile(string path, string filedata, string encode)
        {
          StreamWriter sw = null;
            try
            {
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
                sw = new StreamWriter(path, false, System.Text.Encoding.GetEncoding(encode));
                // WriteLine adds a line terminator after the data, so reading the file back
                // returns filedata plus a trailing newline.
                sw.WriteLine(filedata);
            }
            catch (Exception ex)
            {
                // Passes on whatever failed, such as a missing directory, an unknown encoding name
                // or denied access, after the finally block has closed the writer.
                throw ex;
            }
            finally
            {
                // sw is still null if the StreamWriter constructor threw, so the check skips
                // closing a writer that never opened.
                if (sw!=null)
                {
                    sw.Close();
                }
            }
        }

        /// <summary>
        /// 读文件
        /// </summary>
        /// <param name="path">文件全路径</param>
        /// <returns></returns>
        public static string ReadFile(string path)
        {
            return ReadFile(path, "gb2312");
        }

        /// <summary>
        /// 读文件
        /// </summary>
        /// <param name="path">文件全路径</param>
        /// <param name="encode">文件编码</param>
        /// <returns></returns>
        public static string ReadFile(string path,string encode)
        {
            StreamReader sr = null;
            try
            {
                // Encoding.GetEncoding throws for an unknown name before the file is opened.
                sr = new StreamReader(path, Encoding.GetEncoding(encode));
                return sr.ReadToEnd();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // Close runs after ReadToEnd's text has been taken as the return value, so the
                // text is still returned.
                if (sr != null) { sr.Close(); }

            }
        }

        /// <summary>
        /// 删除文件夹 文件夹中符合扩展名的文件
        /// </summary>
        /// <param name="Dir">文件夹全路径</param>
        /// <param name="FileExts">文件后缀 格化格式为".gif,.jpg,.bmp,*.zip,*.rar"</param>
        public static void DeleteDirFiles(string Dir, string FileExts)
        {
            // A missing folder is a silent no-op rather than an error.
            if (!Directory.Exists(Dir))
            {
                return;
            }

            // Recurses into subfolders before handling this folder's own files. Folders themselves
            // are never removed, only files inside them.
            string[] dirs = Directory.GetDirectories(Dir);
            foreach (string dir in dirs)
            {
                DeleteDirFiles(dir, FileExts);
            }

            // Each entry is lower-cased, trimmed and stripped of a leading '*', so "*.zip" and
            // ".zip" match alike. Matching is a suffix test on the full path: an entry without a
            // dot such as "zip" matches any name ending in those letters. An empty entry, as from
            // a trailing comma, matches every file.
            string[] fileExts = FileExts.Split(new char[] { ',' });

            string[] fileSrcs = Directory.GetFiles(Dir);
            foreach (string fileSrc in fileSrcs)
            {
                // Files ending in thumbs.db are always left in place, whatever the extension list
                // says.
                if (fileSrc.ToLower().EndsWith("thumbs.db")) continue;
                foreach (string fileExt in fileExts)
                {
                    if (fileSrc.ToLower().EndsWith(fileExt.ToLower().Trim().TrimStart('*')))
                    {
                        File.Delete(fileSrc);
                    }
                }
            }
        }

        /// <summary>
        /// 删除文件夹中 不符合扩展名的文件
        /// </summary>
        /// <param name="Dir">文件夹全路径</param>
        /// <param name="FileExts">文件后缀 格化格式为".gif,.jpg,.bmp,*.zip,*.rar"</param>
        public static void DeleteDirFiles2(string Dir, string FileExts)
        {
            // Keeps files that match the list and deletes the rest, recursing into subfolders
            // first like DeleteDirFiles.
            if (!Directory.Exists(Dir))
            {
                return;
            }

            string[] dirs = Directory.GetDirectories(Dir);
            foreach (string dir in dirs)
            {
                DeleteDirFiles2(dir, FileExts);
            }



            string[] fileExts = FileExts.Split(new char[] { ',' });

            string[] fileSrcs = Directory.GetFiles(Dir);
            foreach (string fileSrc in fileSrcs)
            {
                if (fileSrc.ToLower().EndsWith("thumbs.db")) continue;

                // flag means "delete". Any matching extension clears it and stops the scan, so a
                // file survives if it matches at least one entry. An empty FileExts string splits
                // into one empty entry, which matches every path, so nothing is deleted.
                bool flag = true; //是否符合扩展名
                foreach (string fileExt in fileExts)
                {
                    if (fileSrc.ToLower().EndsWith(fileExt.ToLower().Trim().TrimStart('*')))
                    {
                        flag = false;
                        break;
                    }
                }
                if (flag) File.Delete(fileSrc);
            }
        }


        /// <summary>
        /// 替换文本中所有的全角字符
        /// </summary>
        /// <param name="input">原文本</param>
        /// <returns>已经无全角字符的文本</returns>
        public static string ReplaceSpecialChars(string input)
        {
            // The two strings are parallel: index j in the full-width string maps to index j in
            // the half-width one, so full-width capitals come out as lowercase ASCII. For example,
            // full-width 'Ｑ' at index 11 becomes 'q'.
            string strASC = "１２３４５６７８９０－ＱＷＥＲＴＹＵＩＯＰＡＳＤＦＧＨＪＫＬＺＸＣＶＢＮＭ";
            string strDBC = "1234567890-qwertyuiopasdfghjklzxcvbnm";

            for (int i = 0; i < input.Length; i++)
            {
                string inputChar = input.Substring(i, 1);
                for (int j = 0; j < strASC.Length; j++)
                {
                    string ascChar = strASC.Substring(j, 1);
                    if (inputChar == ascChar)       //是全角字符
                    {
                        string dbcChar = strDBC.Substring(j, 1);
                        // Replace converts every occurrence of that character at once, so later
                        // positions holding it are already converted when the outer loop reaches
                        // them. Each character is a single UTF-16 unit, so the length and index i
                        // stay valid.
                        input = input.Replace(ascChar, dbcChar);
                    }
                }
            }

            return input;
        }

        /// <summary>
        /// 编码格式转换
        /// </summary>
        /// <param name="srcEnc">原编码格式</param>
        /// <param name="destEnc">目标编码格式</param>
        /// <param name="input">原文本</param>
        /// <returns>转换后的文本</returns>
        public static string TransEncoding(string srcEnc, string destEnc, string input)
        {
            Encoding srcEncode = Encoding.GetEncoding(srcEnc);
            Encoding destEncode = Encoding.GetEncoding(destEnc);
            // Encodes with the source encoding, converts the bytes, then decodes them with the
            // destination encoding. An unknown name for either side throws at GetEncoding.
            byte[] srcbytes = srcEncode.GetBytes(input);
            byte[] destbytes = Encoding.Convert(srcEncode, destEncode, srcbytes);
            input = destEncode.GetString(destbytes);
            return input;
        }

        /// <summary>
        /// Same as Mid with isLast false, i.e. starting after the first occurrence of str1.
        /// </summary>
        public static string Mid(string input, string str1, string str2)
        {
            return Mid(input, str1, str2, false);
        }


        /// <summary>
        /// 返回input中first与second中间间隔中的字符串
        /// </summary>
        /// <param name="input">输入</param>
        /// <param name="str1">first</param>
        /// <param name="str2">second</param>
        /// <returns>first与second中间间隔中的字符串</returns>
        public static string Mid(string input, string str1, string str2,bool isLast)
        {
            string ret = "";
            int startIndex = input.IndexOf(str1);
            // With isLast the search starts after the last str1. The end is always the first str2
            // found after that start.
            if (isLast)
            {
                startIndex=input.LastIndexOf(str1);
            }
             
            if (startIndex > -1)
            {
                // For example, input "a[x]b" with str1 "[" and str2 "]" gives start 2 and end 3,
                // so the result is "x", trimmed.
                startIndex += str1.Length;
                int endIndex = input.IndexOf(str2, startIndex);
                // An end equal to the start (nothing between) and an end of -1 (str2 absent) both
                // leave ret empty, so "" means either no match or an empty gap.
                if (endIndex > startIndex)
                {
                    ret = input.Substring(startIndex, endIndex - startIndex).Trim();
                }
            }
            return ret;
        }

        /// <summary>
        /// 由主机名得到IP地址
        /// </summary>
        /// <param name="HostName"></param>
        /// <returns></returns>
        public static string GetIpByName(string HostName)
        {
            try
            {
                IPHostEntry IPHost = Dns.GetHostEntry(HostName);
                // Returns whichever address DNS lists first, IPv4 or IPv6 as the resolver orders
                // them. Any failure, including an empty address list, returns null.
                return IPHost.AddressList[0].ToString();
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// 把一个字符串拆分为固定长度的多行
        /// </summary>
        public static string[] SplitWithCharCount(string Input, int CharCount)
        {
            // Accumulates characters until CharCount is reached, then starts a new chunk; e.g.
            // "abcde" with 2 gives "ab", "cd", "e".
            string TmpInput = "";
            ArrayList ResultArray = new ArrayList();
            for (int i = 0; i < Input.Length; i++)
            {
                string TmpStr = Input.Substring(i, 1);
                TmpInput += TmpStr;
                if (TmpInput.Length == CharCount)
                {
                    ResultArray.Add(TmpInput);
                    TmpInput = "";
                }
                // The trailing partial chunk is added at the last character. A chunk that ended
                // full was already reset to "", so it is not added twice.
                if (TmpInput != "" && i == Input.Length - 1)
                {
                    ResultArray.Add(TmpInput);
                }
            }
            // Empty input returns null rather than an empty array.
            if (ResultArray.Count == 0) return null;
            string[] Results = new string[ResultArray.Count];
            for (int i = 0; i < ResultArray.Count; i++)
            {
                Results[i] = (string)ResultArray[i];
            }
            return Results;
        }

        /// <summary>
        /// 把一个字符串拆分为固定长度的多行
        /// </summary>
        public static string[] SplitWithBytesCount(string Input, int BytesCount)
        {
            string TmpInput = "";
            ArrayList ResultArray = new ArrayList();
            // Chunks are measured in UTF-8 bytes, so a multibyte character is never split. With
            // BytesCount 4, "ab中" gives "ab" then "中", because 2 + 3 exceeds 4.
            Encoding UTF8Encoding = Encoding.GetEncoding("utf-8");
            for (int i = 0; i < Input.Length; i++)
            {
                string TmpStr = Input.Substring(i, 1);
                int StrLength = UTF8Encoding.GetByteCount(TmpStr);
                // Re-measures the whole chunk on every character, so the cost grows with chunk
                // length.
                int OldLength = UTF8Encoding.GetByteCount(TmpInput);

                if (StrLength + OldLength <= BytesCount)
                {
                    TmpInput += TmpStr;
                }
                else
                {
                    // A character that would overflow the limit closes the current chunk and
                    // starts the next one.
                    ResultArray.Add(TmpInput);
                    TmpInput = TmpStr;
                }
                if (TmpInput != "" && i == Input.Length - 1)
                {
                    ResultArray.Add(TmpInput);
                }
            }
            if (ResultArray.Count == 0) return null;
            string[] Results = new string[ResultArray.Count];
            for (int i = 0; i < ResultArray.Count; i++)
            {
                Results[i] = (string)ResultArray[i];
            }
            return Results;
        }

        /// <summary>
        /// Web请求
        /// </summary>
        /// <param name="Url">目标URL</param>
        /// <param name="method">请求method:GET/POST</param>
        /// <param name="TargetUrlEncoding">目标网站的编码格式</param>
        /// <param name="data">参数</param>
        /// <returns></returns>
        public static string WebRequest(string Url, string method, string TargetUrlEncoding, byte[] data, string user, string password)
        {
            using System.Net.WebClient MyWebClient = new System.Net.WebClient();
            // Credentials are attached only when user is given; password is passed as is.
            if (user != null)
            {
                MyWebClient.Credentials = new System.Net.NetworkCredential(user, password);//登陆时用到的用户名 密码
            }
            // With data, UploadData sends it using the given method, e.g. POST. Without data,
            // OpenRead performs a plain GET and method is not used.
            if (data != null)
            {
                byte[] ResponseBytes = MyWebClient.UploadData(Url, method, data);
                // The response is decoded with TargetUrlEncoding regardless of any charset the
                // server declares.
                return Encoding.GetEncoding(TargetUrlEncoding).GetString(ResponseBytes);
            }
            else
            {
                using Stream myStream = MyWebClient.OpenRead(Url);
                using System.IO.StreamReader myReader = new System.IO.StreamReader(myStream, System.Text.Encoding.GetEncoding(TargetUrlEncoding));
                string returnStr = myReader.ReadToEnd();
                myReader.Close();

                return returnStr;
            }
        }

        /// <summary>
        /// 清洁输入字符串
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public static string StripTags(string input)
        {
            //正则表达式
            Regex re = new Regex(@"<\/?[^>]+>", RegexOptions.IgnoreCase | RegexOptions.Multiline);

            //替换HTML标记
            input = re.Replace(input, "");

            // Removes anything shaped like <...>, opening or closing, and keeps the text between
            // tags. A lone '<' with no later '>' is left in place.
            return input;
        }

        /// <summary>
        /// 转换输入字符串中的HTML标记
        /// </summary>
        /// <param name="input">原字符串</param>
        /// <returns>string</returns>
        public static string TransHtml(string input)
        {
            //替换换行符
            input = input.Replace("\r\n", "<br>");
            // "\r\n" is replaced before a bare "\n", so a Windows line break becomes one <br>
            // rather than two. A bare '\r' is not touched.
            input = input.Replace("\n", "<br>");

            //替换 "<" 和 ">" 符号
            input = input.Replace("<", "&lt;");
            input = input.Replace(">", "&gt;");

            //替换空格
            input = input.Replace(" ", "&nbsp;");

            // Spaces become &nbsp; so runs of spaces survive HTML whitespace collapsing.
            return input;
        }

        /// <summary>
        /// 过滤HTML标记
        /// </summary>
        /// <param name="Htmlstring">包括HTML的源码 </param>
        /// <returns>已经去掉HTML的文字</returns>
        public static string NoHTML(string Htmlstring) //替换HTML标记
        {
            //删除脚本
            if (!string.IsNullOrEmpty(Htmlstring))
            {
                // Without Singleline the lazy .*? does not cross line breaks, so only script
                // blocks that fit on one line are removed here.
                Htmlstring = Regex.Replace(Htmlstring, @"<script[^>]*?>.*?</script>", "", RegexOptions.IgnoreCase);

                //删除HTML
                Htmlstring = Regex.Replace(Htmlstring, @"\s", "", RegexOptions.IgnoreCase);
                Htmlstring = Regex.Replace(Htmlstring, @"([\r\n])[\s]+", "", RegexOptions.IgnoreCase);
                Htmlstring = Regex.Replace(Htmlstring, "-->", "", RegexOptions.IgnoreCase);
                // All whitespace and line breaks are already gone, so .* runs to the end of the
                // text and everything from the first "<!--" onward is dropped.
                Htmlstring = Regex.Replace(Htmlstring, "<!--.*", "", RegexOptions.IgnoreCase);
                Htmlstring = Regex.Replace(Htmlstring, @"&(quot|#34);", "", RegexOptions.IgnoreCase);
                // Entities are decoded before the tag pattern below, so "&lt;b&gt;" becomes "<b>"
                // and is then removed as a tag.
                Htmlstring = Regex.Replace(Htmlstring, @"&(amp|#38);", "&", RegexOptions.IgnoreCase);
                Htmlstring = Regex.Replace(Htmlstring, @"&(lt|#60);", "<", RegexOptions.IgnoreCase);
                Htmlstring = Regex.Replace(Htmlstring, @"&(gt|#62);", ">", RegexOptions.IgnoreCase);
                Htmlstring = Regex.Replace(Htmlstring, @"&(nbsp|#160);", "", RegexOptions.IgnoreCase);
                // A few Latin-1 entities decode to their characters; any other numeric entity is
                // removed by the &#(\d+); pattern.
                Htmlstring = Regex.Replace(Htmlstring, @"&(iexcl|#161);", "\xa1", RegexOptions.IgnoreCase);
                Htmlstring = Regex.Replace(Htmlstring, @"&(cent|#162);", "\xa2", RegexOptions.IgnoreCase);
                Htmlstring = Regex.Replace(Htmlstring, @"&(pound|#163);", "\xa3", RegexOptions.IgnoreCase);
                Htmlstring = Regex.Replace(Htmlstring, @"&(copy|#169);", "\xa9", RegexOptions.IgnoreCase);
                Htmlstring = Regex.Replace(Htmlstring, @"&#(\d+);", "", RegexOptions.IgnoreCase);
                Htmlstring = Regex.Replace(Htmlstring, @"<(.[^>]*)>", "", RegexOptions.IgnoreCase);

                Htmlstring = Regex.Replace(Htmlstring, @"xp_cmdshell", "", RegexOptions.IgnoreCase);
                Htmlstring = Regex.Replace(Htmlstring, @" ", "", RegexOptions.IgnoreCase);
                Htmlstring = Regex.Replace(Htmlstring, "\r", "", RegexOptions.IgnoreCase);
                Htmlstring = Regex.Replace(Htmlstring, "\n", "", RegexOptions.IgnoreCase);
                // Leftover angle brackets, asterisks, hyphens and slashes are deleted, and ASCII
                // '?', ',' and ';' become full-width, so none of these ASCII characters remain in
                // the result.
                Htmlstring = Htmlstring.Replace("<", "");
                Htmlstring = Htmlstring.Replace(">", "");
                Htmlstring = Htmlstring.Replace("*", "");
                Htmlstring = Htmlstring.Replace("-", "");
                Htmlstring = Htmlstring.Replace("?", "？");
                Htmlstring = Htmlstring.Replace(",", "，");
                Htmlstring = Htmlstring.Replace("/", "");
                Htmlstring = Htmlstring.Replace(";", "；");
                Htmlstring = Htmlstring.Replace("*/", "");
                Htmlstring = Htmlstring.Replace("\r\n", "");
                // Null or empty input returns "" instead.
                return Htmlstring;
            }
            else
            {
                return "";
            }

        }

        /// <summary>
        /// 根据域名及端口以及路径发送HTTP请求,并获取返回的页面
        /// </summary>
        /// <param name="Host"></param>
        /// <param name="Port"></param>
        /// <param name="Path"></param>
        /// <returns></returns>
        public static string SocketHttpRequest(string Host, int Port, string Path, string Method, byte[] data)
        {
            using TcpClient TClient = new TcpClient(Host, Port);
            // One-second send and receive timeouts apply to the socket, so a slower server makes
            // the write or read throw.
            TClient.SendTimeout = 1000; TClient.ReceiveTimeout = 1000;
            Stream ClientStream = TClient.GetStream();
            string vbCrLf = "\r\n"; //换行符
            // Builds a request line such as "GET /index.html HTTP/1.1". Path is sent as is, so it
            // must already start with '/' and be URL-encoded.
            string sendStr = Method + " " + Path + " HTTP/1.1" + vbCrLf; //组合发送请求头字符串
            // The method is compared case-insensitively, and only POST gets the form content type
            // and a Content-Length header.
            if (Method.ToLower() == "post")
            {
                sendStr += "Content-Type: application/x-www-form-urlencoded" + vbCrLf;
                // Content-Length counts only data, not the two CRLF pairs written after it.
                sendStr += "Content-Length: " + (data == null ? 0 : data.Length) + vbCrLf;
            }
            sendStr += "Host: " + Host + vbCrLf;
            // Connection: Close makes the server end the connection after its response, which is
            // what lets ReadToEnd below finish.
            sendStr += "Connection: Close" + vbCrLf + vbCrLf; //连接关闭

            // Headers are encoded as ASCII, so Host and Path must be plain ASCII.
            byte[] SendHeadBytes = System.Text.Encoding.ASCII.GetBytes(sendStr);
            ClientStream.Write(SendHeadBytes, 0, SendHeadBytes.Length);

            if (data != null)
            {
                ClientStream.Write(data, 0, data.Length);
                byte[] enterBytes = System.Text.Encoding.ASCII.GetBytes(vbCrLf);
                ClientStream.Write(enterBytes, 0, enterBytes.Length);
                ClientStream.Write(enterBytes, 0, enterBytes.Length);

            }

            // The raw response, status line and headers included, is decoded as gb2312 and
            // returned whole; no header parsing or chunked decoding is done.
            System.IO.StreamReader sreader = new System.IO.StreamReader(TClient.GetStream(), System.Text.Encoding.GetEncoding("gb2312")); //接收HTML源码

            string HtmlSource = sreader.ReadToEnd();
            sreader.Close();
            TClient.Close();
            return HtmlSource;
        }


        /// <summary>
        /// 执行Cmd命令
        /// </summary>
        /// <param name="CommandFileName">文件名称 如 cmd.exe</param>
        /// <param name="Arguments">参数  如/c 目录</param>
        /// <returns></returns>
        public static string ExecuteCmd(string CommandFileName, string Arguments)
        {
            Process cmdProcess = new Process();
            cmdProcess.StartInfo.WindowStyle = ProcessWindowStyle.Maximized;
            cmdProcess.StartInfo.CreateNoWindow = true;
            // No shell is used, so CommandFileName must name an executable such as cmd.exe and
            // both output streams can be redirected.
            cmdProcess.StartInfo.UseShellExecute = false;	//是否使用操作系统shell启动
            cmdProcess.StartInfo.RedirectStandardOutput = true;
            cmdProcess.StartInfo.RedirectStandardError = true;
            cmdProcess.StartInfo.FileName = CommandFileName;	//启动程序的命令 如cmd.exe
            cmdProcess.StartInfo.Arguments = Arguments;	//启动程序的参数  如/c 目录
            cmdProcess.Start();
            // Returns all of standard output followed directly by standard error, with no
            // separator. The exit code is not checked and WaitForExit is not called.
            return cmdProcess.StandardOutput.ReadToEnd() + cmdProcess.StandardError.ReadToEnd();
        }

        /// <summary>
        /// With OverWrite an existing folder and its contents are deleted, leaving an empty folder.
        /// Without it, an existing folder is kept as is.
        /// </summary>
        public static void CreateFolder(string FolderPath, bool OverWrite)
        {
            if (OverWrite && Directory.Exists(FolderPath))
            {
                Directory.Delete(FolderPath, true);
            }
            if (!Directory.Exists(FolderPath))
            {
                Directory.CreateDirectory(FolderPath);
            }
        }

        /// <summary>
        /// Moves only when Src exists. An existing Dest blocks the move unless OverWrite deletes it
        /// first.
        /// </summary>
        public static void MoveFolder(string Src, string Dest, bool OverWrite)
        {
            if (!Directory.Exists(Src)) return;
            if (OverWrite && Directory.Exists(Dest))
            {
                Directory.Delete(Dest,true);
            }
            if (!Directory.Exists(Dest)&&Directory.Exists(Src))
            {
                Directory.Move(Src,Dest);
            }
        }

        public static void CopyFolder(string Src, string Dest, bool OverWrite)
        {
            CopyFolder(Src, Dest, OverWrite, null);
        }

        /// <summary>
        /// Case-insensitive substring test after turning '/' into '\' on both sides; e.g. "/bin"
        /// matches "D:\site\bin\x.dll" and also "D:\site\binary". A null list excludes nothing, and
        /// an empty entry matches every path.
        /// </summary>
        private static bool IsExclude(string path,string ExcludeStr)
        {
            if (ExcludeStr == null) return false;
            ExcludeStr = ExcludeStr.Replace("/", "\\");
            path = path.Replace("/", "\\");
            string[] strs = ExcludeStr.Split(new char[] { ',' });
            for (int i = 0; i < strs.Length;i++ )
            {
                if (path.ToLower().IndexOf(strs[i].Trim().ToLower()) > -1) return true;
            }
            return false;
        }

        public static void CopyFolder(string Src, string Dest, bool OverWrite,string ExcludeStr)
        {
            // HttpContext.Current is null outside an HTTP request, so this line throws when the
            // method is called from anywhere else.
            HttpResponse myResponse = HttpContext.Current.Response;
            if (IsExclude(Src,ExcludeStr)) return;
            if (!Directory.Exists(Src)) return;
            bool destExist = false;
            if (Directory.Exists(Dest))
            {
                destExist = true;
            }
     
            // An existing Dest without OverWrite aborts the copy. With OverWrite it is wiped
            // first, so the result mirrors Src rather than merging into it.
            if (destExist && !OverWrite) return;

            if (destExist)
            {
                Directory.Delete(Dest, true);
            }

            Directory.CreateDirectory(Dest);

            //文件拷贝
            string[] srcFiles = Directory.GetFiles(Src);
            foreach (string srcFile in srcFiles)
            {
                if (IsExclude(srcFile, ExcludeStr)) continue;
                // Dest was just created empty, so File.Copy without an overwrite flag finds no
                // existing target.
                File.Copy(srcFile, Dest + "\\" + Path.GetFileName(srcFile));
            }
            //目录拷贝
            string[] srcDirs = Directory.GetDirectories(Src );
            foreach (string srcDir in srcDirs)
            {
                string fromDir = srcDir;
                if (IsExclude(fromDir, ExcludeStr)) continue;
                string destDir = Dest + "\\" + Path.GetFileName(srcDir);
                // Recurses with the same OverWrite and exclude list; each file and subfolder is
                // tested against the list by its full source path.
                CopyFolder(fromDir, destDir,  OverWrite,ExcludeStr);
            }

        }

        /// <summary>
        /// Deletes the folder and everything in it, or does nothing if it is missing.
        /// </summary>
        public static void DeleteFolder(string FolderPath)
        {
            if (Directory.Exists(FolderPath))
            {
                Directory.Delete(FolderPath, true);
            }
        }

        /// <summary>
        /// Moves only when Src exists. An existing Dest blocks the move unless OverWrite deletes it
        /// first.
        /// </summary>
        public static void MoveFile(string Src, string Dest, bool OverWrite)
        {
            if (!File.Exists(Src)) return;
            if (OverWrite && File.Exists(Dest))
            {
                File.Delete(Dest);
            }
            if (!File.Exists(Dest) && File.Exists(Src))
            {
                File.Move(Src, Dest);
            }
        }

        /// <summary>
        /// Dest is deleted before Src is checked, so with OverWrite a missing Src still leaves Dest
        /// removed and nothing copied.
        /// </summary>
        public static void CopyFile(string Src, string Dest, bool OverWrite)
        {
            if (OverWrite && File.Exists(Dest))
            {
                File.Delete(Dest);
            }
            if (!File.Exists(Dest) && File.Exists(Src))
            {
                File.Copy(Src, Dest);
            }
        }

        /// <summary>
        /// Does nothing when the file is absent.
        /// </summary>
        public static void DeleteFile(string FilePath)
        {
            if (File.Exists(FilePath))
            {
                File.Delete(FilePath);
            }
        }



    }

}
