/*
 * Holds the state that the deploy stages for one host share: the deploy info, the host name, a
 * progress callback and a string-keyed bag of objects that earlier stages fill and later stages
 * read. Each key can be set only once, and reading a key that was never set throws.
 * GetUserInputParams looks up this host's parameters in the deploy info on first call and returns
 * the cached value after that.
 */
using System;
using System.Collections.Generic;

using EVVIVO.ObleTro.Common.ErrorHandling;
using EVVIVO.ObleTro.Deployment;
using EVVIVO.ObleTro.Gui.WizardSteps;

namespace EVVIVO.ObleTro.Gui.DeployProcess
{
    internal sealed class StageCommonContext
    {
        private UserInputParams _userInputParams;
        /// <summary>
        /// Objects handed between stages, such as a connected VM configurator or a VM reference,
        /// keyed by ids the stages get in their constructors.
        /// </summary>
        private readonly Dictionary<string, object> _properties = new Dictionary<string, object>();

        public StageCommonContext(StepsCommunicationObject deployInfo, string host, Action<string> reportProgressCallback)
        {
            Invariant.IsNotNull(deployInfo, "deployInfo");
            Invariant.IsValidString(host, "host");
            Invariant.IsNotNull(reportProgressCallback, "reportProgressCallback");

            DeployInfo = deployInfo;
            Host = host;
            ReportProgressCallback = reportProgressCallback;
        }

        public StepsCommunicationObject DeployInfo { get; private set; }

        public string Host { get; private set; }

        public Action<string> ReportProgressCallback { get; private set; }

        public T GetProperty<T>(string propertyId) where T : class
        {
            Invariant.IsValidString(propertyId, "propertyId");
            // The dictionary indexer throws KeyNotFoundException for an unset id, and the cast
            // throws InvalidCastException if the stored object is not a T.
            return (T)_properties[propertyId];
        }

        public void SetProperty<T>(string propertyId, T propertyValue) where T : class
        {
            Invariant.IsValidString(propertyId, "propertyId");
            Invariant.IsNotNull(propertyValue, "propertyValue");
            // A second SetProperty with the same id is rejected rather than overwriting the first
            // value.
            Invariant.IsTrue(!_properties.ContainsKey(propertyId), "The property already set.");

            _properties[propertyId] = propertyValue;
        }

        public UserInputParams GetUserInputParams()
        {
            if (_userInputParams != null)
            {
                return _userInputParams;
            }

            // A null result is not cached, so the lookup runs again on the next call.
            return _userInputParams = DeployInfo.DeployParameters[Host];
        }
    }
}
