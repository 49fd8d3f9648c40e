/*
 * Checks hourly whether the update server reports a build other than the one compiled in; if it
 * does, it shows a 15-second error message asking for a front restart.
 */
using System.Windows;
using ConfigManager;
using ConfigManager.Models;
using Newtonsoft.Json.Linq;
using SailPlayPlugin.Helpers;
using System;
using Resto.Front.Api;
using Ninject;
using NinjectKernel;
using Workers;

namespace SailPlayPlugin.Workers
{
    /// <summary>
    /// Оповестжение об обновлении раз в час
    /// </summary>
    class UpdateNotificationWorker : BaseWorker
    {
        public UpdateNotificationWorker(bool isRun = true) : base(nameof(UpdateNotificationWorker), TimeSpan.FromHours(1), isRun)
        {
            try
            {
                // Runs the check once at construction, so a mismatch shows at start-up instead of
                // an hour later; a failure here, such as an invalid UpdateServer URI, is only
                // logged.
                Elapsed();
            }
            catch (Exception e)
            {
                Logger.Info($"Не удалось выполнить проверку актуальности версии при запуске из-за ошибки: {e.Message}");
            }
        }

        public override void Elapsed()
        {
            var config = ConfigDIController.Kernel.Get<IPluginConfig>();
            var updateServer = new Uri(config.UpdateServer);

            var lastVersion = PluginVersionHelper.GetLastVersion(updateServer, BuildInfo.ProjectName, BuildInfo.ReleaseType);
            var localVersion = "2.0.0.666243388";

            // Plain string comparison: any difference, including an older build on the server,
            // raises the message.
            if (lastVersion != localVersion)
            {
                var operationsService = PluginDIController.Kernel.Get<IOperationService>();
                operationsService.AddErrorMessage("Установлена не актуальная версия плагина. Для установки актуальной версии необходимо перезагрузить IIKO FRONT", "SailPlayPlugin", TimeSpan.FromSeconds(15));
            }
        }
    }
}
