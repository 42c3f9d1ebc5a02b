/*
 * Mutable value type holding one touch sample, which providers fill in and return by copy.
 */
using UnityEngine;

namespace WELDAZO.UserInput
{
    public struct Touch
    {
        public int FingerId { get; set; }
        public Vector2 Position { get; set; }
        public Vector2 DeltaPosition { get; set; }
        public float Time { get; set; }
        public float DeltaTime { get; set; }
        public int TapCount { get; set; }
        public TouchPhase Phase { get; set; }
    }
}
