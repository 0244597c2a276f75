/*
 * Implements a console tool driven by softlist.ini in the current directory, where the first
 * argument picks help, listing or installing. Listing counts the keys of the [softname] section
 * with GetKeyNum and joins each snN value with its siN value from [softinfo]. Installing finds
 * lines ending in =name, maps the snN key to slN in [softlink], downloads that URL with curl,
 * extracts the archive into the soft folder and deletes the archive. Any exception, including a
 * missing first argument, ends in the same invalid-argument message.
 */
using System;
using System.Text;
using System.IO;
using System.Diagnostics;
namespace pgk
{
    class Program
    {
        public static void Main(string[] args)
        {

            string sNameList = "";
            string sName = "";
            string sInfo = "";
            string sLink = "";

            if (args != null)
            {
                try
                {
                    // With no arguments args[0] throws IndexOutOfRangeException, which the catch
                    // below turns into the invalid-argument message.
                    if (args[0] == "-h" || args[0] == "--help")
                    {
                        Console.ForegroundColor = ConsoleColor.Blue;
                        Console.WriteLine("\r\n食用说明" +
                            "\r\n-h/--help 显示帮助" +
                            "\r\n-l/--list 显示软件仓库" +
                            "\r\n-i/--install 安装软件"
                            );
                        Console.ForegroundColor = ConsoleColor.Gray;
                    }
                    else if (args[0] == "-l" || args[0] == "--list")
                    {
                        Console.ForegroundColor = ConsoleColor.Cyan;

                        IniFiles ini = new IniFiles(Directory.GetCurrentDirectory() + "\\softlist.ini");
                        func getsoftNum = new func();
                        // Keys are read as sn0 through sn(SoftNum-1), so a section with three
                        // entries gives SoftNum 3 and reads sn0, sn1 and sn2 with the matching si
                        // keys.
                        int SoftNum = getsoftNum.GetKeyNum(Directory.GetCurrentDirectory() + "\\softlist.ini", "softname", "softinfo");
                        for (int a = 0; a < SoftNum; a++)
                        {

                            sName = ini.IniReadValue("softname", "sn" + a) + " ";
                            sInfo = ini.IniReadValue("softinfo", "si" + a) + "\r\n";
                            sNameList = sNameList + sName + sInfo;


                        }
                        Console.WriteLine("\r\n" + sNameList);
                        Console.ForegroundColor = ConsoleColor.Gray;
                    }
                    else if (args[0] == "-i" || (args[0] == "--install" && args[1] != ""))
                    {

                        IniFiles ini = new IniFiles(Directory.GetCurrentDirectory() + "\\softlist.ini");
                        // Raw lines are scanned instead of using the ini reader so that a key can
                        // be found from its value; with args[1] "git", the line "sn2=git" matches.
                        string[] lines = System.IO.File.ReadAllLines(Directory.GetCurrentDirectory() + "\\softlist.ini", Encoding.Default);
                        for (int a = 0; a < lines.Length; a++)
                        {
                            // Every matching line is handled, because the loop does not stop at
                            // the first match.
                            if (lines[a].EndsWith("=" + args[1]))
                            {
                                string[] softnames = lines[a].Split('=');
                                // Removing "sn" from "sn2" leaves "2", so the link comes from key
                                // sl2 in [softlink]. An empty link skips the download.
                                sLink = ini.IniReadValue("softlink", "sl" + softnames[0].Replace("sn", ""));
                                if (sLink != "")
                                {
                                    Console.ForegroundColor = ConsoleColor.Yellow;
                                    Console.WriteLine("\r\n将会从" + sLink + "进行下载\r\n");
                                    Console.ForegroundColor = ConsoleColor.Green;
                                    func downfilefunc = new func();
                                    downfilefunc.DL(sLink);
                                    System.Threading.Thread.Sleep(500);
                                    Console.ForegroundColor = ConsoleColor.Magenta;

                                    // curl -O saves the file under the last segment of the URL in
                                    // the working directory, so the archive path is rebuilt from
                                    // the link in the same way.
                                    string zpath = Directory.GetCurrentDirectory() + "\\" + Path.GetFileName(sLink);
                                    string tpath = Directory.GetCurrentDirectory() + "\\soft\\";
                                    downfilefunc.DeCompressor(zpath, tpath);

                                    Console.WriteLine("解压完成");
                                    File.Delete(zpath);
                                    Console.WriteLine("清除压缩包，按任意键继续...");
                                    Console.ForegroundColor = ConsoleColor.Gray;
                                }


                            }

                        }
                    }
                    else
                    {
                        Console.Beep();
                        Console.ForegroundColor = ConsoleColor.Red;
                        Console.WriteLine("未检测到有效参数，请输入 pgk -h 显示帮助说明");
                        Console.ForegroundColor = ConsoleColor.Gray;
                    }
                }
                catch (Exception)
                {
                    Console.Beep();
                    Console.ForegroundColor = ConsoleColor.Red;
                    Console.WriteLine("未检测到有效参数，请输入 pgk -h 显示帮助说明");
                    Console.ForegroundColor = ConsoleColor.Gray;
                }



            }


            // Waits for Enter before the program exits, whichever branch ran.
            Console.ReadLine();
        }
        class func
        {

