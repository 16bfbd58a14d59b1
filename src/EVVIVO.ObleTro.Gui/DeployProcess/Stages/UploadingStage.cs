/*
 * Uploads the disk image found inside the OVA to the host through the HTTP NFC lease that the
 * context holds. A DiskUploader runs the upload on a thread pool thread while this stage's thread
 * waits on the uploader's events. On each timeout the stage forwards the current percentage to
 * both the lease and the progress callback. When an event fires, the stage completes or aborts the
 * lease, and the source stream is disposed as WaitChanges returns or throws.
 */
using System;
using System.Threading;
using EVVIVO.ObleTro.Common;
using EVVIVO.ObleTro.Common.ErrorHandling;
using EVVIVO.ObleTro.Deployment;
using EVVIVO.ObleTro.Gui.DeployProcess.Stages;
using EVVIVO.ObleTro.Gui.Logging;
using EVVIVO.ObleTro.Gui.Properties;

using VimApi;


namespace EVVIVO.ObleTro.Gui.DeployProcess.Stages
{
    sealed class UploadingStage : DeployStage
    {
        /// <summary>
        /// Interval in milliseconds between lease progress reports. Regular progress calls also
        /// keep a vSphere NFC lease from timing out during long uploads.
        /// </summary>
        private const Int32 LeaseNotifyPeriod = 2000;
        /// <summary>
        /// Context property key under which the HttpNfcLeaseInfo for this upload is stored.
        /// </summary>
        private readonly String _leaseInfoPropId;

        public UploadingStage(StageCommonContext context, String leaseInfoPropId)
            : base(context)
        {
            Invariant.IsValidString(leaseInfoPropId, "leaseInfoPropId");
            _leaseInfoPropId = leaseInfoPropId;
        }

        protected override String GetDescription()
        {
            return Resources.UploadingStage;
        }

        protected override StageResult WaitChanges()
        {
            HttpNfcLeaseInfo lease = Context.GetProperty<HttpNfcLeaseInfo>(_leaseInfoPropId);
            ManagedObjectReference mor = lease.lease;
            VimService vimService = Context.DeployInfo.VCenter.Service;
            var nestedFileInfo = Context.DeployInfo.OvaAnalyzer.VmdkFile;
            using (var stream = nestedFileInfo.CreateStream())
            {
                var uploader = new DiskUploader(stream);
                // The order defines the WaitAny indexes used in the switch, 0 for error and 1 for
                // completed. When both events are set, WaitAny returns the lowest index, so an
                // error takes precedence.
                WaitHandle[] waitHandles = { uploader.LoadErrorEvent, uploader.LoadCompletedEvent };
                // Only the first device URL is used, and a "*" standing for the host in that URL
                // is replaced with Context.Host.
                String url = lease.deviceUrl[0].url.Replace("*", Context.Host);
                Program.Log.WriteMessage("Uploading VMDK to lease url: " + url, TraceLevel.Information);
                ThreadPool.QueueUserWorkItem(_ =>
                                             uploader.UploadVirtualDisk(url));
                while (true)
                {
                    int eventIndex = WaitHandle.WaitAny(waitHandles, LeaseNotifyPeriod);
                    switch (eventIndex)
                    {
                        case 0:
                            vimService.HttpNfcLeaseAbort(mor, null);
                            return new StageResult(uploader.LoadError);
                        case 1:
                            vimService.HttpNfcLeaseComplete(mor);
                            return StageResult.Successful();
                        // No event within 2000 ms: report progress and loop to wait again.
                        case WaitHandle.WaitTimeout:
                            try
                            {
                                var uploadPercent = uploader.PercentLoaded;
                                Invariant.IsTrue(uploadPercent >= 0 && uploadPercent <= 100, "Invalid percent value: " + uploadPercent);
                                vimService.HttpNfcLeaseProgress(mor, uploadPercent);
                                Context.ReportProgressCallback(FormatUploadProcess(uploadPercent));
                            }
                            catch
                            {
                                // The lease is released, which also ends the upload, before the
                                // stream is closed.
                                vimService.HttpNfcLeaseAbort(mor, null);
                                throw;
                            }
                            break;
                        default:
                            // With two handles, WaitAny can only return 0, 1 or WaitTimeout, so
                            // this branch is not reached in practice.
                            throw new VCenterException("Unknown eventIndex.");
                    }
                }
            }
        }

        /// <summary>
        /// Fills DeployStatusFormat with the stage name and the percentage, for example 42 for a
        /// half-done upload shown as 42.
        /// </summary>
        private static String FormatUploadProcess(Int32 uploadPercent)
        {
            return String.Format(Resources.DeployStatusFormat, Resources.UploadingStage, uploadPercent);
        }
    }
}
