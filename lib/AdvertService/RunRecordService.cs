/*
 * Records a run's start and end as info log lines, each stamped with the local time in
 * year-month-day hour:minute:second form.
 */
using System;
using SelneTro.Bll.Interfaces;
using SelneTro.LogFactory;
using SelneTro.LogFactory.ITF;

namespace SelneTro.AdvertService
{
    public class RunRecordService : IRunRecordService
    {
        private readonly ILog _log;

        public RunRecordService(ILog log)
        {
            _log = log;
        }

        public void RecordRunStart()
        {
            // The time is local, not UTC, and the text carries no time zone.
            _log.Log(LogType.INFO, "run start " + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
        }

        public void RecordRunEnd()
        {
            _log.Log(LogType.INFO, "run end " + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
        }
    }
}
