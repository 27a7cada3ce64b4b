/*
 * Formats a signed byte count as a short string in steps of 1024, with GB as the largest unit.
 */
using System;
using System.Globalization;

namespace Telbera.CloudSync.Common
{
    public static class ByteExtensions
    {
        private static readonly string[] _units = { "B", "KB", "MB", "GB" };

        /// <summary>
        /// A byte count for people, in steps of 1024: 512 gives "512 B", 1536 gives "1.5 KB".
        /// </summary>
        public static string FriendlyBytes(this long bytes)
        {
            // Casting to double before Math.Abs keeps long.MinValue from overflowing; the sign is
            // added back below.
            double size = Math.Abs((double)bytes);
            var unit = 0;
            // The loop stops at GB, so 5 TB prints as "5120 GB".
            while (size >= 1024 && unit < _units.Length - 1)
            {
                size /= 1024;
                unit++;
            }

            var sign = bytes < 0 ? "-" : string.Empty;
            return sign + size.ToString("0.#", CultureInfo.InvariantCulture) + " " + _units[unit];
        }
    }
}
