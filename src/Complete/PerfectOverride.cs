/*
 * Serializable data holding a reference orthographic camera size and a pixels-per-unit value.
 */
using System;

namespace Complete{
    [Serializable]
    public class PerfectOverride{
        public int referenceOrthographicSize;
        public float referencePixelsPerUnit;
    }
}
