using System;
using System.Windows;
using SelneTro.Bridge;
using SelneTro.Communication;

namespace SelneTro.App
{
    /// <summary>
    /// The program's start: runs the AppStart routes through Entry and AppStart.Exit on exit.
    /// </summary>
    public class App : Application
    {
        [STAThread]
        public static void Main()
        {
            new App { ShutdownMode = ShutdownMode.OnExplicitShutdown }.Run();
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            Call(APIRoute.AppStart_InitRunEnvironment);
            // LoadingData waits for the register resources that StartResourceTask begins to copy.
            Call(APIRoute.AppStart_StartResourceTask);
            // No services of the UI to add to the collection.
            Call(APIRoute.AppStart_LoadingData);
            foreach (EPort port in new[] { EPort.CutMain, EPort.Preview, EPort.CutOfRender })
                Call(APIRoute.AppStart_StartCppService, port);
        }

        protected override void OnExit(ExitEventArgs e)
        {
            Call(APIRoute.AppStart_Exit);
            base.OnExit(e);
        }

        private static void Call(string path, object data = null)
        {
            Entry.Instance.CallApi(new RequestEntity { Path = path, Data = data });
        }
    }
}
