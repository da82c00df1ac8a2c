/*
 * Maps a value linearly from one range onto another.
 */
using UnityEngine;

namespace Extensions {
    public static class Math {
        public static float Remap(this float value, float fromInput, float toInput, float fromMapped, float toMapped) {
            // Example: Remap(5, 0, 10, 100, 200) gives 100 + 5 * 100 / 10 = 150; values outside
            // the input range are extrapolated, not clamped.
            return fromMapped + (value - fromInput) * (toMapped - fromMapped) / (toInput - fromInput);
        }
    }
}
