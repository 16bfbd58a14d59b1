/*
 * Guard helpers that throw on failure: ArgumentNullException for null references,
 * ArgumentException for null or blank strings, and InvalidOperationException prefixed with
 * "Internal error: " for false conditions.
 */
using System;

namespace EVVIVO.ObleTro.Common.ErrorHandling
{
   public static class Invariant
   {
      public static void IsNotNull<T>(T arg, string paramName) where T : class
      {
         if (arg == null)
         {
            throw new ArgumentNullException(paramName);
         }
      }

      public static void IsValidString(string str, string paramName)
      {
         // Whitespace-only input such as "   " trims to empty and is rejected.
         if (str == null || str.Trim() == string.Empty)
         {
            throw new ArgumentException("Null or empty string", paramName);
         }
      }

      public static void IsTrue(bool condition, string message)
      {
         if (!condition)
         {
            throw new InvalidOperationException("Internal error: " + message);
         }
      }
   }
}
