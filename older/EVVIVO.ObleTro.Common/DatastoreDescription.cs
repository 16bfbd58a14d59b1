/*
 * Plain holder pairing a datastore name with its server object reference.
 */
using VimApi;

namespace EVVIVO.ObleTro.Common
{
    public class DatastoreDescription
    {
        public ManagedObjectReference ServerObject { get; set; }
        public string Name { get; set; }
    }
}
