/*
 * Watches chosen properties of one managed object through a property collector filter. A caller
 * constructs the tracer, calls InitializeFilter to register the filter on the server, calls
 * WaitNextChange to receive an update, and calls GetProperty to read a value from that update.
 * Dispose destroys the server-side filter. Only the change set from the latest wait is kept.
 */
using System;
using System.Linq;
using VimApi;

namespace EVVIVO.ObleTro.Common
{
    /// <summary>
    /// Отслеживает изменение свойств заданного объекта
    /// </summary>
    public class StateChangeTracer : IDisposable
    {
        private readonly PropertyFilterSpec _filterSpec;
        private readonly VimApi.VimService _service;
        private readonly ServiceContent _serviceContent;
        /// <summary>
        /// Null until InitializeFilter runs and again after Dispose, which uses null to tell that
        /// nothing is registered.
        /// </summary>
        private ManagedObjectReference _changesFilter;

        /// <summary>
        /// Holds only the changes from the most recent wait. GetProperty has nothing to read until
        /// a wait has succeeded.
        /// </summary>
        private PropertyChange[] _propertyChanges;

        public StateChangeTracer(VimService service, ServiceContent content, ManagedObjectReference tracedObject, PropertySpec properties)
        {
            _service = service;
            _serviceContent = content;
            var spec = new ObjectSpec {obj = tracedObject, skip = false, selectSet = new SelectionSpec[0]};

            _filterSpec = new PropertyFilterSpec {objectSet = new[] {spec}, propSet = new[] {properties}};
        }

        public void InitializeFilter()
        {
            // The false argument asks the collector to report whole property values rather than
            // partial updates.
            _changesFilter = _service.CreateFilter(_serviceContent.propertyCollector, _filterSpec, false);
        }

        public void WaitNextChange()
        {
            UpdateSet updates = _service.WaitForUpdatesEx(_serviceContent.propertyCollector, string.Empty, null);
            // The update set may include other filters on the same collector, so this filter's
            // entry is matched by type and value; First throws if it is absent. Only the first
            // object's changes are read, since the filter covers a single object.
            PropertyFilterUpdate filterUpdate = updates.filterSet.First(
                pfu => (pfu.filter.type == _changesFilter.type) && (pfu.filter.Value == _changesFilter.Value));

            _propertyChanges = filterUpdate.objectSet[0].changeSet;
        }

        public bool WaitNextChange(int timeoutSeconds)
        {
            var options = new WaitOptions
            {
                maxWaitSeconds = timeoutSeconds
            };
            UpdateSet updates = _service.WaitForUpdatesEx(_serviceContent.propertyCollector, String.Empty, options);
            // A null update set means the wait ended after maxWaitSeconds with nothing to report.
            if(null == updates)
            {
                return false;
            }
            PropertyFilterUpdate filterUpdate = updates.filterSet.First(
                pfu => (pfu.filter.type == _changesFilter.type) && (pfu.filter.Value == _changesFilter.Value));

            _propertyChanges = filterUpdate.objectSet[0].changeSet;
            return true;
        }

        public T GetProperty<T>(String propertyName)
        {
            // First throws InvalidOperationException if the name was not in the last change set,
            // and the value is cast unchecked.
            PropertyChange propertyChange = _propertyChanges.First(pch => pch.name == propertyName);

            return (T) propertyChange.val;
        }

        public void Dispose()
        {
            // A second Dispose, or one without a prior InitializeFilter, returns without a server
            // call.
            if (null == _changesFilter)
                return;
            
            _service.DestroyPropertyFilter(_changesFilter);
            _changesFilter = null;
        }
    }
}
