/*
 * Runs an end-to-end upload against a local FTP server started as a python3 pyftpdlib process on a
 * free loopback port. It sets up three entries: right password, wrong password, and disabled. Then
 * it checks that exactly one identical copy arrives, and what each entry's Logs holds.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

namespace JpegProp.Tests
{
    public class UploadTests
    {
        /// <summary>
        /// Port 0 lets the OS choose a free port, which is read and then released for the server.
        /// </summary>
        static int FreePort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        static Process StartFtpServer(int port, string root)
        {
            // Binds to loopback on the chosen port, with write access under root and one account
            // matching the "Good" entry.
            Process server = Process.Start(new ProcessStartInfo("/usr/bin/python3",
                "-m pyftpdlib -i 127.0.0.1 -p " + port + " -w -d " + root + " -u stock -P secret")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            });
            // Both outputs are redirected, so they are drained asynchronously to keep the pipes
            // from filling and stalling the server.
            server.BeginOutputReadLine();
            server.BeginErrorReadLine();
            // Polls up to 100 times at 100 ms intervals, about 10 seconds, until a TCP connect
            // succeeds.
            for (int i = 0; i < 100; i++)
            {
                try
                {
                    using (new TcpClient("127.0.0.1", port))
                        return server;
                }
                catch (SocketException)
                {
                    Thread.Sleep(100);
                }
            }
            // The process is killed before the timeout is thrown, so it is not left running.
            server.Kill();
            throw new TimeoutException("pyftpdlib did not start");
        }

        [Fact]
        public void PhotoGoesToActiveStocksAndEachLogsTheReply()
        {
            string work = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            string root = Path.Combine(work, "ftp");
            // The server root is the ftp folder, so the photos subfolder must exist to receive
            // uploads.
            Directory.CreateDirectory(Path.Combine(root, "photos"));
            string photo = Path.Combine(work, "sea.jpg");
            byte[] bytes = { 0xFF, 0xD8, 0xFF, 0xE0, 1, 2, 3, 0, 0xFF, 0xD9 };
            File.WriteAllBytes(photo, bytes);
            int port = FreePort();
            Process server = StartFtpServer(port, root);
            try
            {
                using (Form1 form = new Form1())
                {
                    string address = "ftp://127.0.0.1:" + port + "/photos";
                    // Drops the entries loaded from Stocks.xml, so only these three take part.
                    form.stocks.Clear();
                    form.stocks.Add(new StockProperty("Good") { Address = address, User = "stock", Password = "secret", isActive = true });
                    form.stocks.Add(new StockProperty("Wrong") { Address = address, User = "stock", Password = "wrong", isActive = true });
                    // isActive is left unset, so this entry must be skipped.
                    form.stocks.Add(new StockProperty("Off") { Address = address, User = "stock", Password = "secret" });

                    form.UploadToStocks(photo);

                    // Exactly one file in the whole tree shows that the wrong-password and
                    // disabled entries wrote nothing.
                    Assert.Equal(new[] { Path.Combine(root, "photos", "sea.jpg") }, Directory.GetFiles(root, "*", SearchOption.AllDirectories));
                    Assert.Equal(bytes, File.ReadAllBytes(Path.Combine(root, "photos", "sea.jpg")));
                    // Matches the log format "name: reply" with a 226 success reply.
                    Assert.Contains("sea.jpg: 226", form.stocks[0].Logs);
                    // The rejected login surfaces as an exception whose message carries the FTP
                    // 530 code.
                    Assert.Contains("530", form.stocks[1].Logs);
                    Assert.Null(form.stocks[2].Logs);
                }
            }
            finally
            {
                // The server is stopped and awaited before the folder is deleted, so no file is
                // still in use.
                server.Kill();
                server.WaitForExit();
                Directory.Delete(work, true);
            }
        }
    }
}
