/*
 * Finds machines with an activated solution by asking vShield Manager about each moid from vm-0 up
 * to a limit, one request at a time on a background worker. The limit comes from the highest VM
 * number found earlier, so discoveryResult.maxVmMoIdNumber must be filled before construction.
 * Hits are added to activatedSolutions. Progress and the final result reach the two handler
 * fields, which must be set before Start.
 */
using System;
using System.ComponentModel;
using System.Threading;
using EVVIVO.ObleTro.Gui.VShieldApi;

namespace EVVIVO.ObleTro.Gui.WizardSteps.Repair
{
    internal class SingleThreadedSvmDiscoverer
    {
        private const int VmIdAddConst = 1000;
		private const int VmIdAddPercent = 30;

        private readonly RepairData _data;

        public Action<RepairData, int> ProgressHandler;
        public Action<RepairData, Exception> ResultHandler;

        public uint MaxVmIdLimit { get; private set; }

        public SingleThreadedSvmDiscoverer(RepairData data)
        {
            _data = data;

            // The limit is the larger of 30% and 1000 above the highest number: 500 gives max(650,
            // 1500) = 1500, and 10000 gives max(13000, 11000) = 13000.
            uint additionPercentMax = (_data.discoveryResult.maxVmMoIdNumber*(100u + VmIdAddPercent))/100u;
            uint additionConstMax = _data.discoveryResult.maxVmMoIdNumber + VmIdAddConst;

            MaxVmIdLimit = Math.Max(additionPercentMax, additionConstMax);
        }

        public void Start()
        {
            var bw = new BackgroundWorker();
            bw.DoWork += bw_DoWork;
            bw.ProgressChanged += bw_ProgressChanged;
            bw.RunWorkerCompleted += bw_RunWorkerCompleted;
            bw.WorkerReportsProgress = true;
            bw.RunWorkerAsync();
        }

        void bw_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (ResultHandler != null)
                ResultHandler(_data, e.Error);
        }

        void bw_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            if (ProgressHandler != null)
                ProgressHandler(_data, e.ProgressPercentage);
        }

        void bw_DoWork(object sender, DoWorkEventArgs e)
        {
            System.Threading.Thread.CurrentThread.CurrentUICulture = System.Globalization.CultureInfo.GetCultureInfo(Program.Language);
            var bw = sender as BackgroundWorker;

            // The worker uses a clone of the client, not the shared one, and needs VShieldManager
            // to exist.
            VShieldManagerClient vsManager = _data.commObject.VShieldManager.Client.Clone();
            string vendorId = Deploy.SvmConfiguration.VShieldConfig.VendorId;
            string solutionId = "<vshield-solution-id>";
            for (uint vmId = 0; vmId < MaxVmIdLimit; vmId++)
            {
                string moid = string.Format("vm-{0}", vmId);
                RestResponse respResult = vsManager.DoRequestSvmActivation(vendorId, solutionId, moid);
                // A moid counts only when the request succeeds and its body contains true; other
                // answers are skipped without error.
                if (EndpointResult.IsOk(respResult.resultCode) && respResult.data.Contains("true"))
                    _data.discoveryResult.activatedSolutions.Add(moid);  // in our case vmMoid==svmMoid, but it can differ like 340 and 340-2
                // Reports the share done: with a limit of 1500, vmId 750 gives 50.
                bw.ReportProgress((int)(vmId * 100 / MaxVmIdLimit));
            }
        }
    }
}
