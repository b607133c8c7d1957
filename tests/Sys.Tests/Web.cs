/*
 * Builds a temporary ASP.NET site for the tests. The constructor copies the test assemblies and
 * two settings files into a fresh root, creates xplat1 from SysCore's schema script, starts the
 * database server on a free port, writes that port into site.xml and then creates the hosted
 * domain. Run crosses into that domain through the Host proxy and executes a delegate inside a
 * synthetic request with a new session. Dispose kills the server and deletes the root.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Web;
using System.Web.Hosting;
using System.Web.SessionState;
using Xunit;

namespace Sys.Tests
{
    /// <summary>
    /// The project's libraries in a real hosted ASP.NET domain (a test web root holding them in bin/), whose
    /// site.xml points SqlUtil at the SQL Server stand-in in stubs/, started on a free loopback port with a
    /// fresh data folder and xplat1 made from SysCore's own schema script.
    /// </summary>
    public sealed class Web : IDisposable
    {
        public readonly string Root;
        readonly Process server;
        readonly Host host;

        public Web()
        {
            string bin = AppDomain.CurrentDomain.BaseDirectory;
            string repo = bin;
            while (!File.Exists(Path.Combine(repo, "Sys.sln"))) repo = Path.GetDirectoryName(repo.TrimEnd('/'));
            // For an output folder such as bin/Debug/net10.0/ this yields Debug, so the server
            // assembly is taken from the same build configuration.
            string configuration = new DirectoryInfo(bin).Parent.Name;
            string standIn = Path.Combine(repo, "stubs/SqlServer/bin", configuration, "net10.0/SqlServer.dll");

            Root = Path.Combine(Path.GetTempPath(), "sys-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(Root, "bin"));
            foreach (string dll in Directory.GetFiles(bin, "*.dll")) File.Copy(dll, Path.Combine(Root, "bin", Path.GetFileName(dll)));
            Copy(repo, "web/App_Data/site.xml");
            Copy(repo, "web/System/Config/DevelopModel.xml");
            string data = Path.Combine(Root, "data");

            // The schema script must exit with 0 before the server starts on the same data folder.
            Process script = Start(standIn, "--data " + data + " --catalog xplat1 --script " + Path.Combine(repo, "002_SysCore/sql/schema.sql"));
            script.WaitForExit();
            Assert.Equal(0, script.ExitCode);
            server = Start(standIn, "--data " + data + " --port 0");
            // Blocks until the server prints its first line and takes the second comma-separated
            // field as the port, so a line a,51234 gives 51234.
            string port = server.StandardOutput.ReadLine().Split(',')[1];
            Setting("App_Data/site.xml", "db_ip", "127.0.0.1," + port);
            Develop(true);

            // Created last, once bin and both edited settings files are in Root; the returned
            // object is a proxy into the new domain.
            host = (Host)ApplicationHost.CreateApplicationHost(typeof(Host), "/", Root);
        }

        void Copy(string repo, string file)
        {
            // Substring(4) drops the leading web/, so web/App_Data/site.xml lands at
            // Root/App_Data/site.xml.
            Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(Root, file.Substring(4))));
            File.Copy(Path.Combine(repo, file), Path.Combine(Root, file.Substring(4)));
        }

        static Process Start(string dll, string args) =>
            Process.Start(new ProcessStartInfo("dotnet", "\"" + dll + "\" " + args) { UseShellExecute = false, RedirectStandardOutput = true });

        /// <summary>Sets one tag of a settings file in the test web root.</summary>
        public void Setting(string file, string tag, string value)
        {
            string path = Path.Combine(Root, file);
            var doc = new System.Xml.XmlDocument();
            doc.Load(path);
            // Only the first element with that tag is changed; if none exists the list yields null
            // and this throws.
            doc.GetElementsByTagName(tag)[0].InnerText = value;
            doc.Save(path);
        }

        void Develop(bool on) => Setting("System/Config/DevelopModel.xml", "develop_model", on ? "True" : "False");

        /// <summary>Runs body with develop_model False, as a site runs outside develop mode, then turns it back on.</summary>
        public string RunOutsideDevelopMode(Action body)
        {
            Develop(false);
            try
            {
                return Run(body);
            }
            finally
            {
                Develop(true);
            }
        }

        /// <summary>Runs body as a page would, in a request for url with a fresh session; returns what it wrote.</summary>
        public string Run(Action body, string url = "http://localhost/Default.aspx") => host.Run(body, url);

        public void Dispose()
        {
            if (!server.HasExited) server.Kill();
            Directory.Delete(Root, true);
        }
    }

    public class Host : MarshalByRefObject
    {
        /// <summary>
        /// A null lease keeps the remoting proxy held by Web from expiring between tests.
        /// </summary>
        public override object InitializeLifetimeService() => null;

        public string Run(Action body, string url)
        {
            var uri = new Uri(url);
            var output = new StringWriter();
            var context = new HttpContext(new Request(uri, output));
            // A new in-process session with id test and a 20-minute timeout, so each Run starts
            // with an empty session.
            SessionStateUtility.AddHttpSessionStateToContext(context, new HttpSessionStateContainer("test",
                new SessionStateItemCollection(), new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
            HttpContext.Current = context;
            try
            {
                body();
                context.Response.Flush();
            }
            catch (Exception e)
            {
                // Rethrown as a plain Exception carrying the original's full text and stack trace.
                throw new Exception(e.ToString());
            }
            finally
            {
                HttpContext.Current = null;
            }
            return output.ToString();
        }

        class Request : SimpleWorkerRequest
        {
            readonly Uri uri;
            /// <summary>
            /// The path loses its leading slash and the query its question mark, so
            /// /Default.aspx?a=1 becomes page Default.aspx with query a=1.
            /// </summary>
            public Request(Uri uri, TextWriter output) : base(uri.AbsolutePath.TrimStart('/'), uri.Query.TrimStart('?'), output) { this.uri = uri; }
            public override string GetServerName() => uri.Host;
            public override string GetKnownRequestHeader(int index) => index == HeaderHost ? uri.Host : base.GetKnownRequestHeader(index);
        }
    }

    [CollectionDefinition("web")]
    public class WebCollection : ICollectionFixture<Web> { }
}
