/*
 * Plays looping propeller sounds through OpenAL, using two buffers (mid and high RPM) that are
 * shared by eight sources, one for each propeller in each RPM slot. Initialize opens the device
 * and makes a context current. LoadSound then fills each buffer, and SetSources creates the
 * sources and binds them to those buffer ids, so both LoadSound calls must come first. After that,
 * PlaySources starts everything. Each frame, SetSourceSound crossfades gain and pitch between the
 * two slots, while SetSourcePosVel and SetListener move the 3D sound. Destroy releases sources,
 * buffers, context and device, and any OpenAL error is raised as InvalidOperationException.
 */
using System;
using GTA;
using GTA.Math;
using OpenAL;

namespace Quadcopter {
    internal class AudioHandler {
        /// <summary>
        /// The numeric values double as indices: mid is buffer 0 and source slot k=0, high is
        /// buffer 1 and k=1.
        /// </summary>
        public enum eRPM { mid, high };

        /// <summary>
        /// Both handles stay IntPtr.Zero until Initialize runs.
        /// </summary>
        private IntPtr alDevice;
        private IntPtr alContext;

        private const int NUM_PROP = 4;
        private const int NUM_RPM = 2;

        /// <summary>
        /// One OpenAL buffer id per eRPM slot, written by LoadSound.
        /// </summary>
        private uint[] buffer;
        /// <summary>
        /// Index as NUM_PROP * rpmSlot + prop: 0-3 are mid, 4-7 are high.
        /// </summary>
        private uint[] source;
        /// <summary>
        /// Multiplies every pitch that SetSourceSound sets.
        /// </summary>
        float timeScale = 1.0f;

        //constructor
        public AudioHandler() {
            alDevice = IntPtr.Zero;
            alContext = IntPtr.Zero;

            // The source array stays null until SetSources, so play, stop, pause, sound and
            // Destroy calls need SetSources first.
            buffer = new uint[NUM_RPM];
        }

        public void Initialize() {
            alDevice = ALC10.alcOpenDevice(string.Empty);
            CheckContextError("Could not Create Open AL Device", alDevice);

            int[] attributes = new int[0];

            alContext = ALC10.alcCreateContext(alDevice, attributes);
            CheckContextError("Could not Create Open AL Context", alDevice);

            // AL10 calls act on the current context, so the sources and buffers created later
            // belong to this one.
            ALC10.alcMakeContextCurrent(alContext);
            CheckContextError("Could not make OpenAL context current", alDevice);
        }

        public void Destroy() {
            // Sources go first because OpenAL refuses to delete a buffer still attached to a
            // source, and the context is released before it is destroyed.
            AL10.alDeleteSources(NUM_RPM * NUM_PROP, source);
            AL10.alDeleteBuffers(NUM_RPM, buffer);
            ALC10.alcMakeContextCurrent(IntPtr.Zero);
            ALC10.alcDestroyContext(alContext);
            ALC10.alcCloseDevice(alDevice);
        }

        /// <summary>
        /// Reads and clears the device-level error, applies string.Format only when args are given,
        /// and appends the numeric error code.
        /// </summary>
        internal static void CheckContextError(string message, IntPtr device, params object[] args) {
            int error;
            if ((error = ALC10.alcGetError(device)) != 0) {
                if (args != null && args.Length != 0)
                    message = string.Format(message, args);

                throw new InvalidOperationException(message + " (Reason: " + error + ")");
            }
        }

        /// <summary>
        /// Same as CheckContextError for AL-level errors; LoadSound passes alDevice as an arg,
        /// which Format ignores because the message has no placeholder.
        /// </summary>
        internal static void CheckError(string message, params object[] args) {
            int error;
            if ((error = AL10.alGetError()) != 0) {
                if (args != null && args.Length != 0)
                    message = string.Format(message, args);

                throw new InvalidOperationException(message + " (Reason: " + error + ")");
            }
        }

        public void SetSources(Vector3 pos, Vector3 vel) {
            // Allocates a fresh array of eight ids on each call.
            source = new uint[NUM_RPM * NUM_PROP];
            AL10.alGenSources(NUM_RPM * NUM_PROP, source);

            for (int i = 0; i < NUM_PROP; i++) {
                for (int k = 0; k < NUM_RPM; k++) {
                    // Example: propeller 2 in the high slot (k=1) uses source[4*1+2] = source[6],
                    // bound to buffer[1].
                    AL10.alSourcei(source[NUM_PROP * k + i], AL10.AL_BUFFER, (int)buffer[k]);
                    AL10.alSourcef(source[NUM_PROP * k + i], AL10.AL_PITCH, 1.0f);
                    // Gain starts at 0 and looping is on, so all sources can play continuously
                    // while SetSourceSound fades them in.
                    AL10.alSourcef(source[NUM_PROP * k + i], AL10.AL_GAIN, 0f);
                    AL10.alSourcei(source[NUM_PROP * k + i], AL10.AL_LOOPING, 1);
                }
                // Runs once per propeller and positions both of its slot sources.
                SetSourcePosVel(i, pos, vel);
            }
        }

