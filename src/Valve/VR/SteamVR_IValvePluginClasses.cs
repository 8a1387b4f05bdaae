/*
 * OpenVR data structs: a pointer pair for an application override key and value, and a
 * tracked-camera frame header with type, size, pixel depth, sequence and pose. The third struct
 * holds the distortion coordinates.
 */
using System;
using p = System.IntPtr;

namespace Valve.VR
{
    public struct AppOverrideKeys_t
    {
        public p pchKey;
        public p pchValue;
    };

    public struct CameraVideoStreamFrameHeader_t
    {
        public EVRTrackedCameraFrameType eFrameType;
        public uint nWidth;
        public uint nHeight;
        public uint nBytesPerPixel;
        public uint nFrameSequence;
        /// <summary>
        /// Embeds a whole TrackedDevicePose_t by value.
        /// </summary>
        public TrackedDevicePose_t standingTrackedDevicePose;
    };

    public struct DistortionCoordinates_t
    {
        /// <summary>
        /// Holds two floats per colour channel, red, green and blue, for six in total.
        /// </summary>
        public float rfRed0;
        public float rfRed1;
        public float rfGreen0;
        public float rfGreen1;
        public float rfBlue0;
        public float rfBlue1;
    };
}
