// Stands in for the database update server that the About page asks (AboutPage.CheckDBversion and
// DownloadDatabase): an FTP server on 127.0.0.1 that takes the page's TLS (AUTH TLS) with a
// self-signed certificate for localhost, accepts only the user name and password the page sends,
// and serves DragonDB/DBVersion.dat and DragonDB/DragonDB.zip, made at start from the text files
// beside this program.
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Claims;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using FubarDev.FtpServer;
using FubarDev.FtpServer.AccountManagement;
using FubarDev.FtpServer.FileSystem.DotNet;
using Microsoft.Extensions.DependencyInjection;

namespace DBUpdateServer
{
    internal class Program
    {
        private static readonly string[] Lists = { "Dragon.dat", "Internet.dat", "Entertainment.dat" };

        private static async Task Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 2121;
            string root = Path.Combine(Path.GetTempPath(), "DBUpdateServer");
            MakeDatabase(AppContext.BaseDirectory, Path.Combine(root, "DragonDB"));
            X509Certificate2 certificate = LoadCertificate(Path.Combine(Path.GetTempPath(), "DBUpdateServer.pfx"));

            var services = new ServiceCollection();
            services.Configure<DotNetFileSystemOptions>(opt => opt.RootPath = root);
            services.Configure<FtpServerOptions>(opt =>
            {
                opt.ServerAddress = "127.0.0.1";
                opt.Port = port;
            });
            services.Configure<AuthTlsOptions>(opt => opt.ServerCertificate = certificate);
            services.AddFtpServer(builder => builder.UseDotNetFileSystem());
            services.AddSingleton<IMembershipProvider, UpdateUserMembershipProvider>();

            using (var provider = services.BuildServiceProvider())
            {
                var host = provider.GetRequiredService<IFtpServerHost>();
                await host.StartAsync(CancellationToken.None);
                Console.WriteLine($"Update server on ftp://127.0.0.1:{port}/DragonDB, serving {root}. Press Ctrl+C to stop.");
                await Task.Delay(Timeout.Infinite);
            }
        }

        // DBVersion.dat and the zip the About page unpacks: its top folder is DragonDB and holds the lists.
        private static void MakeDatabase(string source, string target)
        {
            Directory.CreateDirectory(target);
            File.WriteAllLines(Path.Combine(target, "DBVersion.dat"), ServedLines(Path.Combine(source, "DBVersion.dat")));

            string zipFile = Path.Combine(target, "DragonDB.zip");
            File.Delete(zipFile);
            using (ZipArchive zip = ZipFile.Open(zipFile, ZipArchiveMode.Create))
            {
                foreach (string list in Lists)
                {
                    using (var writer = new StreamWriter(zip.CreateEntry("DragonDB/" + list).Open()))
                    {
                        foreach (string line in ServedLines(Path.Combine(source, list)))
                        {
                            writer.WriteLine(line);
                        }
                    }
                }
            }
        }

        // Made once and kept outside the served folder, with its public part in DBUpdateServer.cer,
        // so that the machine running the program can trust it once.
        private static X509Certificate2 LoadCertificate(string pfxFile)
        {
            if (!File.Exists(pfxFile))
            {
                using (RSA key = RSA.Create(2048))
                {
                    var request = new CertificateRequest("CN=localhost", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
                    var names = new SubjectAlternativeNameBuilder();
                    names.AddDnsName("localhost");
                    request.CertificateExtensions.Add(names.Build());
                    using (X509Certificate2 certificate = request.CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddYears(5)))
                    {
                        File.WriteAllBytes(pfxFile, certificate.Export(X509ContentType.Pfx));
                        File.WriteAllBytes(Path.ChangeExtension(pfxFile, ".cer"), certificate.Export(X509ContentType.Cert));
                    }
                }
            }

            return X509CertificateLoader.LoadPkcs12FromFile(pfxFile, null);
        }

        private static string[] ServedLines(string file)
        {
            return File.ReadAllLines(file).Where(line => !line.StartsWith("#")).ToArray();
        }
    }

    /// <summary>Accepts only the credentials AboutPage sends.</summary>
    internal class UpdateUserMembershipProvider : IMembershipProvider
    {
        public Task<MemberValidationResult> ValidateUserAsync(string username, string password)
        {
            if (username != "FTP_USER" || password != "FTP_PASSWORD")
            {
                return Task.FromResult(new MemberValidationResult(MemberValidationStatus.InvalidLogin));
            }

            var user = new ClaimsPrincipal(new ClaimsIdentity(new[] { new Claim(ClaimTypes.Name, username) }, "password"));
            return Task.FromResult(new MemberValidationResult(MemberValidationStatus.AuthenticatedUser, user));
        }
    }
}
