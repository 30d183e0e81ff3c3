/*
 * Drives the registration and usage-limit controllers of an unregistered copy, and the licence
 * command they rest on. Joined builds each controller without running its constructor, after
 * clearing the key file and cached role file, then fills its interface fields from what
 * DataServiceController registered in Host.Current. Licence replies are controlled by running a
 * LicenceServer on the configured port, by running nothing so the call fails, or by a raw
 * TcpListener sending one chosen reply. Outcomes are read through the callbacks on each request
 * entity and through the recorded GA calls.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using SelneTro.Bridge.Models;
using SelneTro.Bridge.SingleFlow.AppStart;
using SelneTro.Bridge.SingleFlow.Register;
using SelneTro.Common.Utls;
using SelneTro.DependencyInjection;
using SelneTro.GAService.Impl;
using SelneTro.GAService.ITF;
using SelneTro.GAService.Models;
using SelneTro.Infrastructure.Interfaces;
using SelneTro.LogFactory.Impl.Log4Net;
using SelneTro.Permission;
using SelneTro.Stubs.Licence;
using Xunit;

namespace SelneTro.Tests
{
    /// <summary>The Register jobs: RegisterController and LimitRuleController over the services DataServiceController registers.</summary>
    [Collection("Host")]
    public class RegisterTests
    {
        /// <summary>
        /// A well-formed code of five dash-separated groups of five. It is used wherever a code has
        /// to pass the format check and reach the server or the machine-code step.
        /// </summary>
        private const string Code = "ABCDE-12345-FGHIJ-67890-KLMNO";
        /// <summary>
        /// The port is the text after the first colon of the LicenceServer setting, so "host:9000"
        /// gives 9000. This throws during type initialization if the setting is missing or has no
        /// colon.
        /// </summary>
        private static readonly int LicencePort = int.Parse(ConfigurationManager.AppSettings["LicenceServer"].Split(':')[1]);
        /// <summary>
        /// One more than 25 × LimitSeconds. OverLimit - 1 is exactly that product and serves as the
        /// value just under the boundary.
        /// </summary>
        private static readonly long OverLimit = 25L * BuyRuleImpl.LimitSeconds + 1;
        /// <summary>
        /// The key file that the key-file test writes. Its presence changes what
        /// ProductRegisterCommand reports.
        /// </summary>
        private static string KeyPath => Path.Combine(PathUtils.PasCheckCachePath, "SelneTro.PasCheck.exe.key");

        // The controllers' constructors take the services from Application.Current (WPF, not run here): they are
        // made without it and given what DataServiceController registers, an unregistered copy with no export made.
        private static T Joined<T>()
        {
            // File.Delete does not throw when the file is absent. Both deletions stop a key or
            // role file left by an earlier test from changing the registration state.
            File.Delete(KeyPath);
            File.Delete(Path.Combine(PathUtils.CachePath, "SecurityRole.dat"));
            new DataServiceController();
            // No constructor or field initializer runs, so only the fields set below hold values
            // and every other field keeps its default.
            var controller = (T)FormatterServices.GetUninitializedObject(typeof(T));
            // Every non-public instance field typed as an interface is set to the registered
            // service of that type.
            foreach (FieldInfo field in typeof(T).GetFields(BindingFlags.NonPublic | BindingFlags.Instance).Where(f => f.FieldType.IsInterface))
                field.SetValue(controller, Host.Current.GetService(field.FieldType));
            // The ?. skips controllers that have no such field. RegisterController and
            // LimitRuleController share this helper.
            typeof(T).GetField("_IsCheckingOperate", BindingFlags.NonPublic | BindingFlags.Instance)?.SetValue(controller, true);
            // LoadUrl is called with no arguments when the type declares it. An exception it
            // throws surfaces as a TargetInvocationException.
            typeof(T).GetMethod("LoadUrl", BindingFlags.NonPublic | BindingFlags.Instance)?.Invoke(controller, null);
            return controller;
        }

        [Fact]
        public void IsRegister_CheckingExpired_and_GetMailUrl_report_an_unregistered_copy()
        {
            var register = Joined<RegisterController>();
            RegisterResponseEntity state = register.IsRegister();
            Assert.False(state.IsRegister);
            Assert.Equal("", state.LicenseCode);
            Assert.StartsWith(ProductRegisterCommand.ProductName, state.AppName);
            Assert.False(register.CheckingExpired());

            string mail = null;
            // The callback keeps the URL only when expired is false. A match with the mail_url
            // setting therefore shows both that the URL comes from configuration and that the copy
            // is not expired.
            register.GetMailUrl(new MailRequestEntity { MailAction = (expired, url) => mail = expired ? null : url });
            Assert.Equal(ConfigurationManager.AppSettings["mail_url"], mail);
        }

        [Fact]
        public void RecordShowRegisterGA_ShowOnlineRegister_and_ActivateURLs_are_recorded_not_opened()
        {
            var register = Joined<RegisterController>();
            register.RecordShowRegisterGA();
            register.ShowOnlineRegister();
            register.ActivateURL1();
            register.ActivateURL2();
            // Of the four calls, exactly one reaches IGAService, as a RegisterMenuClick, and the
            // other three land in IRecordGA.Displayed. The casts need GAServiceImpl and
            // RecordGAImpl to be the registered implementations.
            Assert.IsType<RegisterMenuClick>(Assert.Single(((GAServiceImpl)Host.Current.GetService<IGAService>()).Records));
            Assert.Equal(3, ((RecordGAImpl)Host.Current.GetService<IRecordGA>()).Displayed.Count);
        }

        [Fact]
        public void OnlineRegister_is_refused_by_the_licence_server_and_leaves_the_copy_unregistered()
        {
            var register = Joined<RegisterController>();
            var said = new List<string>();
            bool success = false, network = false;
            // The code is padded and lower case. Because the server's refusal arrives instead of
            // the invalid-code message, the controller must normalise the code before checking its
            // format.
            var request = new OnlineRegisterRequestEntity { LicenseCode = " abcde-12345-fghij-67890-klmno ", DialogMessageAction = (t, m) => said.Add(t + ": " + m), RegisterSuccessAction = () => success = true, NewworkAction = () => network = true };
            // The server listens only inside this using. The dialog text is joined as "title:
            // message".
            using (new LicenceServer(LicencePort))
                register.OnlineRegister(request);
            Assert.Equal(new[] { "Error: This license code cannot be activated." }, said);
            // A refusal calls neither the success nor the network callback.
            Assert.False(success || network);
            Assert.False(register.IsRegister().IsRegister);
        }

        [Fact]
        public void OnlineRegister_rejects_empty_and_malformed_codes_and_without_the_server_reports_the_network()
        {
            var register = Joined<RegisterController>();
            var said = new List<string>();
            bool network = false;
            // A whitespace-only code counts as empty. A code of four groups counts as malformed,
            // and neither case reaches the network.
            var request = new OnlineRegisterRequestEntity { LicenseCode = "  ", DialogMessageAction = (t, m) => said.Add(m), NewworkAction = () => network = true };
            register.OnlineRegister(request);
            request.LicenseCode = "ABCDE-12345-FGHIJ-67890";
            register.OnlineRegister(request);
            Assert.Equal(new[] { "Please enter your license code.", "Invalid license code. Please check it and try again." }, said);
            Assert.False(network);

            request.LicenseCode = Code;
            // Nothing listens on the port now, so the well-formed code triggers NewworkAction and
            // adds no dialog message; the count stays at 2.
            register.OnlineRegister(request);
            Assert.True(network);
            Assert.Equal(2, said.Count);

            request.LicenseCode = null;
            // A null code is not treated as empty: the call throws NullReferenceException.
            Assert.Throws<NullReferenceException>(() => register.OnlineRegister(request));
        }

        [Fact]
        public void GetMachineCode_is_stable_for_one_machine_and_refuses_a_malformed_code()
        {
            var register = Joined<RegisterController>();
            var codes = new List<string>();
            var said = new List<string>();
            // The lower-case code is accepted, and machine codes arrive through MachineCodeAction.
            var request = new OfflineMachineRequestEntity { LicenseCode = Code.ToLower(), MachineCodeAction = codes.Add, DialogMessageAction = (t, m) => said.Add(m) };
            register.GetMachineCode(request);
            register.GetMachineCode(request);
            request.LicenseCode = "ABCDE-12345-FGHIJ-67890-KLMNP";
            register.GetMachineCode(request);
            request.LicenseCode = "ABCDE";
            register.GetMachineCode(request);

            // A machine code is five dash-separated groups of four upper-case hex digits.
            Assert.Matches("^[0-9A-F]{4}(-[0-9A-F]{4}){4}$", codes[0]);
            Assert.Equal(codes[0], codes[1]);
            // Changing only the last character of the licence code changes the machine code, so
            // the code feeds into it. That variant raises no message.
            Assert.NotEqual(codes[0], codes[2]);
            // "ABCDE" yields an empty machine code together with the only dialog message.
            Assert.Equal("", codes[3]);
            Assert.Equal(new[] { "Invalid license code. Please check it and try again." }, said);
        }

        [Fact]
        public void OfflineRegister_rejects_an_empty_activation_code_and_is_refused_with_or_without_the_server()
        {
            var register = Joined<RegisterController>();
            var said = new List<string>();
            bool success = false;
            var request = new OfflineRegisterRequestEntity { LicenseCode = Code, ActivationCode = " ", DialogMessageAction = (t, m) => said.Add(m), RegisterSuccessAction = () => success = true };
            using (new LicenceServer(LicencePort))
            {
                // A blank activation code is refused before any server call. A well-formed but
                // unmatched code is refused by the server, and the same code with no server
                // running gives the "could not be checked" message.
                register.OfflineRegister(request);
                request.ActivationCode = "0123-4567-89AB";
                register.OfflineRegister(request);
            }
            register.OfflineRegister(request);

            Assert.Equal(new[]
            {
                "Invalid activation code. Please copy & paste your activation code to the edit box.",
                "This activation code is not valid for this license code and machine.",
                "The activation code could not be checked. Please try again later."
            }, said);
            Assert.False(success);
            Assert.False(register.IsRegister().IsRegister);
        }

        [Fact]
        public void A_key_file_registers_nothing_whatever_the_licence_server_answers()
        {
            // The command is built directly with a file logger, so no controller or Host service
            // is involved.
            var register = new ProductRegisterCommand(new Log4NetImpl(PathUtils.LogPath));
            File.WriteAllText(KeyPath, "key");
            try
            {
                using (new LicenceServer(LicencePort))
                {
                    // With the key file present and LicenceServer answering, the copy is
                    // unregistered and expired, and CheckingOnline reports the licence as not
                    // valid.
                    Assert.False(register.IsRegister(out _, out _, out _, out _));
                    Assert.True(register.CheckingExpired());
                    register.CheckingOnline(out string result);
                    Assert.Equal("This license is not valid.", result);
                }

                // A plain listener on the same port accepts one client and writes a single JSON
                // line granting the licence.
                var granting = new TcpListener(IPAddress.Loopback, LicencePort);
                granting.Start();
                Task grant = Task.Run(() =>
                {
                    using (TcpClient client = granting.AcceptTcpClient())
                    using (var writer = new StreamWriter(client.GetStream()))
                        writer.WriteLine("{\"Ok\":true,\"Message\":\"granted\"}");
                });
                // Even with a granting reply, IsRegister stays false while the key file exists.
                Assert.False(register.IsRegister(out _, out _, out _, out _));
                // Waiting for the accept shows that IsRegister did contact the port. The 30-second
                // bound keeps a hang from blocking the run.
                Assert.True(grant.Wait(30000));
                granting.Stop();

                // After that granting exchange, CheckingExpired reports false even though nothing
                // is listening now.
                Assert.False(register.CheckingExpired());
            }
            finally
            {
                // Removing the key in finally keeps it from affecting later tests in the Host
                // collection.
                File.Delete(KeyPath);
            }
        }

        [Fact]
        public void CheckingExport_limits_an_unregistered_copy_once_its_free_exports_are_used()
        {
            var limits = Joined<LimitRuleController>();
            int shown = 0;
            // ShowExportAction counts how many times the export-limit prompt is shown.
            limits.RegisterEvent(new LimitEventRequestEntity { ShowExportAction = () => shown++ });
            var results = new List<bool>();
            var request = new CheckingExportRequestEntity { TotalTime = OverLimit, CalBackAction = results.Add };
            // Each free export is checked and then completed. Completion is what uses up one free
            // export.
            for (int i = 0; i < FreeRuleImpl.FreeExportNum; i++)
            {
                limits.CheckingExport(request);
                limits.CheckingExportComplete();
            }
            // With the free exports used, an over-limit total is refused once and prompts. One
            // frame less is allowed, so with FreeExportNum = 3 the results are true, true, true,
            // false, true.
            limits.CheckingExport(request);
            request.TotalTime = OverLimit - 1;
            limits.CheckingExport(request);

            Assert.Equal(Enumerable.Repeat(true, FreeRuleImpl.FreeExportNum).Concat(new[] { false, true }), results);
            Assert.Equal(1, shown);
        }

        [Fact]
        public void CheckingOperate_prompts_once_over_the_limit_until_ResetOperate()
        {
            var limits = Joined<LimitRuleController>();
            int prompts = 0, upgrades = 0;
            limits.RegisterEvent(new LimitEventRequestEntity { ShowTimeLimitAction = () => prompts++ });
            // Over-limit before the free exports are used raises no prompt.
            limits.CheckingOperate(OverLimit, () => upgrades++);
            for (int i = 0; i < FreeRuleImpl.FreeExportNum; i++)
                limits.CheckingExportComplete();
            // After the free exports are used, a total at the boundary still raises no prompt.
            limits.CheckingOperate(OverLimit - 1, () => upgrades++);
            Assert.Equal(0, prompts);

            limits.CheckingOperate(OverLimit, () => upgrades++);
            // A second over-limit check does not prompt again. Only ResetOperate re-arms the
            // prompt.
            limits.CheckingOperate(OverLimit, () => upgrades++);
            Assert.Equal(1, prompts);
            limits.ResetOperate();
            limits.CheckingOperate(OverLimit, () => upgrades++);
            Assert.Equal(2, prompts);
            // Across the five calls the upgrade callback runs twice, matching the two prompts.
            Assert.Equal(2, upgrades);
        }
    }
}
