// Replacement for the OpenAL C# binding (not served here): P/Invoke into OpenAL Soft, libopenal.so.1.
using System;
using System.Runtime.InteropServices;

namespace OpenAL {
    /// <summary>
    /// The ALC 1.1 device and context calls the mod uses.
    /// </summary>
    public static class ALC10 {
        private const string lib = "libopenal.so.1";

        /// <summary>
        /// Opens a device by name. The string goes through as is: OpenAL Soft opens the default
        /// device for "" as for NULL.
        /// </summary>
        [DllImport(lib)]
        public static extern IntPtr alcOpenDevice(string devicename);

        [DllImport(lib, EntryPoint = "alcCreateContext")]
        private static extern IntPtr alcCreateContextNative(IntPtr device, int[] attrlist);

        /// <summary>
        /// Creates a context. OpenAL wants NULL or a zero-terminated attribute list, so the binding
        /// passes NULL for an empty array; a non-empty one is passed as is and must end with 0.
        /// </summary>
        public static IntPtr alcCreateContext(IntPtr device, int[] attrlist) {
            return alcCreateContextNative(device, attrlist == null || attrlist.Length == 0 ? null : attrlist);
        }

        [DllImport(lib)]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool alcMakeContextCurrent(IntPtr context);

        [DllImport(lib)]
        public static extern int alcGetError(IntPtr device);

        [DllImport(lib)]
        public static extern void alcDestroyContext(IntPtr context);

        [DllImport(lib)]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool alcCloseDevice(IntPtr device);
    }

    /// <summary>
    /// The AL 1.1 buffer, source and listener calls the mod uses, with constants from the spec.
    /// </summary>
    public static class AL10 {
        private const string lib = "libopenal.so.1";

        public const int AL_PITCH = 0x1003;
        public const int AL_POSITION = 0x1004;
        public const int AL_VELOCITY = 0x1006;
        public const int AL_LOOPING = 0x1007;
        public const int AL_BUFFER = 0x1009;
        public const int AL_GAIN = 0x100A;
        public const int AL_ORIENTATION = 0x100F;

        [DllImport(lib)]
        public static extern int alGetError();

        [DllImport(lib)]
        public static extern void alGenBuffers(int n, out uint buffers);

        [DllImport(lib)]
        public static extern void alBufferData(uint buffer, int format, byte[] data, int size, int freq);

        [DllImport(lib)]
        public static extern void alDeleteBuffers(int n, uint[] buffers);

        [DllImport(lib)]
        public static extern void alGenSources(int n, [Out] uint[] sources);

        [DllImport(lib)]
        public static extern void alDeleteSources(int n, uint[] sources);

        [DllImport(lib)]
        public static extern void alSourcei(uint source, int param, int value);

        [DllImport(lib)]
        public static extern void alSourcef(uint source, int param, float value);

        [DllImport(lib)]
        public static extern void alSourcefv(uint source, int param, float[] values);

        [DllImport(lib)]
        public static extern void alListenerfv(int param, float[] values);

        [DllImport(lib)]
        public static extern void alSourcePlay(uint source);

        [DllImport(lib)]
        public static extern void alSourcePause(uint source);

        [DllImport(lib)]
        public static extern void alSourceStop(uint source);
    }
}
