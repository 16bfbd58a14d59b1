using System;
using System.Threading;

using EVVIVO.ObleTro.Common;
using EVVIVO.ObleTro.MachineConfiguration;
using EVVIVO.ObleTro.Common.ErrorHandling;
using EVVIVO.ObleTro.Gui.Logging;

namespace EVVIVO.ObleTro.Gui.DeployProcess.Stages
{
    /// <summary>
    /// Реализует стадию работы мастера "ожидание загрузки ВМ и конфигурация сетевых настроек"
    /// </summary>
    internal class WaitBootUpStage : DeployStage
    {
        /// <summary>
        /// Used both as the limit passed to WaitIP and as the length of the SSH retry window.
        /// </summary>
        const int WaitStartMinutes = 10;
        /// <summary>
        /// Pause between SSH attempts: 1000 ms.
        /// </summary>
        const int WaitSshMiliseconds = 1000;

        string _machinePropId;

        public string _ipAddressPropId;
        
        string _vmConfiguratorPropId;

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="context">
        /// Общий контекст, в котором производится развертывание
        /// </param>
        /// <param name="ipAddressPropId">
        /// идентификатор свойства в хранилище контекста развертывания, по которому будет сохранен IP-адрес ВМ после получения
        /// </param>
        /// <param name="machinePropId">
        /// идентификатор свойства в хранилище контекста развертывания, по которому можно получить доступ к сконфигурированной созданной ВМ
        /// </param>
        /// <param name="vmConfiguratorPropId">
        /// идентификатор свойства в хранилище контекста развертывания, по которому будет сохранен подключенный конфигуратор ВМ
        /// </param>
        public WaitBootUpStage(StageCommonContext context, string ipAddressPropId, string machinePropId, string vmConfiguratorPropId)
            : base(context)
        {
            Invariant.IsValidString(ipAddressPropId, "ipAddressPropId");
            Invariant.IsValidString(machinePropId, "machinePropId");
            Invariant.IsValidString(vmConfiguratorPropId, "vmConfiguratorPropId");

            _ipAddressPropId = ipAddressPropId;
            _machinePropId = machinePropId;
            _vmConfiguratorPropId = vmConfiguratorPropId;
        }

        /// <summary>
        /// Получение описания стадии
        /// </summary>
        protected override string GetDescription()
        {
            return Properties.Resources.WaitBootUpStage;
        }

        /// <summary>
        /// Унаследованный метод, в котором выполняется логика настройки сетевых настроек
        /// </summary>
        protected override DeployProcess.StageResult WaitChanges()
        {
            try
            {
                var svmId = Context.GetProperty<VimApi.ManagedObjectReference>(_machinePropId);

                var parameters = Context.DeployInfo;

                var vmInteraction = new VmInteraction(parameters.VCenter.Service, parameters.VCenter.ServiceContent, svmId);
                
                // An empty address fails the stage before any SSH attempt.
                var ip = vmInteraction.WaitIP(WaitStartMinutes);

                if (string.IsNullOrEmpty(ip))
                {
                    throw new Common.VCenterException(Properties.Messages.UnableToGetMachineIP);
                }

                VmConfigurator vmConfigurator = null;
                // The retry window is measured from here, after WaitIP has already used its own
                // WaitStartMinutes limit.
                var start = DateTime.Now;

                // With DHCP the appliance IP may not be refreshed for a long time after
                // deployment, so additional attempts are made to try to get the newest IP
                do
                {
                    // A new configurator on each pass, since the address may have changed since
                    // the last attempt.
                    vmConfigurator = new VmConfigurator(ip);
                    try
                    {
                        vmConfigurator.Connect("klconfig", "<ssh-password>");
                        // Leaves on the first successful connect. Being a do-while, at least one
                        // attempt is made even if the window has already passed.
                        break;
                    }
                    catch (Exception ex)
                    {
                        Program.Log.WriteException(ex);
                        Program.Log.WriteMessage("Failed to connect through ssh. Trying to reconnect", TraceLevel.Information);
                        vmConfigurator.Dispose();
                        Thread.Sleep(WaitSshMiliseconds);
                        // The refreshed address is used on the next pass.
                        ip = vmInteraction.GetManagementIp();
                    }
                } while (start.AddMinutes(WaitStartMinutes) > DateTime.Now);

                // The last address tried is stored even when the connection failed.
                Context.SetProperty(_ipAddressPropId, ip);
                // The loop also ends when the window runs out, so the connection is checked again
                // here.
                if (!vmConfigurator.IsConnected)
                {
                    throw new Common.VCenterException(Properties.Messages.SshConnectFailed);
                }

                // Only a connected configurator is stored in the context.
                Context.SetProperty(_vmConfiguratorPropId, vmConfigurator);
            }
            catch (Exception ex)
            {
                // Every failure, including the specific ones thrown above, is wrapped in a
                // ConfiguringErrors exception and returned as the stage result instead of being
                // thrown.
                return new StageResult(
                    new Common.VCenterException(Properties.Messages.ConfiguringErrors, ex));
            }

            return StageResult.Successful();
        }
    }
}
