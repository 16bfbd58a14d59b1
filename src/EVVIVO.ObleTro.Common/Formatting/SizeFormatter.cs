namespace EVVIVO.ObleTro.Common.Formatting
{
    using System;
    using ErrorHandling;

    /// <summary>
    /// Provides possibility of size formatting by appropriate sizes (KB, MB, GB etc.)
    /// </summary>
    public sealed class SizeFormatter
    {
        private readonly string[] _units;
        
        /// <summary>
        /// Creates instance of the SizeFormatter.
        /// </summary>
        /// <param name="units">Units of a fixed length</param>
        public SizeFormatter(string[] units)
        {
            Invariant.IsNotNull(units, "units");
            // Exactly four units, one per step of 1024: bytes, then each larger unit up to 1024^3.
            Invariant.IsTrue(units.Length == 4, "units.Length == 4 expected");

            _units = units;
        }

        /// <summary>
        /// Formats size in appropriate units.
        /// </summary>
        /// <param name="size">Size to format in byte</param>
        public string FormatInAppropriateUnits(long size)
        {
            Invariant.IsTrue(size >= 0, "Invalid size value.");

            long intPart = size;
            int i;
            int unitsLength = _units.Length - 1;
            // Divides by 1024 until below 1024 or the last unit is reached; for example 1536 ends
            // with intPart 1 and i 1.
            for (i = 0; intPart / 1024 != 0 && i < unitsLength; intPart /= 1024, i++);

            // The remainder below the chosen unit as a fraction; for 1536 it is 512/1024 = 0.5,
            // which prints "1.5" with the second unit.
            double fracPart = (size % Math.Pow(1024, i)) / Math.Pow(1024, i);

            return string.Format("{0} {1}", (intPart + fracPart).ToString("#0.##"), _units[i]);
        }
    }
}
