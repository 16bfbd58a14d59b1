/*
 * Runs a vSphere property collector query and keeps the returned objects keyed by managed object
 * id. LoadChunk fetches one page per call: the first through RetrievePropertiesEx, and later ones
 * through ContinueRetrievePropertiesEx using the token from the previous page. LoadAll repeats
 * LoadChunk until no token remains. Each returned object is wrapped in ObjectProps, which indexes
 * its present and missing properties by name so that GetProperty can return a typed value or
 * throw. Objects and GetObject read the accumulated dictionary, which exists only after the first
 * LoadChunk call.
 */
using System.Collections.Generic;
using EVVIVO.ObleTro.Common.ErrorHandling;

namespace EVVIVO.ObleTro.Common
{
    public class PropertyLoader
    {
        private readonly VimApi.VimService _service;

        private readonly VimApi.ServiceContent _content;

        /// <summary>
        /// One or more filters, all sent together in the first retrieval call.
        /// </summary>
        private readonly VimApi.PropertyFilterSpec[] _filterSpec;

        public event ChunkLoadedHandler OnChunkLoaded;

        /// <summary>
        /// The last page returned. Its token drives the next call, and it is set to null once a
        /// page arrives without a token.
        /// </summary>
        private VimApi.RetrieveResult _result;

        /// <summary>
        /// Null until the first LoadChunk call creates it.
        /// </summary>
        private Dictionary<string, ObjectProps> _objects;

        /// <summary>
        /// Available only after the first LoadChunk call, which creates the dictionary.
        /// </summary>
        public ICollection<ObjectProps> Objects
        {
            get { return _objects.Values; }
        }

        public PropertyLoader(VimApi.VimService service,
                                  VimApi.ServiceContent content,
                                  VimApi.PropertyFilterSpec filterSpec)
            : this(service, content, new [] {filterSpec})
        {
        }

        public PropertyLoader(VimApi.VimService service,
                                  VimApi.ServiceContent content,
                                  VimApi.PropertyFilterSpec[] filterSpec)
        {
            _service = service;

            _content = content;

            _filterSpec = filterSpec;

            _result = null;

            _objects = null;
        }

        /// <summary>
        /// Returns true while more pages remain. A query answered in three pages gives true, true,
        /// false, and any later call returns false without contacting the server.
        /// </summary>
        public bool LoadChunk()
        {
            // Captured before the dictionary is created, because after that the null test can
            // no longer detect the first call.
            var isFirstCall = _objects == null;
            if (_objects == null)
            {
                // first call 
                _objects = new Dictionary<string, ObjectProps>();
            }

            if (isFirstCall)
            {
                // perform first call retrieving
                _result = _service.RetrievePropertiesEx(_content.propertyCollector, _filterSpec, new VimApi.RetrieveOptions());
            }
            else if (_result != null && _result.token != null)
            {
                _result = _service.ContinueRetrievePropertiesEx(_content.propertyCollector, _result.token);
            }
            else
            {
                return false;
            }

            // A null reply ends loading and keeps whatever was stored so far.
            if (_result == null)
            {
                return false;
            }

            foreach (var oc in _result.objects)
            {
                // Keys are moids, so the same moid arriving twice makes Dictionary.Add throw
                // ArgumentException.
                _objects.Add(oc.obj.Value, new ObjectProps(oc));
            }

            // if some event handler presents notify it
            // kind of `protectedTemplateMethod`
            if (OnChunkLoaded != null)
            {
                // Reports the size of this page only, not the running total.
                OnChunkLoaded(this, _result.objects.Length);
            }

            // if no tokens - retrieving completed
            if (_result.token == null)
            {
                // Clearing the result makes the next call take the final branch and return false.
                _result = null;
            }

            return _result != null;
        }

        public void LoadAll()
        {
            // The body is empty because all the work happens inside the LoadChunk calls.
            while (LoadChunk())
            {
            }
        }

        public ObjectProps GetObject(VimApi.ManagedObjectReference moRef)
        {
            return GetObject(moRef.Value);
        }

