/*
 * Tests SoftwareUpdateService and ChangelogDownloader against servers on the loopback address. In
 * most tests a LocalServer serves the products XML, changelogs and a setup file from registered
 * paths, with ProductsXml formatted to point at that server. The tests cover choosing the next
 * newer version, falling back from https to http, rejecting an untrusted certificate, listing
 * older versions, detecting the changelog format, downloading the setup file, limiting the
 * automatic check through a registry value, and the exceptions raised for each kind of failure.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Xunit;

namespace SoftwareUpdate.Tests
{
    public class SoftwareUpdateServiceTests
    {
        const string ProductsXml = @"<?xml version=""1.0"" encoding=""utf-8""?>
<Products>
  <Product ProductId=""SJT"" Version=""1.0.0.0"" Type=""Standard"" Url=""{0}/setup-1.0.exe"" />
  <Product ProductId=""SJT"" Version=""1.2.0.0"" Type=""Standard"" Url=""{0}/setup-1.2.exe"" ChangelogUrl=""{0}/changelog.md"" />
  <Product ProductId=""SJT"" Version=""2.0.0.0"" Type=""Standard"" Url=""{0}/setup-2.0.exe"" ChangelogUrl=""{0}/changelog.md"">
    <OlderVersions>
      <OlderVersion Version=""1.2.0.0"" Url=""{0}/setup-1.2.exe"" />
      <OlderVersion Version=""1.0.0.0"" Url=""{0}/setup-1.0.exe"" />
    </OlderVersions>
  </Product>
  <Product ProductId=""SJV"" Version=""3.0.0.0"" Type=""Beta"" Url=""{0}/sjv.exe"" />
</Products>";

        /// <summary>
        /// Builds a service for one product, with the installed version parsed from text and the
        /// products XML read from the given URL.
        /// </summary>
        static SoftwareUpdateService Service(string url, string productId, string installed) =>
            new SoftwareUpdateService(new CurrentVersion { Version = new Version(installed) },
                new SoftwareUpdateServiceSettings { ProductId = productId, ProductStorageUrl = url });

        [Fact]
        public void ChecksForANewerVersionOverHttpWhenHttpsFails()
        {
            using (var server = new LocalServer())
            {
                // The XML names https URLs, the server speaks http only: the service falls back.
                server.Add("/products.xml", "text/xml", string.Format(ProductsXml, server.Https));
                var service = Service(server.Https + "/products.xml", "SJT", "1.2.0.0");

                var next = service.GetNextOnlineVersion();

                // useHttps turns false once the https request has failed and the http request has
                // succeeded.
                Assert.False(service.useHttps);
                Assert.Equal(new Version(2, 0, 0, 0), next.Version);
                Assert.Equal(SoftwareTypes.Standard, next.Type);
                Assert.True(next.IsNewerThan(service.CurrentVersion));
            }
        }

        [Fact]
        public void AnHttpsServerWithAnUntrustedCertificateIsNotAskedAgainOverHttp()
        {
            // One port: a TLS hello gets a self-signed certificate, a plain request the products XML.
            var dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
            foreach (var args in new[] { "req -x509 -newkey rsa:2048 -nodes -keyout key.pem -out cert.pem -subj /CN=127.0.0.1 -days 2",
                "pkcs12 -export -out cert.pfx -inkey key.pem -in cert.pem -passout pass:test -certpbe PBE-SHA1-3DES -keypbe PBE-SHA1-3DES -macalg sha1" })
                using (var openssl = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("openssl", args) { WorkingDirectory = dir, UseShellExecute = false, RedirectStandardError = true }))
                    openssl.WaitForExit();
            var certificate = new System.Security.Cryptography.X509Certificates.X509Certificate2(Path.Combine(dir, "cert.pfx"), "test");
            // Port 0 lets the system pick a free port; the chosen port is read back to build the
            // https URL.
            var listener = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var https = $"https://127.0.0.1:{((IPEndPoint)listener.LocalEndpoint).Port}";
            // Runs as a background thread so it does not keep the test process alive. Stopping the
            // listener makes AcceptTcpClient throw, and the outer catch ends the loop.
            new Thread(() =>
            {
                try
                {
                    while (true)
                        using (var client = listener.AcceptTcpClient())
                        {
                            var first = new byte[1];
                            // Peek reads the first byte without consuming it. 0x16 is the TLS
                            // handshake record type that opens a ClientHello, so TLS clients are
                            // told apart from plain HTTP requests.
                            client.Client.Receive(first, System.Net.Sockets.SocketFlags.Peek);
                            if (first[0] == 0x16)
                            {
                                // The client rejects the self-signed certificate, so the handshake
                                // fails, and the exception is swallowed so the loop keeps
                                // accepting.
                                try { new System.Net.Security.SslStream(client.GetStream()).AuthenticateAsServer(certificate); } catch (Exception) { }
                                continue;
                            }
                            var reader = new StreamReader(client.GetStream());
                            // Reads request lines up to the blank line that ends the headers. The
                            // request itself is not inspected.
                            while (reader.ReadLine() != "") { }
                            var xml = Encoding.UTF8.GetBytes(string.Format(ProductsXml, https));
                            var head = Encoding.ASCII.GetBytes($"HTTP/1.1 200 OK\r\nContent-Type: text/xml\r\nContent-Length: {xml.Length}\r\nConnection: close\r\n\r\n");
                            client.GetStream().Write(head, 0, head.Length);
                            client.GetStream().Write(xml, 0, xml.Length);
                        }
                }
                catch (Exception) { }
            }) { IsBackground = true }.Start();
            try
            {
                var service = Service(https + "/products.xml", "SJT", "1.2.0.0");
                Assert.Throws<ProductsXmlDownloadException>(() => service.GetNextOnlineVersion());
                // useHttps stays true: after a certificate failure the service does not retry over
                // http, even though this port would answer a plain request with the XML.
                Assert.True(service.useHttps);
                // With true as the second argument the https URL is used as given, so the
                // certificate failure surfaces as WebException.
                Assert.Throws<WebException>(() => ChangelogDownloader.Download(https + "/changelog.md", true));
            }
            finally
            {
                listener.Stop();
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void ListsOlderVersionsAndPicksTheInstalledOneToDownloadAgain()
        {
            using (var server = new LocalServer())
            {
                server.Add("/products.xml", "text/xml", string.Format(ProductsXml, server.Http));
                var service = Service(server.Http + "/products.xml", "SJT", "1.2.0.0");

                Assert.Equal("2.0.0.0", service.CurrentOnlineVersion.VersionString);
                Assert.Equal(new[] { "1.2.0.0", "1.0.0.0" }, service.CurrentOnlineVersion.OlderVersions.Select(o => o.VersionString));
                Assert.Equal(server.Http + "/setup-1.2.exe", service.GetCurrentVersion().Url);
            }
        }

        [Fact]
        public void DownloadsTheChangelogAndDetectsItsFormat()
        {
            using (var server = new LocalServer())
            {
                // The content type alone says nothing here, so the ".md" name leads to Markdown.
                // "/changelog" has no extension but is recognized as Markdown from its
                // text/markdown type. "/changes.txt" is sent in ISO-8859-1 and must be decoded
                // with that charset for "Ä" to come through.
                server.Add("/changelog.md", "application/octet-stream", "# 2.0\n- Ä added");
                server.Add("/changelog", "text/markdown; charset=utf-8", "# 2.0");
                server.Add("/changes.txt", "text/plain; charset=iso-8859-1", Encoding.GetEncoding("iso-8859-1").GetBytes("2.0: Änderung"));

                // https in the URL is replaced by http when the products XML came over http.
                var markdown = ChangelogDownloader.Download(server.Https + "/changelog.md", false);
                Assert.Equal(ChangelogFormat.Markdown, markdown.Format);
                Assert.Equal("# 2.0\n- Ä added", markdown.Text);
                Assert.Equal(ChangelogFormat.Markdown, ChangelogDownloader.Download(server.Http + "/changelog", true).Format);

                var text = ChangelogDownloader.Download(server.Http + "/changes.txt", true);
                Assert.Equal(ChangelogFormat.Text, text.Format);
                Assert.Equal("2.0: Änderung", text.Text);
            }
        }

        [Fact]
        public void DownloadsTheSetupFileToTheTemporaryFolder()
        {
            using (var server = new LocalServer())
            {
                var setup = new byte[] { 0x4D, 0x5A, 1, 2, 3 };
                server.Add("/products.xml", "text/xml", string.Format(ProductsXml, server.Https));
                server.Add("/setup-2.0.exe", "application/octet-stream", setup);
                var service = Service(server.Https + "/products.xml", "SJT", "1.2.0.0");

                // DownloadAndUpdateDialog.DownloadAndUpdate/DownloadFile, without the window.
                var onlineVersion = service.GetNextOnlineVersion();
                // The local file name is the last segment of the setup URL, here setup-2.0.exe in
                // the temporary folder.
                var downloadFilename = Path.Combine(Path.GetTempPath(), Path.GetFileName(onlineVersion.Url));
                if (!service.useHttps)
                    onlineVersion.Url = onlineVersion.Url.Replace("https://", "http://");
                using (var client = new WebClient())
                using (var done = new ManualResetEventSlim())
                {
                    client.DownloadDataCompleted += (s, e) => { File.WriteAllBytes(downloadFilename, e.Result); done.Set(); };
                    // The ticks appended as a query string make each request URL different; the
                    // server still serves the same path.
                    client.DownloadDataAsync(new Uri(onlineVersion.Url + string.Format("?{0}", DateTime.Now.Ticks)));
                    Assert.True(done.Wait(TimeSpan.FromSeconds(20)));
                }

                Assert.Equal(setup, File.ReadAllBytes(downloadFilename));
                File.Delete(downloadFilename);
            }
        }

        [Fact]
        public void AutomaticCheckRunsOncePerInterval()
        {
            using (var server = new LocalServer())
            {
                // A product id of its own, so the last-check value kept in the registry is this test's.
                var productId = "T" + Guid.NewGuid().ToString("N");
                server.Add("/products.xml", "text/xml", string.Format(ProductsXml, server.Http).Replace("\"SJV\"", "\"" + productId + "\""));
                var service = Service(server.Http + "/products.xml", productId, "2.0.0.0");
                try
                {
                    Assert.Equal("3.0.0.0", service.AutomaticallyCheckForUpdates()?.VersionString);
                    Assert.Null(service.AutomaticallyCheckForUpdates()); // within 7 days: skipped (exit -98)
                }
                finally
                {
                    // Opening the key returns null when it does not exist, hence the ?. check.
                    // With false, a missing value does not throw.
                    Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software\DALDEMEX-TIMING\SoftwareUpdate", true)?.DeleteValue("LastTimeCheckedForUpdates" + productId, false);
                }
            }
        }

        [Theory]
        [InlineData("SJT", "2.0.0.0", null)]      // same version online: none newer (exit -1)
        [InlineData("SJT", "2.1.0.0", null)]      // only older online (exit -1)
        [InlineData("SJT", "1.5.0.0", "2.0.0.0")] // newer Standard (exit 1)
        [InlineData("SJV", "2.9.0.0", "3.0.0.0")] // newer Beta (exit 2)
        public void NextVersionIsTheFirstNewerOne(string productId, string installed, string expected)
        {
            using (var server = new LocalServer())
            {
                server.Add("/products.xml", "text/xml", string.Format(ProductsXml, server.Http));
                var next = Service(server.Http + "/products.xml", productId, installed).GetNextOnlineVersion();

                Assert.Equal(expected, next?.VersionString);
                if (next != null)
                    Assert.Equal(productId == "SJV" ? SoftwareTypes.Beta : SoftwareTypes.Standard, next.Type);
            }
        }

        [Fact]
        public void FailuresRaiseTheirOwnExceptions()
        {
            using (var server = new LocalServer())
            {
                server.Add("/products.xml", "text/xml", string.Format(ProductsXml, server.Http));
                // The XML is cut off inside an element, so parsing fails and
                // InvalidProductsXmlException is raised.
                server.Add("/broken.xml", "text/xml", "<Products><Product ProductId=\"SJT\"");

                Assert.Throws<InvalidProductsXmlException>(() => Service(server.Http + "/broken.xml", "SJT", "1.0").GetOnlineVersions());
                // The XML is valid but has no product with id XYZ.
                Assert.Throws<ProductIdWasNotFoundException>(() => Service(server.Http + "/products.xml", "XYZ", "1.0").GetOnlineVersions());
            }
            // Built after the server has been disposed, on the port LocalServer.FreePort returns.
            // The download is expected to fail with ProductsXmlDownloadException.
            var unreachable = $"https://127.0.0.1:{LocalServer.FreePort()}/products.xml";
            Assert.Throws<ProductsXmlDownloadException>(() => Service(unreachable, "SJT", "1.0").GetOnlineVersions());
        }
    }
}
