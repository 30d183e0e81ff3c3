/*
 * Tests of the start-up jobs' work below Application: starting and stopping engine processes,
 * copying a changed register config into the cache, the first-run check behind
 * UserPreferencesService.ShowAD, and the online check without a key file. They change real files
 * under the PathUtils folders and a static flag, and they share the "Host" collection, so xUnit
 * runs them one at a time with that collection's other tests.
 */
using System;
using System.IO;
using System.Threading;
using SelneTro.Bll.Services;
using SelneTro.Bridge.SingleFlow.AppStart;
using SelneTro.Common.Utls;
using SelneTro.Communication;
using SelneTro.Communication.Impl;
using SelneTro.Communication.ITF;
using SelneTro.DependencyInjection;
using SelneTro.LogFactory.ITF;
using SelneTro.LogFactory.Impl.Log4Net;
using SelneTro.Permission;
using Xunit;

namespace SelneTro.Tests
{
    /// <summary>The AppStart jobs' logic beneath Application, with the calls the jobs make.</summary>
    [Collection("Host")]
    public class AppStartTests
    {
        [Fact]
        public void LoadingData_starts_the_three_engines_and_StopAllCppProcess_ends_them()
        {
            ILog log = new Log4NetImpl(PathUtils.LogPath);
            var cpp = new CPPContainer(log, PathUtils.CachePath, null, PathUtils.AppPath, PathUtils.RptFullPath);
            var communication = new CommunicationController(cpp);
            // Killing first means the ExistServer checks below can only pass for processes started
            // in this test.
            communication.KillService(log);
            communication.StartService();
            communication.StartHardware();
            Assert.True(communication.WaitServiceComplete());
            communication.WaitHardwareComplete();
            // WaitHardwareComplete's result is not checked; instead HardwareInfo is polled for up
            // to 60 seconds before the servers are looked at.
            Assert.True(SpinWait.SpinUntil(() => cpp.HardwareInfo != null, 60000));
            Assert.True(cpp.ExistServer(EPort.CutMain) && cpp.ExistServer(EPort.Preview) && cpp.ExistServer(EPort.CutOfRender));

            communication.StopAllCppProcess();
            Assert.False(cpp.ExistServer(EPort.CutMain) || cpp.ExistServer(EPort.Preview) || cpp.ExistServer(EPort.CutOfRender));
        }

        [Fact]
        public void StartCppService_StopCppService_and_Exit_drive_the_registered_container()
        {
            // The controller works on the container registered in Host.Current, so the asserts
            // read the same instance it drives.
            var controller = new AppStartController();
            IPCContainer cpp = Host.Current.GetService<IPCContainer>();
            Assert.NotNull(Host.Current.GetService<ILog>());

            controller.StartService(EPort.ProfessionalBatchProcessor);
            Assert.True(cpp.ExistServer(EPort.ProfessionalBatchProcessor));
            controller.StopService(EPort.ProfessionalBatchProcessor);
            Assert.False(cpp.ExistServer(EPort.ProfessionalBatchProcessor));

            // Exit alone, with no StopService, is expected to end the Preview process started
            // here.
            controller.StartService(EPort.Preview);
            controller.Exit();
            Assert.False(cpp.ExistServer(EPort.Preview));
        }

        [Fact]
        public void StartResourceTask_copies_a_changed_register_config_to_the_cache()
        {
            string source = Path.Combine(PathUtils.PasCheckAppPath, "SelneTro.PasCheck.exe.config");
            // A fresh GUID in the content makes this file differ from any copy already in the
            // cache, so equal MD5 hashes below can only come from a copy made by this run.
            File.WriteAllText(source, "<configuration><!-- " + Guid.NewGuid() + " --></configuration>");

            new FileResourceController().InitRegisterResource(new Log4NetImpl(PathUtils.LogPath));

            string copy = Path.Combine(PathUtils.PasCheckCachePath, "SelneTro.PasCheck.exe.config");
            Assert.Equal(MD5Utl.GetFileMd5(source), MD5Utl.GetFileMd5(copy));
        }

        [Fact]
        public void InitRunEnvironment_shows_ads_on_the_first_run_only()
        {
            File.Delete(Path.Combine(PathUtils.CachePath, "FirstRun.mark"));
            // ShowAD is set false before each call, so only that call can make it true: the first
            // call, with no mark file, does, and the second does not.
            UserPreferencesService.ShowAD = false;
            new EnvironmentController().CheckSoftwareRunNumber();
            Assert.True(UserPreferencesService.ShowAD);

            UserPreferencesService.ShowAD = false;
            new EnvironmentController().CheckSoftwareRunNumber();
            Assert.False(UserPreferencesService.ShowAD);
        }

        [Fact]
        public void CheckOnlineResult_is_empty_for_a_copy_without_a_licence()
        {
            // Removing the key file from the cache gives a copy with no licence, for which the
            // result must be exactly empty.
            File.Delete(Path.Combine(PathUtils.PasCheckCachePath, "SelneTro.PasCheck.exe.key"));
            new ProductRegisterCommand(new Log4NetImpl(PathUtils.LogPath)).CheckingOnline(out string result);
            Assert.Equal(string.Empty, result);
        }
    }
}