        public void LoadSound(string filename, eRPM slot) {
            WaveFileData waveFile = new WaveFileData();
            waveFile.LoadFromFile(filename);

            // Loading the same slot again replaces the stored buffer id.
            AL10.alGenBuffers(1, out buffer[(int)slot]);
            CheckError("Could not alGenBuffers", alDevice);

            AL10.alBufferData(buffer[(int)slot], (int)waveFile.SoundFormat, waveFile.Data, waveFile.Data.Length, waveFile.SampleRate);
            CheckError("Could not alBufferData", alDevice);
        }

        public void PlaySources() {
            for (int i = 0; i < NUM_RPM * NUM_PROP; i++) {
                // Starts all eight, including those whose gain is still 0.
                AL10.alSourcePlay(source[i]);
                CheckError("Could not PlaySources");
            }
        }

        public void StopSources() {
            for (int i = 0; i < NUM_RPM * NUM_PROP; i++) {
                AL10.alSourceStop(source[i]);
                CheckError("Could not StopSources");
            }
        }

        /// <summary>
        /// Crossfades a propeller between its two slots by speed. At 0.4, mid has volume 1 and
        /// pitch 1, while high has volume 0. At 0.8, mid has volume 0 and pitch 1.7, while high has
        /// volume 1 and pitch 1.
        /// </summary>
        public void SetSourceSound(int prop, float speed) {
            for (int i = 0; i < NUM_RPM; i++) {
                float volume = 0;
                float pitch = 0;
                switch (i) {
                    case 0:
                        // Triangle: full volume at speed 0.4, falling linearly to 0 at speeds 0
                        // and 0.8; pitch rises 1.75 per unit of speed.
                        volume = 1.0f - Math.Abs(0.4f - speed) / 0.4f;
                        pitch = 1f - ((0.4f - speed) * 1.75f);
                        break;
                    case 1:
                        // Ramps from 0 at speed 0.4 to 1 at 0.8 and is capped at 1 above that;
                        // below 0.4 it goes negative and is clamped further down.
                        volume = 1.0f - (0.8f - speed) / 0.4f;
                        if (volume > 1f) volume = 1f;
                        pitch = 1f - ((0.8f - speed) * 1f);
                        break;
                }
                pitch *= timeScale;

                if (volume < 0) volume = 0;
                // Envelope is 1 at speed 1 and 0 at speeds 0 and 2; e.g. 0.96 at 0.8 and 0.64 at
                // 0.4.
                volume *= 1.0f - (speed - 1f) * (speed - 1f);

                volume *= GameSettings.Get.audioVolume;

                // Third-person and follow cameras play at 40% of the volume.
                if (GameSettings.Get.camMode == GameSettings.CameraMode.ThirdPerson || GameSettings.Get.camMode == GameSettings.CameraMode.Follow) {
                    volume *= 0.4f;
                }

                AL10.alSourcef(source[NUM_PROP * i + prop], AL10.AL_PITCH, pitch);
                AL10.alSourcef(source[NUM_PROP * i + prop], AL10.AL_GAIN, volume);
            }
        }

        public void SetSourcePosVel(int prop, Vector3 pos, Vector3 vel) {
            for (int i = 0; i < NUM_RPM; i++) {
                AL10.alSourcefv(source[NUM_PROP * i + prop], AL10.AL_POSITION, pos.ToArray());
                AL10.alSourcefv(source[NUM_PROP * i + prop], AL10.AL_VELOCITY, vel.ToArray());
            }
        }

        /// <summary>
        /// The forward vector is body +Y and the up vector is body +Z; AL_ORIENTATION takes "at"
        /// then "up" as six floats.
        /// </summary>
        public void SetListener(Vector3 pos, Vector3 vel, Quaternion rot) {
            Matrix rotmat = Matrix.RotationQuaternion(rot);
            Vector3 fwdB = rotmat.TransformPoint(Vector3.UnitY);
            Vector3 upB = rotmat.TransformPoint(Vector3.UnitZ);
            float[] ort = { fwdB.X, fwdB.Y, fwdB.Z, upB.X, upB.Y, upB.Z };

            AL10.alListenerfv(AL10.AL_POSITION, pos.ToArray());
            AL10.alListenerfv(AL10.AL_VELOCITY, vel.ToArray());
            AL10.alListenerfv(AL10.AL_ORIENTATION, ort);
        }

        /// <summary>
        /// Pauses each of the eight sources; alSourcePlay resumes them from the paused position.
        /// </summary>
        public void Pause() {
            for (int i = 0; i < NUM_PROP; i++) {
                for (int k = 0; k < NUM_RPM; k++) {
                    AL10.alSourcePause(source[NUM_PROP * k + i]);
                }
            }
        }

    }
}
