/*
 * Serializable border and correction values, with a separate set of fields prefixed DJump,
 * editable in the inspector.
 */
using System;

namespace WELDAZO.Runner.Views.Params
{
    [Serializable]
    public class CameraPlayerBorders
    {
        public float UpBorder;
        public float UpCorrection;
        public float DownBorder;
        public float DownCorrection;
        public float DJumpUpCorrection;
        public float DJumpDownBorder;
        public float DJumpDownCorrection;
    }
}
