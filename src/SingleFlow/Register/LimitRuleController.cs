/*
 * Applies usage limits for unregistered users, based on a free-use count and a total-time rule
 * from the permission services. RegisterEvent stores the entity whose actions show the prompts;
 * until it is called, or if it is null, the checks still run but show nothing. CheckingExport
 * always answers through the request's callback. CheckingOperate shows the time-limit prompt at
 * most once, because _IsCheckingOperate latches to false until ResetOperate sets it back.
 */
using SelneTro.Bridge.Models;
using SelneTro.DependencyInjection;
using SelneTro.LogFactory;
using SelneTro.LogFactory.ITF;
using SelneTro.Permission;
using System;
using System.Windows;

namespace SelneTro.Bridge.SingleFlow.Register
{
    internal class LimitRuleController
    {
        private ILog _Logger;
        private IRegister _Register;
        private IBuyRule _BuyRule;
        private IFreeRule _FreeRule;
        private LimitEventRequestEntity _LimitEntity;
        /// <summary>
        /// Starts true; set to false when the time-limit prompt is shown, which makes every later
        /// CheckingOperate return at once until ResetOperate is called.
        /// </summary>
        private bool _IsCheckingOperate = true;

        public LimitRuleController()
        {
            _Logger = Application.Current.GetService<ILog>();
            _Register = Application.Current.GetService<IRegister>();
            _BuyRule = Application.Current.GetService<IBuyRule>();
            _FreeRule = Application.Current.GetService<IFreeRule>();
        }

        public void RegisterEvent(LimitEventRequestEntity entity)
        {
            _LimitEntity = entity;
        }

        public void CheckingExport(CheckingExportRequestEntity entity)
        {
            bool iscontinue = false;
            // All four licence details are discarded; only the yes/no result matters here. A
            // missing service counts as not registered.
            bool isregister = _Register?.IsRegister(out _, out _, out _, out _) ?? false;
            if (!WithInFreeNum() && !isregister)
            {
                // The time rule is consulted only for a user who is outside the free count and not
                // registered. The value 25 is passed as given.
                iscontinue = _BuyRule?.LimitTotalTimeRule(entity.TotalTime, 25) ?? false;
                if (iscontinue)
                {
                    _LimitEntity?.ShowExportAction?.Invoke();
                }
            }
            // The callback gets true (the export may go on) when the user is registered, within the
            // free count or under the time limit, and false after the limit prompt.
            entity?.CalBackAction?.Invoke(!iscontinue);
        }

        public void CheckingOperate(long totalFrame)
        {
            if (!_IsCheckingOperate)
                return;
            if (!WithInFreeNum())
            {
                // Here the time rule is checked first and registration only when the rule is hit,
                // which is the reverse of the order in CheckingExport.
                bool iswithin = _BuyRule?.LimitTotalTimeRule(totalFrame, 25) ?? false;
                if (iswithin)
                {
                    bool isregister = _Register?.IsRegister(out _, out _, out _, out _) ?? false;
                    if (!isregister)
                    {
                        _IsCheckingOperate = false;
                        _LimitEntity?.ShowTimeLimitAction?.Invoke();
                    }
                }
            }
        }

        /// <summary>As CheckingOperate(totalFrame); when it shows the time-limit prompt, upgradeAction follows it.</summary>
        public void CheckingOperate(long totalFrame, Action upgradeAction)
        {
            // The flag is captured before the check so that upgradeAction runs only on the call
            // that flips the latch from true to false. The first over-limit call shows the prompt
            // and runs upgradeAction; later calls return early, and neither the prompt nor
            // upgradeAction runs again.
            bool checking = _IsCheckingOperate;
            CheckingOperate(totalFrame);
            if (checking && !_IsCheckingOperate)
                upgradeAction?.Invoke();
        }

        public void CheckingExportComplete()
        {
            try
            {
                // Any exception from counting the export is logged as an error and swallowed, so
                // export completion never throws from here.
                _FreeRule?.LimitExportFreeNum();
            }
            catch (Exception e)
            {
                _Logger.Log(LogType.ERROR, e.Message, e);
            }
        }

        public void ResetOperate()
        {
            if (!_IsCheckingOperate)
            {
                _IsCheckingOperate = true;
            }
        }

        private bool WithInFreeNum()
        {
            // A missing free-rule service gives false, so the user is treated as outside the free
            // count.
            bool withinNum = _FreeRule?.LimitFreeNum() ?? false;
            return withinNum;
        }
    }
}
