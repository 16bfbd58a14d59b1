/*
 * Retrieves managed object properties from the vSphere property collector in pages and indexes the
 * results by object id. A caller builds a loader from one or more filter specs, calls LoadChunk
 * repeatedly or LoadAll, then reads Objects or GetObject. ObjectProps wraps each returned object
 * and turns per-property server faults into exceptions when the property is read. The loader keeps
 * the latest RetrieveResult so its token links pages, and once the last page is in, later loads
 * return false without querying again.
 */
using System;
using System.Collections.Generic;
using VimApi;

namespace EVVIVO.ObleTro.Common
{
    /// <summary>
    /// Thrown when the server reports a requested property as missing; it keeps the server fault
    /// for callers to inspect.
    /// </summary>
    [Serializable()]
    public class PropertyLoaderException : VCenterException
    {
        public LocalizedMethodFault LocalizedFault { get; private set; }
        public MethodFault Fault { get; private set; }

        public PropertyLoaderException(string msg) : base(msg)
        { }

        /// <summary>
        /// Reads fault.fault, so a null fault throws NullReferenceException here.
        /// </summary>
        public PropertyLoaderException(string msg, LocalizedMethodFault fault) : base(msg)
        {
            LocalizedFault = fault;
            Fault = fault.fault;
        }

        public PropertyLoaderException(string msg, MethodFault fault) : base(msg)
        {
            Fault = fault;
        }
    }

    public class PropertyLoader
    {
        private readonly VimService _service;
        private readonly ServiceContent _content;
        private readonly PropertyFilterSpec[] _filterSpec;
        /// <summary>
        /// Holds the latest page; its token decides whether another page follows, and null means
        /// loading has finished.
        /// </summary>
        private RetrieveResult _result;
        /// <summary>
        /// Null means nothing has been loaded yet: LoadChunk uses this as its first-call marker,
        /// and GetObject refuses access while it holds.
        /// </summary>
        private Dictionary<string, ObjectProps> _objects;

        /// <summary>
        /// Raised after each page with the number of objects that page contained.
        /// </summary>
        public event ChunkLoadedHandler OnChunkLoaded;

        public delegate void ChunkLoadedHandler(PropertyLoader sender, int amount);

        public PropertyLoader(VimService service, ServiceContent content, PropertyFilterSpec filterSpec)
            :
                this(service, content, new[] { filterSpec })
        { }

        public PropertyLoader(VimService service, ServiceContent content, PropertyFilterSpec[] filterSpec)
        {
            _service = service;
            _content = content;
            _filterSpec = filterSpec;
            _result = null;
            _objects = null;
        }

        public class ObjectProps
        {
            /// <summary>
            /// Keyed by property path, so properties enumerate in name order. The same name
            /// appearing twice in one object makes Add throw in the constructor.
            /// </summary>
            private readonly IDictionary<string, DynamicProperty> _props = new SortedDictionary<string, DynamicProperty>();
            private readonly IDictionary<string, MissingProperty> _propsMissing = new SortedDictionary<string, MissingProperty>();

            internal ObjectProps(ObjectContent obj)
            {
                moid = obj.obj;
                if (obj.propSet != null)
                    foreach (var prop in obj.propSet)
                        _props.Add(prop.name, prop);
                if (obj.missingSet != null)
                    foreach (var miss in obj.missingSet)
                        _propsMissing.Add(miss.path, miss);
            }

            public ManagedObjectReference moid { get; private set; }
            public string type
            {
                get { return moid.type; }
            }

            public ICollection<DynamicProperty> properties
            {
                get { return _props.Values; }
            }

            public ICollection<MissingProperty> missingProperties
            {
                get { return _propsMissing.Values; }
            }

            /// <summary>
            /// Missing properties are checked first, so a server-reported fault surfaces as
            /// PropertyLoaderException carrying that fault. A path absent from both sets raises
            /// VCenterException. The value is cast directly, so a wrong T throws
            /// InvalidCastException.
            /// </summary>
            public T GetProperty<T>(string name)
            {
                MissingProperty missing;
                if (_propsMissing.TryGetValue(name, out missing))
                {
                    var msg = String.Format("Can`t get object property: moid={0} property={1} cause={2} fault={3}",
                                            moid.Value, name, missing.fault.localizedMessage,
                                            missing.fault.fault.GetType().Name);
                    throw new PropertyLoaderException(msg, missing.fault);
                }

                DynamicProperty propertyValue;
                if (!_props.TryGetValue(name, out propertyValue))
                {
                    var msg = String.Format("Object property not found: moid={0} property={1}", moid.Value, name);
                    throw new VCenterException(msg);
                }

                return (T)propertyValue.val;
            }
        }

        public ICollection<ObjectProps> Objects
        {
            get
            {
                // Must be read only after at least one LoadChunk, because _objects starts as null.
                return _objects.Values;
            }
        }

        /// <summary>
        /// The first call starts the retrieval, later calls continue while a token remains, and the
        /// result is true only when more pages remain. Example: with three pages, the calls return
        /// true, true, then false, and any further call returns false without contacting the
        /// server.
        /// </summary>
        public bool LoadChunk()
        {
            var first = _objects == null;
            if (_objects == null)
                _objects = new Dictionary<string, ObjectProps>();

            if (first)
            {
                _result = _service.RetrievePropertiesEx(_content.propertyCollector, _filterSpec,
                                                        new RetrieveOptions());
            }
            else if (_result != null && _result.token != null)
            {
                _result = _service.ContinueRetrievePropertiesEx(_content.propertyCollector, _result.token);
            }
            else
            {
                return false;
            }

            // A null result ends loading, leaving Objects empty.
            if (_result == null)
                return false;

            foreach (var o in _result.objects)
            {
                // Objects are keyed by the reference's Value alone, so a second object with the
                // same Value makes Add throw.
                _objects.Add(o.obj.Value, new ObjectProps(o));
            }

            if (OnChunkLoaded != null)
                OnChunkLoaded(this, _result.objects.Length);

            // Clearing _result on the last page sends every later call into the branch that
            // returns false.
            if (_result.token == null)
            {
                _result = null;
            }

            if (_result == null)
                return false;

            return true;
        }

        public void LoadAll()
        {
            while (LoadChunk())
            { }
        }
        
        public ObjectProps GetObject(ManagedObjectReference moRef)
        {
            return GetObject(moRef.Value);
        }

        public ObjectProps GetObject(string moid)
        {
            if (_objects == null)
                throw new InvalidOperationException("Trying to access collection before properties was retrieved");

            ObjectProps obj;
            if (!_objects.TryGetValue(moid, out obj))
                throw new VCenterException("Object not found: moid=" + moid);

            return obj;
        }

        /// <summary>
        /// Example: CreateSimpleFilter(vm, "name") builds one object spec for vm itself, with skip
        /// false and no traversal, and one property spec for vm's type with the path "name".
        /// </summary>
        public static PropertyFilterSpec CreateSimpleFilter(ManagedObjectReference moid, params string[] properties)
        {
            var os = new ObjectSpec { obj = moid, skip = false };
            var ps = new PropertySpec { type = moid.type, pathSet = properties };

            return new PropertyFilterSpec { objectSet = new[] { os }, propSet = new[] { ps } };
        }

    }
}
