/*
 * Carries the user's deployment choices into PrepareForImport, which turns them into import-spec
 * parameters. Host and both collections must be non-null there.
 */
namespace EVVIVO.ObleTro.Deployment
{
	#region Using Directives

	using System.Collections.Generic;

	using EVVIVO.ObleTro.Common;

	using VimApi;

	#endregion

	public class UserInputParams
	{
		public HostDescription Host { get; set; }

		public string Provisioning { get; set; }

		public string SvmName { get; set; }

		public ManagedObjectReference Datastore { get; set; }

		public IList<OvfNetworkMapping> NetworkMaping { get; set; }

		public IDictionary<string, string> CustomProperties { get; set; }
	}
}
