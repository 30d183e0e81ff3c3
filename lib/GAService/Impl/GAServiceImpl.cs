// Stand-in for the analytics (GA) service: nothing is sent anywhere; what it is asked to record is kept and logged.
using System.Collections.Generic;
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

        /// <summary>What it was asked to record, oldest first.</summary>
        public List<RecordBaseModel> Records { get; } = new List<RecordBaseModel>();

        public void RecordBehavior(RecordBaseModel model)
        {
            lock (Records)
                Records.Add(model);
            _log.Log(LogType.INFO, "GA behavior (not sent): " + model?.GetType().Name);
        }
    }

    /// <summary>Analytics stand-in: no tracking server is contacted and no page is opened; the urls are kept and logged.</summary>
    public class RecordGAImpl : IRecordGA
    {
        private readonly ILog _log;

        public RecordGAImpl(ILog log)
        {
            _log = log;
        }

        /// <summary>The pages it was asked to show, oldest first.</summary>
        public List<string> Displayed { get; } = new List<string>();

        /// <summary>The pings it was asked to send, oldest first.</summary>
        public List<string> Recorded { get; } = new List<string>();

        public void DisplayRecord(string url)
        {
            lock (Displayed)
                Displayed.Add(url);
            _log.Log(LogType.INFO, "GA page (not opened): " + url);
        }

        public void HideRecordAsync(string url)
        {
            lock (Recorded)
                Recorded.Add(url);
            _log.Log(LogType.INFO, "GA record (not sent): " + url);
        }
    }
}
