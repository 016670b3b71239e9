/*
 * Registers the journal module with NOAH and removes it again. Registration fills a
 * RegistrationData with the module's name, manufacturer IDs, paths and version, all taken from the
 * module DLL next to this assembly, and hands it to Registration.RegisterModule. Unregistration
 * removes the module by its manufacturer and module IDs. Both methods keep the Registration object
 * in a using block so it is disposed on every path.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using Privevex.Noah.Modules;
using log4net;

namespace Privevex.Noah.JournalModule.Logic
{
    /// <summary>
    /// JournalModuleLogic
    /// </summary>
    public static class JournalModuleUtility
    {
        #region パブリック メソッド

        /// <summary>
        /// モジュールをNOAH に登録する
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void RegisterJournalModule()
        {
            // The check keeps the reflection lookup of the method name off the path when debug
            // logging is off. NoInlining keeps GetCurrentMethod reporting this method rather than
            // its caller.
            if (log.log.IsDebugEnabled)
            {
                log.log.DebugFormat(MethodBase.GetCurrentMethod().Name);
            }

            var data = new RegistrationData();
            data.ModuleName = JournalModuleLogic.ModuleName;
            data.ModuleCategory = 2;

            // 共通
            data.ExePath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), JournalModuleLogic.ModuleName + ".dll");
            data.ManufacturerId = JournalModuleLogic.ManufacturerId;
            data.ManufacturerModuleId = JournalModuleLogic.ManufacturerModuleId;
            data.ButtonDLLPath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), JournalModuleLogic.ModuleName + ".dll");
            // 仕様書追加
            data.HelpPath = "";

            data.PrintHandler = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), JournalModuleLogic.ModuleName + ".dll");

            data.Show = true;

            // 仕様書から
            FileVersionInfo versionInfo = FileVersionInfo.GetVersionInfo(Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), JournalModuleLogic.ModuleName + ".dll"));
            // GetVersionInfo throws FileNotFoundException if that DLL is not there, so
            // registration stops before anything is sent.
            data.Version = versionInfo.FileVersion;

            // The module shows and makes actions of one and the same data type and format.
            data.ActionShow = new System.Collections.Generic.List<Registration.DataType>() { new Registration.DataType() { DataTypeCode = JournalModuleLogic.JournalEntryCode, DataFmtStd = JournalModuleLogic.JournalEntryFormat } };

            // 生成
            data.ActionMake = new System.Collections.Generic.List<Registration.DataType>() { new Registration.DataType() { DataTypeCode = JournalModuleLogic.JournalEntryCode, DataFmtStd = JournalModuleLogic.JournalEntryFormat } };

            data.IMCServer = "";
            data.UninstallCmd = "";

            data.ModuleAlias = new System.Collections.Generic.List<Registration.ModuleAlias>() { new Registration.ModuleAlias() { ManufacturerId = 1, ModuleId = 7 } };

            data.Protocols = null;

            // data is disposed after the registration attempt, whether it succeeded or threw.
            using (data)
            {
                using (var registration = new Registration())
                {
                    if (log.log.IsDebugEnabled)
                    {
                        log.log.DebugFormat("モジュール登録 Module={0} Path={1}", data.ModuleName, data.ExePath);
                    }
                    // A false result from RegisterModule is turned into an exception so that
                    // callers cannot miss a failed registration.
                    if (!registration.RegisterModule(data))
                    {
                        throw new Exception("NOAH モジュール登録処理で失敗しました。");
                    }
                }
            }
        }

        /// <summary>
        /// モジュールをNOAH から削除する
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void UnregisterJournalModule()
        {
            try
            {
                using (var registration = new Registration())
                {
                    registration.UnRegisterModule(JournalModuleLogic.ManufacturerId, JournalModuleLogic.ManufacturerModuleId);

                    if (log.log.IsDebugEnabled)
                    {
                        log.log.DebugFormat("JournalModuleUtility:UnregisterJournalModule 完了");
                    }
                }
            }
            catch (Exception ex)
            {
                // The error is logged and rethrown with its stack trace intact, so callers still
                // see the failure.
                log.log.ErrorFormat("JournalModuleUtility:UnregisterJournalModule でエラー {0}", ex);
                throw;
            }
        }

        #endregion
    }
}
