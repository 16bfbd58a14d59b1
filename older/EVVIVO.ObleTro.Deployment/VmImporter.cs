/*
 * Drives an OVF import through the vSphere web service: it checks the descriptor and a host,
 * builds an import spec, then imports the vApp and waits for its lease to become ready.
 * PrepareForImport must run before ImportVm, because it stores the import spec and the host's root
 * resource pool that ImportVm reuses. Every OVF manager call passes the same locale and an empty
 * deployment option.
 */
namespace EVVIVO.ObleTro.Deployment
{
	#region Using Directives

	using System.Collections.Generic;
	using System.Linq;

	using EVVIVO.ObleTro.Common;

	using VimApi;

	#endregion

	public class VmImporter
	{
		#region Constants

		private const string InvalidCallOrderMsg = "Invalid method call order. Call PrepareForImport() before";

		private const string ErrorImportingMsg = "Error importing VApp";

		#endregion

		#region Fields

		private readonly VimService _service;

		private readonly ServiceContent _serviceContent;

		private readonly string _ovfXml;

		private readonly string _language;

		/// <summary>
		/// Stays null until PrepareForImport runs, or if the service returns no spec; ImportVm
		/// refuses to run while it is null.
		/// </summary>
		private ImportSpec _importSpec;

		private ManagedObjectReference _resourcePool;

		#endregion

		#region Constructors and Destructors

		public VmImporter(VimService service, ServiceContent serviceContent, string ovf, string language)
		{
			this._service = service;
			this._serviceContent = serviceContent;
			this._ovfXml = ovf;
			this._language = language;
		}

		#endregion

		#region Public Methods and Operators

		public OvfParseDescriptorResult ParseDescription()
		{
			var prm = new OvfParseDescriptorParams
			{
				locale = this._language, 
				deploymentOption = string.Empty
			};

			var result = this._service.ParseDescriptor(this._serviceContent.ovfManager, this._ovfXml, prm);
			// Any parse error is thrown as one exception carrying all the faults; warnings are
			// left in the returned result.
			if (result.error != null)
			{
				throw new LocalizedFaultException
				{
					Faults = new List<LocalizedMethodFault>(result.error)
				};
			}

			return result;
		}

		public OvfValidateHostResult ValidateHost(ManagedObjectReference host)
		{
			var prm = new OvfValidateHostParams { locale = this._language, deploymentOption = string.Empty };

			// The result is returned unchecked, so the caller must inspect its errors.
			return this._service.ValidateHost(this._serviceContent.ovfManager, this._ovfXml, host, prm);
		}

		public ResultMessages PrepareForImport(UserInputParams userParameters)
		{
			// Host, NetworkMaping and CustomProperties must be non-null; empty collections become
			// empty arrays.
			var prm = new OvfCreateImportSpecParams
			{
				diskProvisioning = userParameters.Provisioning,
				entityName = userParameters.SvmName,
				hostSystem = userParameters.Host.ServerObjectReference,
				networkMapping = userParameters.NetworkMaping.ToArray(),
				propertyMapping =
					userParameters.CustomProperties.Select(kv => new KeyValue { key = kv.Key, value = kv.Value })
						.ToArray(),
				locale = this._language,
				deploymentOption = string.Empty
			};

			var hostTravers = new HostObjectTraversal(userParameters.Host.ServerObjectReference, this._service, this._serviceContent);
			this._resourcePool = hostTravers.GetRootResourcePool();

			var result = this._service.CreateImportSpec(this._serviceContent.ovfManager, this._ovfXml, this._resourcePool, userParameters.Datastore, prm);

			// Stored before the errors are examined, so a spec returned alongside errors still
			// lets ImportVm proceed.
			this._importSpec = result.importSpec;

			var resultMessage = new ResultMessages
			{
				Warnings = new List<LocalizedMethodFault>(),
				Errors = new List<LocalizedMethodFault>()
			};

			if (result.error != null)
			{
				resultMessage.Errors.AddRange(result.error);
			}

			if (result.warning != null)
			{
				resultMessage.Warnings.AddRange(result.warning);
			}

			return resultMessage;
		}

		/// <exception cref="LocalizedFaultException"><description> Lease error.</description></exception>
		public NfcLeaseDescription ImportVm(ManagedObjectReference host)
		{
			if (this._importSpec == null)
			{
				throw new VCenterException(InvalidCallOrderMsg);
			}

			// The target VM folder is looked up from the same resource pool the spec was built
			// for.
			var resourceTraves = new ResourcePoolInteraction(this._resourcePool, this._service, this._serviceContent);

			var leaseRef = this._service.ImportVApp(
				this._resourcePool, 
				this._importSpec, 
				resourceTraves.GetVmFolder(), 
				host);

			var leaseInfo = this.WaitForImportComplete(leaseRef);

			return new NfcLeaseDescription { ServerObject = leaseRef, LeaseInfo = leaseInfo };
		}

		#endregion

		#region Methods

		/// <exception cref="LocalizedFaultException"><description> Lease error.</description></exception>
		private HttpNfcLeaseInfo WaitForImportComplete(ManagedObjectReference nfcLease)
		{
			var pSpec = new PropertySpec { type = "HttpNfcLease", pathSet = new[] { "state", "error", "info" } };

			using (var stateTracer = new StateChangeTracer(this._service, this._serviceContent, nfcLease, pSpec))
			{
				// The filter has to exist before WaitNextChange can report changes.
				stateTracer.InitializeFilter();

				do
				{
					stateTracer.WaitNextChange();

					var state = stateTracer.GetProperty<System.Xml.XmlNode[]>("state");
					// The state arrives as XML nodes; its value, such as "ready", is read from the
					// second node's text.
					var stateValue = state[1].InnerText;

					switch (stateValue)
					{
						case "ready":
							return stateTracer.GetProperty<HttpNfcLeaseInfo>("info");
						case "error":
							var leaseException = new LocalizedFaultException(ErrorImportingMsg);
							var error = stateTracer.GetProperty<LocalizedMethodFault>("error");
							leaseException.Faults = new List<LocalizedMethodFault> { error };

							throw leaseException;
						default:
							// Any other state waits for the next change; there is no timeout, so
							// this blocks until the lease reaches ready or error.
							continue;
					}
				}
				while (true);
			}
		}

		#endregion
	}
}
