/*
 * Runs pgk.exe under mono as a child process in a fresh temporary folder for each test, then
 * checks its stdout and the files it leaves behind. The constructor copies the .dll files, pgk.exe
 * and curl.exe from the test output folder into that folder. Tests write a softlist.ini whose
 * [softlink], [softname] and [softinfo] keys pair up by index. Run returns the whole output, and
 * Dispose deletes the folder.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Text;
using Xunit;

namespace pgk.Tests
{
    public class ProgramTests : IDisposable
    {
        const string ErrorLine = "未检测到有效参数，请输入 pgk -h 显示帮助说明";
        /// <summary>
        /// A random folder name under the temp path; xUnit builds a new instance for each test, so
        /// no test sees another test's files.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        //pgk 在自己的目录里启动：复制 pgk.exe、它的库和 curl.exe 到一个空目录
        public ProgramTests()
        {
            Directory.CreateDirectory(dir);
            foreach (string file in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory))
                if (file.EndsWith(".dll") || file.EndsWith("pgk.exe") || file.EndsWith("curl.exe"))
                    File.Copy(file, Path.Combine(dir, Path.GetFileName(file)));
        }

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        string Run(string args)
        {
            // pgk.exe is passed as a relative path, so mono finds it in the WorkingDirectory the
            // files were copied into.
            ProcessStartInfo start = new ProcessStartInfo("mono", "pgk.exe " + args)
            {
                WorkingDirectory = dir,
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                StandardOutputEncoding = Encoding.UTF8
            };
            // MONO_IOMAP=all lets Mono resolve Windows-style paths with backslashes or mismatched
            // case; LANG and the UTF-8 output encoding keep the Chinese text intact.
            start.EnvironmentVariables["MONO_IOMAP"] = "all";
            start.EnvironmentVariables["LANG"] = "C.UTF-8";
            using (Process p = Process.Start(start))
            {
                // Closing stdin first makes any console read in pgk get end of input instead of
                // waiting, and stdout is drained before WaitForExit so a full pipe cannot stall
                // the child.
                p.StandardInput.Close();
                string output = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                return output;
            }
        }

        [Fact]
        public void HelpPrintsTheOptions()
        {
            string output = Run("-h");
            Assert.Contains("-l/--list", output);
            Assert.Contains("-i/--install", output);
            Assert.DoesNotContain(ErrorLine, output);
        }

        [Theory]
        [InlineData("")]
        [InlineData("-x")]
        [InlineData("-i")]
        [InlineData("-l")]
        public void WrongArgumentsPrintTheErrorLine(string args)
        {
            Assert.Contains(ErrorLine, Run(args));
        }

        [Fact]
        public void ListPrintsEachNameAndDescriptionInOrder()
        {
            File.WriteAllText(Path.Combine(dir, "softlist.ini"), "[softlink]\nsl0=file:///a.zip\nsl1=file:///b.7z\n" +
                "[softname]\nsn0=alpha\nsn1=beta\n[softinfo]\nsi0=第一个\nsi1=第二个\n");
            // Expects one "name description" line per index in order, each ended by \r\n, even
            // though the INI itself uses \n.
            Assert.Contains("alpha 第一个\r\nbeta 第二个\r\n", Run("-l"));
        }

        [Fact]
        public void InstallUnpacksIntoSoftAndDeletesTheArchive()
        {
            string repo = Path.Combine(dir, "repo");
            Directory.CreateDirectory(repo);
            foreach (string name in new[] { "hello", "hellotwo" })
                using (ZipArchive archive = ZipFile.Open(Path.Combine(repo, name + ".zip"), ZipArchiveMode.Create))
                using (StreamWriter writer = new StreamWriter(archive.CreateEntry("tool/bin/" + name + ".txt").Open()))
                    writer.Write(name);
            File.WriteAllText(Path.Combine(dir, "softlist.ini"), "[softlink]\nsl0=file://" + repo + "/hello.zip\nsl1=file://" + repo +
                "/hellotwo.zip\n[softname]\nsn0=hello\nsn1=hellotwo\n[softinfo]\nsi0=hello tool\nsi1=another tool\n");

            Run("-i hello");

            Assert.Equal("hello", File.ReadAllText(Path.Combine(dir, "soft", "tool", "bin", "hello.txt")));
            //只装名字完全相同的那一个，不装名字里含有它的 hellotwo
            Assert.False(File.Exists(Path.Combine(dir, "soft", "tool", "bin", "hellotwo.txt")));
            Assert.False(File.Exists(Path.Combine(dir, "hello.zip")));
        }
    }
}
