/*
 * Watches a disk upload under an NFC lease, one wait period per call. While the upload runs, it
 * reports progress to the lease and returns itself. On completion it closes the lease and moves to
 * autostart setup; on error it aborts the lease and returns the uploader's error.
 */
using System.Threading;
using EVVIVO.ObleTro.Common;
using EVVIVO.ObleTro.Deployment;
using VimApi;
using EVVIVO.ObleTro.Gui.Properties;

namespace EVVIVO.ObleTro.Gui.WizardSteps.Deploy.DeployStep
{
    internal class UploadingStage : DeployStage
    {
        /// <summary>
        /// Milliseconds each WaitChanges call waits before reporting progress, so the lease gets an
        /// update about every two seconds while the upload runs.
        /// </summary>
        private const int LeaseNotifyPeriod = 2000;

        private readonly NfcLeaseDescription _lease;
        private readonly VimService _vcenterService;
        private readonly DiskUploader _uploader;
        private readonly WaitHandle[] _finishEvents;

        public UploadingStage(StepsCommunicationObject deployInfo, string hostIP, NfcLeaseDescription lease)
            : base(deployInfo, hostIP)
        {
            DeployInfo = deployInfo;
            _lease = lease;
            _vcenterService = DeployInfo.VCenter.Service;
            _uploader = DeployInfo.Uploader;
            // Array order sets the WaitAny result: 0 means completed and 1 means error; if both
            // are set, the lower index, completion, is returned.
            _finishEvents = new WaitHandle[]{_uploader.LoadCompletedEvent, _uploader.LoadErrorEvent };
        }

        public override string StageDescription
        {
            get { return Properties.Resources.UploadingStage; }
        }

        public override DeployStage WaitChanges()
        {
            int waitResult = WaitHandle.WaitAny(_finishEvents, LeaseNotifyPeriod);
            switch (waitResult)
            {
                case WaitHandle.WaitTimeout:
                    int percent = _uploader.PercentLoaded;
                    _vcenterService.HttpNfcLeaseProgress(_lease.ServerObject, percent);
                    // Kept for FormatUploadProcess, which joins the stage text and this value, so
                    // 42 becomes the stage text followed by 42%.
                    UploadPersent = percent;
                    return this;
                case 0:
                    _vcenterService.HttpNfcLeaseComplete(_lease.ServerObject);
                    return new AutostartSettingsStage(DeployInfo, Host);
                case 1:
                    _vcenterService.HttpNfcLeaseAbort(_lease.ServerObject, null);
                    return new ErrorStage { ExceptionOccured = _uploader.LoadError };
            }
            throw new VCenterException("Unknown WaitHadle");
        }

        public int UploadPersent { get; set; }

        public string FormatUploadProcess()
        {
            return string.Format("{0} {1}%", Resources.UploadingStage, UploadPersent);
        }
    }
}
