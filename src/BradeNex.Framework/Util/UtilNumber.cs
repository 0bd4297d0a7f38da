/*
 * Supplies random integers from one shared generator, with both bounds included.
 */
using System;

namespace BradeNex.Framework.Util
{
    public static class UtilNumber
    {
        private static readonly Random random = new Random();

        /// <summary>
        /// min 到 max 之间的随机数，包含两端
        /// </summary>
        public static int GetChaos(int min, int max)
        {
            // Random is not thread-safe, so calls are serialized on the shared instance.
            lock (random)
            {
                return random.Next(min, max + 1);
            }
        }
    }
}
