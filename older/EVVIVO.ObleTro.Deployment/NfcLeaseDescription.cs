/*
 * Pairs an import's lease reference with the lease info read once the lease became ready.
 */
namespace EVVIVO.ObleTro.Deployment
{
	#region Using Directives

	using VimApi;

	#endregion

	public class NfcLeaseDescription
	{
		#region Public Properties

		public ManagedObjectReference ServerObject { get; set; }

		public HttpNfcLeaseInfo LeaseInfo { get; set; }

		#endregion
	}
}
