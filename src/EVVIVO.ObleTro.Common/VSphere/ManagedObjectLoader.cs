/*
 * Lists every vCenter managed object of one type, with its name and an inventory path string. Load
 * builds a recursive container view over the root folder, fetches each object's name through the
 * property collector while following continuation tokens, and destroys the view afterwards. For
 * each named object, a second property query walks its parent chain, and ExtractNames turns the
 * returned names into a slash-separated path. The vCenter instance name, queried once in the
 * constructor, replaces the root folder's name in those paths.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using EVVIVO.ObleTro.Common.ErrorHandling;
using VimApi;

namespace EVVIVO.ObleTro.Common.VSphere
{
   public sealed class ManagedObjectLoader
   {
      private readonly VimService _vimService;
      private readonly ServiceContent _serviceContent;

      private readonly string _vCenterInstanceName;

      public ManagedObjectLoader(VimService vimService, ServiceContent serviceContent)
      {
         Invariant.IsNotNull(vimService, "vimService");
         Invariant.IsNotNull(serviceContent, "serviceContent");
         _vimService = vimService;
         _serviceContent = serviceContent;
         // Queried once per loader; an empty result, when the option is absent or the query
         // failed, keeps the root folder's own name in paths.
         _vCenterInstanceName = QueryVCenterInstanceName();
      }

      public ReadOnlyCollection<ManagedObjectInfo> Load(string managedObjectType)
      {
         // Only the name property is requested, and RetrieveManagedObjectInfos keeps only
         // properties called name.
         PropertyFilterSpec propertyFilterSpec = CreatePropertyFilter(_vimService, _serviceContent,
                                                                      managedObjectType, new[] {"name"});

         try
         {
            return RetrieveManagedObjectInfos(propertyFilterSpec);
         }
         finally
         {
            // The container view lives in the session until destroyed.
            _vimService.DestroyView(propertyFilterSpec.objectSet[0].obj);
         }
      }

      private static PropertyFilterSpec CreatePropertyFilter(VimService vimService, ServiceContent serviceContent, 
         string managedObjectType, string[] properties)
      {
         // The final true makes the view recursive, so it includes objects of the type anywhere
         // under the root folder, not just direct children.
         ManagedObjectReference viewMor = vimService.CreateContainerView(serviceContent.viewManager, 
            serviceContent.rootFolder, new[] {managedObjectType}, true);

         // skip = true leaves out the view object's own properties, while the traversal over its
         // view property reaches the contained objects.
         var objSpec = new ObjectSpec
            {
               obj = viewMor,
               skip = true
            };

         var viewTraversalSpec = new TraversalSpec
            {
               type = "ContainerView",
               path = "view",
               skip = false
            };

         objSpec.selectSet = new SelectionSpec[] {viewTraversalSpec};
         var spec = new PropertySpec
            {
               type = managedObjectType,
               all = false,
               pathSet = properties
            };

         var propertyFilterSpec = new PropertyFilterSpec();
         propertyFilterSpec.objectSet = new[] {objSpec};
         propertyFilterSpec.propSet = new[] {spec};

         return propertyFilterSpec;
      }

      private ReadOnlyCollection<ManagedObjectInfo> RetrieveManagedObjectInfos(PropertyFilterSpec propertyFilterSpec)
      {
         var result = new List<ManagedObjectInfo>();

         // A non-null token in the result means more pages remain, and they must be fetched with
         // ContinueRetrievePropertiesEx.
         RetrieveResult retrieveResult = _vimService.RetrievePropertiesEx(_serviceContent.propertyCollector,
                                                                          new[] {propertyFilterSpec},
                                                                          new RetrieveOptions());
         if (retrieveResult == null)
            return result.AsReadOnly();

         // Objects without a propSet are skipped, and each named object triggers its own
         // LoadManagedObjectPath query during enumeration, so N objects need N extra property
         // queries.
         result.AddRange(
            retrieveResult.objects
               .Where(obj => obj.propSet != null)
               .SelectMany(obj => obj.propSet, (obj, prop) => new {obj, prop})
               .Where(pair => pair.prop.name == "name")
               .Select(pair => new {pair, value = (string) pair.prop.val})
               .Select(named => new ManagedObjectInfo(named.pair.obj.obj, named.value, LoadManagedObjectPath(named.pair.obj.obj))));
         // Applies the same projection to each continuation page until the server returns no
         // token.
         while (retrieveResult.token != null)
         {
            retrieveResult = _vimService.ContinueRetrievePropertiesEx(_serviceContent.propertyCollector,
                                                                      retrieveResult.token);
            result.AddRange(
               retrieveResult.objects
                  .Where(obj => obj.propSet != null)
                  .SelectMany(obj => obj.propSet, (obj, prop) => new {obj, prop})
                  .Where(pair => pair.prop.name == "name")
                  .Select(pair => new {pair, value = (string) pair.prop.val})
                  .Select(named => new ManagedObjectInfo(named.pair.obj.obj, named.value, LoadManagedObjectPath(named.pair.obj.obj))));
         }
         return result.AsReadOnly();
      }

      private string LoadManagedObjectPath(ManagedObjectReference mor)
      {
         PropertyFilterSpec propertyFilterSpec = CreatePathPropertyFilter(mor);
         return RetrieveManagedObjectPath(propertyFilterSpec);
      }

      private static PropertyFilterSpec CreatePathPropertyFilter(ManagedObjectReference mor)
      {
         // skip = true leaves the starting object's own name out of the result, so the path
         // contains only its ancestors.
         var objSpec = new ObjectSpec
            {
               obj = mor,
               skip = true,
               skipSpecified = true
            };

         // The selectSet refers back to this spec by its name, so the collector keeps following
         // parent until an entity has none, which returns every ancestor.
         TraversalSpec traversalSpec = new TraversalSpec()
            {
               name = "parentTraversal",
               type = "ManagedEntity",
               path = "parent",
               skip = false,
               selectSet = 
                  new SelectionSpec[]
                  {
                     new SelectionSpec()
                     {
                        name = "parentTraversal",
                     }
                  }
            };


         // The first hop goes from the object's own type to its parent and then hands over to the
         // recursive parentTraversal.
         TraversalSpec firstStepSpec = new TraversalSpec()
            {
               name = "traversal",
               type = mor.type,
               path = "parent",
               skip = false,
               selectSet = new TraversalSpec[]
                  {
                     traversalSpec
                  }
            };

         // For this type the first hop follows the distributed switch instead of parent, so the
         // path runs through the switch and its ancestors.
         if (mor.type == "DistributedVirtualPortgroup")
         {
            firstStepSpec.path = "config.distributedVirtualSwitch";
         }

         objSpec.selectSet = new SelectionSpec[] { firstStepSpec };

         var spec = new PropertySpec
         {
            type = "ManagedEntity",
            all = false,
            pathSet = new[] { "name" }
         };

         var propertyFilterSpec = new PropertyFilterSpec();
         propertyFilterSpec.objectSet = new[] { objSpec };
         propertyFilterSpec.propSet = new[] { spec };
         return propertyFilterSpec;
      }

      private string RetrieveManagedObjectPath(PropertyFilterSpec propertyFilterSpec)
      {
         RetrieveResult retrieveResult = _vimService.RetrievePropertiesEx(_serviceContent.propertyCollector,
                                                                          new[] {propertyFilterSpec},
                                                                          new RetrieveOptions());
         // A null result yields an empty path.
         if (retrieveResult == null)
            return string.Empty;

         // Names are pushed in the order the collector returns them, and the stack's ToArray lists
         // the last-pushed name first, so objects returned as A, B, C give "C/B/A".
         var parentNames = new Stack<string>();
         ExtractNames(retrieveResult, parentNames);

         while (retrieveResult.token != null)
         {
            retrieveResult = _vimService.ContinueRetrievePropertiesEx(_serviceContent.propertyCollector,
                                                                      retrieveResult.token);
            ExtractNames(retrieveResult, parentNames);
         }

         return string.Join("/", parentNames.ToArray());
      }

      private string QueryVCenterInstanceName()
      {
         // Any failure of the option query is caught and yields an empty name.
         try
         {
            OptionValue[] options = _vimService.QueryOptions(_serviceContent.setting,
                                                             "VirtualCenter.InstanceName");
            if (options != null && options.Length > 0)
            {
               // Only the first option's value is used, converted with ToString.
               return options[0].value.ToString();
            }
         }
         catch (Exception)
         {

         }

         return string.Empty;
      }

      private void ExtractNames(RetrieveResult result, Stack<string> parentNames)
      {
         if (result == null || result.objects == null)
            return;

         // The objects are walked by index so that each entry can be compared with the one after
         // it.
         int count = result.objects.Count();

         for (int i = 0; i < count; ++i)
         {
            ObjectContent obj = result.objects.ElementAt(i);

            if (obj != null && obj.propSet != null)
            {
               foreach (var prop in obj.propSet)
               {
                  if (prop != null && prop.name == "name")
                  {
                     // The next returned object is treated as the current one's parent; a Folder
                     // followed by a Datacenter is left out of the path because the break skips
                     // the push.
                     int peekIndex = i + 1;
                     ObjectContent peek = peekIndex < count ? result.objects.ElementAt(peekIndex) : null;

                     if (peek != null && !IsObjectNameVisibleInPath(obj.obj, peek.obj))
                        break;

                     string objectName = (string)prop.val;
                     // The root folder's name is replaced by the vCenter instance name when one
                     // was found.
                     if (IsRoot(obj.obj) && !string.IsNullOrEmpty(_vCenterInstanceName))
                     {
                        objectName = _vCenterInstanceName;
                     }

                     parentNames.Push(objectName);
                     // Only the first name property of an object is used.
                     break;
                  }
               }
            }
         }
      }

      private bool IsRoot(ManagedObjectReference obj)
      {
         // Matches both the type and the value of the session's root folder reference.
         return obj.type == _serviceContent.rootFolder.type && obj.Value == _serviceContent.rootFolder.Value;
      }

      private bool IsObjectNameVisibleInPath(ManagedObjectReference obj, ManagedObjectReference parentObj)
      {
         if (obj == null)
            return false;

         if (parentObj == null)
            return true;

         // Only a Datacenter parent hides its child, and only when that child is a Folder; a null
         // child is hidden and a null parent shows the child.
         switch (parentObj.type)
         {
            case "Datacenter":
               return obj.type != "Folder";
         }

         return true;
      }
   }
}
