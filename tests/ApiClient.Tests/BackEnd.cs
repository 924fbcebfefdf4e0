/*
 * Shared xUnit fixture for the "Back end" collection: starts the stub service as a child process,
 * reads its address from the output, registers the API clients in IoC, then connects, logs in and
 * claims instance 1, so each test class starts signed in. Parallel runs are off because tests
 * change the static licence flag and the claimed session.
 */
using System.Diagnostics;
using System.Reflection;
using TELVILIO.ApiClient;
using TELVILIO.ServiceCommon;
using TELVILIO.ServiceCommon.Attributes;
using TELVILIO.Utils;
using UT.Models;
using Xunit;

[assembly: AssemblyApplication("UTADMIN")]
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ApiClient.Tests
{
    public class TestUserApiClient : utuserApiClientBase
    {
    }

    public class TestSessionApiClient : utsessionhdrApiClientBase
    {
    }

    /// <summary>The context of a caller whose thread is blocked: work posted to it never runs.</summary>
    public class BlockedContext : SynchronizationContext
    {
        /// <summary>
        /// Since the callback is dropped, code that blocks until such a continuation runs never
        /// returns.
        /// </summary>
        public override void Post(SendOrPostCallback d, object state)
        {
        }
    }

    [CollectionDefinition("Back end")]
    public class BackEndCollection : ICollectionFixture<BackEnd>
    {
    }

    /// <summary>
    /// Starts the stand-in back end on a free port and signs in as a caller does, behind the licence check.
    /// </summary>
    public class BackEnd : IDisposable
    {
        private Process stub;

        public string Url { get; private set; }

        public string Token { get; private set; }

        public BackEnd()
        {
            SetVerified(true);
            Assembly.SetEntryAssembly(typeof(BackEnd).Assembly);

            // Port 0 lets the OS pick a free port, so the address is known only from the "Now
            // listening on:" line, hence the redirected output.
            stub = new Process() { StartInfo = new ProcessStartInfo("dotnet", "UtService.dll --urls http://127.0.0.1:0") { WorkingDirectory = AppContext.BaseDirectory, RedirectStandardOutput = true } };
            TaskCompletionSource<string> listening = new TaskCompletionSource<string>();
            stub.OutputDataReceived += (sender, e) =>
            {
                if (e.Data != null && e.Data.Contains("Now listening on: "))
                    listening.TrySetResult(e.Data.Substring(e.Data.IndexOf("http")) + "/");
            };
            stub.Start();
            stub.BeginOutputReadLine();
            if (!listening.Task.Wait(TimeSpan.FromSeconds(60)))
                throw new TimeoutException("The stub back end did not start.");
            Url = listening.Task.Result;

            IoC.Register<IutuserApiClientBase, TestUserApiClient>();
            IoC.Register<IutsessionhdrApiClientBase, TestSessionApiClient>();
            IoC.Register<IutappApiClientBase, utappApiClientBase>();
            IoC.Register<IutinstanceApiClientBase, utinstanceApiClientBase>();
            IoC.Register<IutmenuApiClientBase, utmenuApiClientBase>();
            IoC.Register<IutobjectApiClientBase, utobjectApiClientBase>();
            IoC.Register<IutscreenApiClientBase, utscreenApiClientBase>();

            // Order matters: CreateConnection stores the address the later calls use, and Login's
            // token, from a session the stub adds, is what ClaimSession presents.
            IoC.ResolveStatic<IutuserApiClientBase>().CreateConnection<utauthorizeddb>(Url);
            Token = IoC.ResolveStatic<IutuserApiClientBase>().Login("admin", "secret").Result.Data.Session.token;
            IoC.ResolveStatic<IutsessionhdrApiClientBase>().ClaimSession<utauthorizeddb>(Token, 1, Url);
        }

        /// <summary>Sets the licence check's own flag, as a verified licence would.</summary>
        public static void SetVerified(bool verified)
        {
            // A missing type or field gives null here, and the chained call then throws as the
            // fixture starts.
            typeof(utmenu).Assembly.GetType("TELVILIO.Licensing.Verification").GetField("VerifiedEU", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, verified);
        }

        public static int[] Keys(System.Collections.IList records)
        {
            // The unboxing cast needs every PrimaryKeyValue to be a boxed int; any other type
            // throws InvalidCastException.
            return records.Cast<IStaticModalBase>().Select(o => (int)o.PrimaryKeyValue).ToArray();
        }

        public void Dispose()
        {
            stub.Kill();
        }
    }
}
