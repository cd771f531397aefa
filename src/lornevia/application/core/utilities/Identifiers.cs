/*
 * Builds identifier strings. generateUID joins a dotted base (TALVETRO_UID_BASE unless another is
 * passed), the current Unix time in whole seconds and a random non-negative integer.
 * generatePatientID returns the next value of an in-memory counter.
 */
using System;

using com.ms.vjsharp.lang;

namespace lornevia.application.core.utilities
{
    public sealed class Identifiers
    {
        public sealed class DICOM
        {
            ///
            /// DICOM specific uid's, Patient ids
            ///
            public static System.String TALVETRO_UID_BASE = "1.2.826.0.1.3680043.2.151";
            private static System.Random random = new System.Random();
            private static System.Int32 pid;

            ///
            /// Generates unique id.
            ///
            public static System.String generateUID()
            {
                return generateUID(TALVETRO_UID_BASE);
            }

            ///
            /// Generates unique id.
            ///
            public static System.String generateUID(System.String @base)
            {
                // The result has the form base.seconds.random, for example base +
                // ".1700000000.48213". Ticks since the Unix epoch are divided by TicksPerSecond
                // and cast to Int32, and random.Next() never returns a negative number.
                return @base + 
                    "." + (Int32)((DateTime.UtcNow.Ticks - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).Ticks) / System.TimeSpan.TicksPerSecond) + "." + System.Int32.Parse(random.Next().ToString());
            }

            ///
            /// Generates patient id.
            ///
            public static System.String generatePatientID()
            {
                // pid is static and starts at 0, so the first call returns "1"; the count starts
                // again in each new process.
                pid++;
                return pid.ToString();
            }
        }
    }
}
