// Stand-in for the analytics (GA) service: nothing is sent anywhere; what it is asked to record is only logged.
using System;
using SelneTro.GAService.ITF;
using SelneTro.GAService.Models;
using SelneTro.Infrastructure.Interfaces;
using SelneTro.LogFactory;
using SelneTro.LogFactory.ITF;
using SelneTro.Permission;

namespace SelneTro.GAService.Impl
{
    public class GAServiceImpl : IGAService
    {
        private readonly ILog _log;
        private readonly ProductRegisterCommand _register;
        private readonly RecordGAImpl _recordGA;

        public GAServiceImpl(ILog log, ProductRegisterCommand register, RecordGAImpl recordGA)
        {
            _log = log;
            _register = register;
            _recordGA = recordGA;
        }

        public void RecordBehavior(RecordBaseModel model) => throw new NotImplementedException();
    }

    /// <summary>Analytics stand-in: no tracking server is contacted; a launch ping is only written to the log.</summary>
    public class RecordGAImpl : IRecordGA
    {
        private readonly ILog _log;

        public RecordGAImpl(ILog log)
        {
            _log = log;
        }

        public void DisplayRecord(string url) => throw new NotImplementedException();

        public void HideRecordAsync(string url)
        {
            _log.Log(LogType.INFO, "GA record (not sent): " + url);
        }
    }
}
