/*
 * Reports a fixed build flag: IsBeta always returns false.
 */
namespace EVVIVO.ObleTro.Common
{
   public static class BuildInfo
   {
      public static bool IsBeta
      {
         get { return false; }
      }
   }
}
