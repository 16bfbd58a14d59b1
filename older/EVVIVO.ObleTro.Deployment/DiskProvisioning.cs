/*
 * Names the two disk provisioning modes: thick and thin.
 */
namespace EVVIVO.ObleTro.Deployment
{
	public enum DiskProvisioning
	{
		Thick, 
		
		Thin
	}
}