        public ObjectProps GetObject(string moid)
        {
            if (_objects == null)
            {
                // Raised before any LoadChunk call. An unknown moid after loading raises
                // VCenterException instead.
                throw new System.InvalidOperationException("Trying to access collection before properties was retrieved");
            }

            ObjectProps objectProps;
            if (!_objects.TryGetValue(moid, out objectProps))
            {
                throw new VCenterException("Object not found: moid=" + moid);
            }

            return objectProps;
        }

        /// <summary>
        /// Builds a filter that reads the listed properties of the given object alone, with no
        /// traversal. The object's own type names the property set, and skip false includes the
        /// starting object itself in the result.
        /// </summary>
        public static VimApi.PropertyFilterSpec CreateSimpleFilter(VimApi.ManagedObjectReference moid, params string[] properties)
        {
            var objSpec = new VimApi.ObjectSpec
                              {
                                  obj = moid,
                                  skip = false
                              };

            var propSpec = new VimApi.PropertySpec
                               {
                                   type = moid.type,
                                   pathSet = properties
                               };

            return new VimApi.PropertyFilterSpec
                          {
                              objectSet = new[] { objSpec },
                              propSet = new[] { propSpec }
                          };
        }

        /// <summary>
        /// Snapshot of one object's retrieved properties, split into those returned with values and
        /// those reported missing.
        /// </summary>
        public class ObjectProps
        {
            // Returns its managed object id 
            public VimApi.ManagedObjectReference mor { get; private set; }

            //gets type of object
            public string type
            {
                get { return mor.type; }
            }

            //Collection of loaded dynamic properties
            public ICollection<VimApi.DynamicProperty> properties
            {
                get { return _props.Values; }
            }

            public ICollection<VimApi.MissingProperty> missingProperties
            {
                get { return _propsMissing.Values; }
            }

            // dynamic properties by their names
            private readonly IDictionary<string, VimApi.DynamicProperty> _props = new SortedDictionary<string, VimApi.DynamicProperty>();

            // dynamic properties which was marked missing 
            private readonly IDictionary<string, VimApi.MissingProperty> _propsMissing = new SortedDictionary<string, VimApi.MissingProperty>();

            //The constructor intializes the object properties
            internal ObjectProps(VimApi.ObjectContent objectContent)
            {
                mor = objectContent.obj;

                // fill all present properties
                if (objectContent.propSet != null)
                {
                    foreach (var item in objectContent.propSet)
                    {
                        // Keyed by property name, so a name repeated in propSet makes Add throw.
                        _props.Add(item.name, item);
                    }
                }

                // fill missing property set
                if (objectContent.missingSet != null)
                {
                    foreach (var item in objectContent.missingSet)
                    {
                        _propsMissing.Add(item.path, item);
                    }
                }
            }

            public T GetProperty<T>(string name)
            {
                // first search at missing property set
                VimApi.MissingProperty missing;
                // Missing entries are checked first, so a property the server reported missing
                // throws PropertyLoaderException carrying the server fault.
                if (_propsMissing.TryGetValue(name, out missing))
                {
                    var msg = string.Format("Can`t get object property: moid={0} property={1} cause={2} fault={3}",
                        mor.Value, name, missing.fault.localizedMessage, missing.fault.fault.GetType().Name);

                    throw new PropertyLoaderException(msg, missing.fault);
                }

                VimApi.DynamicProperty dynamicProp;
                // A name that was neither returned nor reported missing throws VCenterException.
                if (!_props.TryGetValue(name, out dynamicProp))
                {
                    var msg = string.Format("Object property not found: moid={0} property={1}", mor.Value, name);

                    throw new VCenterException(msg);
                }

                // tries to cast to required type
                return (T) dynamicProp.val;
            }
        }

        /// <summary>
        /// Signature for OnChunkLoaded. The amount is the number of objects in the page just
        /// stored.
        /// </summary>
        public delegate void ChunkLoadedHandler(PropertyLoader sender, int amount);
    }
}
