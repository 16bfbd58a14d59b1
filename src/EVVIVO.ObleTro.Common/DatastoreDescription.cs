/*
 * Plain holder that pairs a vSphere managed object reference with a name.
 */
#pragma warning disable 1591
using System;
using VimApi;

namespace EVVIVO.ObleTro.Common
{
    public class DatastoreDescription
    {
        public ManagedObjectReference ServerObject { get; set; }
        public String Name { get; set; }
    }
}
