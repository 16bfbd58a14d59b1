/*
 * Names the two disk provisioning choices, Thick and Thin.
 */
namespace EVVIVO.ObleTro.Deployment
{
    public enum DiskProvisioning 
    {
        Thick,
        Thin
    }
}
