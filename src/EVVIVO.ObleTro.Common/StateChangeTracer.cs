using System;
using System.Linq;
using VimApi;

namespace EVVIVO.ObleTro.Common
{
    /// <summary>
    /// A helper class to track specific property state changing
    /// </summary>
    public class StateChangeTracer : IDisposable
    {
        private readonly PropertyFilterSpec _filterSpec;
        private readonly VimService _service;
        private readonly ServiceContent _serviceContent;
        private ManagedObjectReference _changesFilter;
        private PropertyChange[] _propertyChanges;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="service">VimService object</param>
        /// <param name="content">Service context object</param>
        /// <param name="tracedObject">Object to be traced</param>
        /// <param name="properties">Specs of properties to be traced</param>
        public StateChangeTracer(VimService service, ServiceContent content, ManagedObjectReference tracedObject, PropertySpec properties)
        {
            _service = service;
            _serviceContent = content;

            var objectSpec = new ObjectSpec
            {
                obj = tracedObject,
                skip = false,
                selectSet = new SelectionSpec[] { }
            };

            _filterSpec = new PropertyFilterSpec
            {
                objectSet = new[] { objectSpec },
                propSet = new[] { properties }
            };
        }

        /// <summary>
        /// Initializes change filter
        /// </summary>
        public void InitializeFilter()
        {
            // The false flag reports changes to all properties in the spec. The filter lives on
            // the server until Dispose.
            _changesFilter = _service.CreateFilter(_serviceContent.propertyCollector, _filterSpec, false);
        }

        /// <summary>
        /// Waits for changes of object with endless timeout
        /// </summary>
        public void WaitNextChange()
        {
            // Cleared first so GetProperty returns null when this wait yields nothing usable.
            _propertyChanges = null;
            UpdateSet updateSet = null;

            do
            {
                // Empty version means changes since the filter was created; with no wait options
                // this blocks until an update arrives, and it repeats while the result is null.
                updateSet = _service.WaitForUpdatesEx(
                    _serviceContent.propertyCollector,
                    string.Empty,
                    null);
            } while (updateSet == null);

            if (updateSet.filterSet == null || updateSet.filterSet.Length == 0)
            {
                return;
            }

            // Only the update for this tracer's own filter is used; First throws when no update
            // matches.
            PropertyFilterUpdate filterUpdate = updateSet.filterSet.First(pfu => (pfu.filter.type == _changesFilter.type)
                                                                    && (pfu.filter.Value == _changesFilter.Value));
            if (filterUpdate == null || filterUpdate.objectSet == null || filterUpdate.objectSet.Length == 0)
            {
                return;
            }

            ObjectUpdate objectUpdate = filterUpdate.objectSet[0];
            // A leave update means the object left the filter's scope and carries no property
            // values.
            if (objectUpdate.kind == ObjectUpdateKind.leave)
            {
                return;
            }

            _propertyChanges = objectUpdate.changeSet;
        }

        /// <summary>
        /// Waits for changes of object with custom timeout
        /// </summary>
        /// <param name="timeoutSeconds">Timeout in seconds</param>
        /// <returns>Returns true, when changes was detected. false - if timeout is expired.</returns>
        public bool WaitNextChange(int timeoutSeconds)
        {
            WaitOptions updateTimeout = new WaitOptions { maxWaitSeconds = timeoutSeconds };
            UpdateSet updateSet = _service.WaitForUpdatesEx(
                _serviceContent.propertyCollector,
                string.Empty,
                updateTimeout);

            // A null result means the timeout passed with no change.
            if (updateSet == null) return false;

            PropertyFilterUpdate filterUpdate = updateSet.filterSet.First(pfu => (pfu.filter.type == _changesFilter.type)
                                                                    && (pfu.filter.Value == _changesFilter.Value));
            _propertyChanges = filterUpdate.objectSet[0].changeSet;
            return true;
        }

        /// <summary>
        /// Gets property
        /// </summary>
        /// <typeparam name="T">Type of property</typeparam>
        /// <param name="propertyName">Property name</param>
        /// <returns>Returns property object of type T</returns>
        public T GetProperty<T>(string propertyName) where T : class
        {
            if (_propertyChanges == null)
            {
                return null;
            }

            // Null when the name is absent from the change set.
            PropertyChange propertyChange = _propertyChanges.FirstOrDefault(pch => pch.name == propertyName);

            if (propertyChange == null)
            {
                return null;
            }

            return (T)propertyChange.val;
        }

        /// <summary>
        /// Releases all unmanaged resources
        /// </summary>
        public void Dispose()
        {
            // Dispose can be called before InitializeFilter or more than once; it destroys the
            // filter only once.
            if (_changesFilter == null)
            {
                return;
            }

            _service.DestroyPropertyFilter(_changesFilter);

            _changesFilter = null;
        }
    }
}