            /// <summary>
            /// Splits the whole file on the two section headers, dropping empty pieces, and counts
            /// '=' in the second piece. For example, "x\n[softname]\nsn0=a\nsn1=b\n[softinfo]..."
            /// splits into "x\n", the two-key block and the rest, which gives 2.
            /// </summary>
            public int GetKeyNum(string inipath, string before, string after)
            {
                string txt = System.IO.File.ReadAllText(inipath);
                string[] words = txt.Split(new string[] {
                        "["+ before + "]",
                        "["+ after + "]"
                }, StringSplitOptions.RemoveEmptyEntries);
                int count = words[1].Length - words[1].Replace("=", string.Empty).Length;//截取=之后的字符中有几个=

                return count;
            }

            /// <summary>
            /// Runs curl.exe with -O in the current directory. Quotes are removed from the URL so
            /// that it stays one quoted argument, and the captured output is printed after the
            /// process exits.
            /// </summary>
            public void DL(string url)
            {
                Process p = new Process();
                p.StartInfo.WorkingDirectory = Directory.GetCurrentDirectory();
                p.StartInfo.UseShellExecute = false;
                p.StartInfo.RedirectStandardOutput = true;
                p.StartInfo.FileName = "curl.exe";//要执行的程序名称

                p.StartInfo.Arguments = " -O \"" + url.Replace("\"", "") + "\"";
                p.Start();
                p.WaitForExit();
                string output = p.StandardOutput.ReadToEnd();
                Console.WriteLine(output);
            }

            /// <summary>
            /// Extracts entries one at a time by index, and only those whose resolved destination
            /// stays under the full tpath root. An entry named "..\\x.exe" resolves outside the
            /// root and is skipped.
            /// </summary>
            public void DeCompressor(string zpath, string tpath)
            {

                string root = Path.GetFullPath(tpath);
                // The trailing separator stops a sibling folder such as "soft2" from passing the
                // prefix check against "soft".
                if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
                    root += Path.DirectorySeparatorChar;

                using (SevenZip.SevenZipExtractor sz = new SevenZip.SevenZipExtractor(zpath))
                {
                    for (int i = 0; i < sz.ArchiveFileData.Count; i++)
                    {
                        string dest = Path.GetFullPath(Path.Combine(root, sz.ArchiveFileData[i].FileName));
                        if (!dest.StartsWith(root, StringComparison.OrdinalIgnoreCase))
                            continue;
                        sz.ExtractFiles(tpath, sz.ArchiveFileData[i].Index);
                    }
                }

            }

        }
    }

}
