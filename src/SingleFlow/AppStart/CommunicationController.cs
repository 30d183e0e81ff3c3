/*
 * Starts the three external service ports and a hardware-information load, each on its own task,
 * through an IPCContainer supplied by the caller, and lets callers wait for them. StartService and
 * StartHardware store tasks that the matching Wait methods later block on, so each start call must
 * come before its wait. KillService ends server processes that are already running, found by
 * process name, before a fresh start.
 */
using SelneTro.DependencyInjection;
using SelneTro.LogFactory;
using SelneTro.LogFactory.ITF;
using SelneTro.Communication;
using SelneTro.Communication.ITF;
using System;
using System.Threading.Tasks;
using System.Diagnostics;
using SelneTro.Common.Utls;

namespace SelneTro.Bridge.SingleFlow.AppStart
{
    internal class CommunicationController : IDisposable
    {
        /// <summary>
        /// cpp主程序服务任务
        /// </summary>
        private Task _MainServiceTask;
        /// <summary>
        /// cpp预览服务任务
        /// </summary>
        private Task _PreviewServiceTask;
        /// <summary>
        /// cpp裁剪服务任务
        /// </summary>
        private Task _CutServiceTask;

        private Task _HardwareTask;

        private IPCContainer _ipcContainer;

        public CommunicationController(IPCContainer container)
        {
            _ipcContainer = container;
        }

        /// <summary>
        /// 开始启动端口服务
        /// </summary>
        internal void StartService()
        {
            // Each port starts on its own task, so the three launches run at the same time; the
            // tasks stay in fields for WaitServiceComplete.
            _MainServiceTask = Task.Factory.StartNew(() =>
            {
                _ipcContainer.Start(EPort.CutMain);
            });
            _PreviewServiceTask = Task.Factory.StartNew(() =>
            {
                _ipcContainer.Start(EPort.Preview);
            });
            _CutServiceTask = Task.Factory.StartNew(() =>
            {
                _ipcContainer.Start(EPort.CutOfRender);
            });
        }

        /// <summary>
        /// 等待server服务启动完成
        /// </summary>
        /// <returns></returns>
        internal bool WaitServiceComplete()
        {
            // Returns false without waiting when StartService has not run.
            if (_MainServiceTask == null || _PreviewServiceTask == null || _CutServiceTask == null)
                return false;
            int time = 120000;
            // 120000 ms is two minutes. The call returns false on timeout and throws an
            // AggregateException if any start faulted.
            return Task.WaitAll(new Task[] { _MainServiceTask, _PreviewServiceTask, _CutServiceTask }, time);
        }

        internal void StartHardware()
        {
            _HardwareTask = Task.Factory.StartNew(() =>
            {
                _ipcContainer?.LoadHardwareInfo();
            });
        }

        internal void WaitHardwareComplete()
        {
            // Waits up to 10 seconds and does not report a timeout. It returns at once if
            // StartHardware was never called.
            _HardwareTask?.Wait(10000);
        }


        /// <summary>
        /// 停止所有C++模块
        /// </summary>
        internal void StopAllCppProcess()
        {
            _ipcContainer?.StopAll();
        }


        /// <summary>
        /// 关闭之前启动的程序
        /// </summary>
        /// <param name="logger"></param>
        /// <returns></returns>
        internal void KillService(ILog logger)
        {
            try
            {
                // The outer try catches failures of the process lookup itself. The inner try keeps
                // one failed kill from stopping the loop over the remaining processes.
                foreach (Process p in Process.GetProcessesByName("SolreVioSelneTroServer"))
                {
                    if (!p.HasExited)
                    {
                        try
                        {
                            // The process handle is passed to the helper as an int; the process id
                            // is used only in the log messages.
                            ProccessUtil.KillProccess(p.Handle.ToInt32());
                            logger.Log(LogType.DBG, string.Format("close SolreVioSelneTroServer process id {0} end.", p.Id));
                        }
                        catch (Exception ex)
                        {
                            logger.Log(LogType.WRN, string.Format("close SolreVioSelneTroServer process id {0} exception.", p.Id), ex);
                        }
                        finally
                        {
                            p.Dispose();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Log(LogType.WRN, "Process getprocess fail.", ex);
            }
        }

        /// <summary>
        /// 资源释放
        /// </summary>
        public void Dispose()
        {
            // Task.Dispose throws InvalidOperationException for a task that hasn't completed, so
            // this relies on the waits above having finished.
            _MainServiceTask?.Dispose();
            _PreviewServiceTask?.Dispose();
            _CutServiceTask?.Dispose();
            _HardwareTask?.Dispose();
        }
    }
}
