/*
 * Parses a RIFF/WAVE file into its raw sample bytes, sample rate and OpenAL format. It checks the
 * 12-byte header, then walks the chunks one by one. From the "fmt " chunk it keeps the channel
 * count, bit depth and rate, and from the "data" chunk it keeps the sample bytes. It then maps the
 * channel count and bit depth to one of four ALFormat values. Any other layout, a missing chunk,
 * or a chunk that runs past the end throws InvalidDataException.
 */
using System;
using System.IO;
using System.Text;

namespace Quadcopter {
    /// <summary>
    /// Reads the samples of a RIFF/WAVE PCM file with 1 or 2 channels of 8 or 16 bits.
    /// </summary>
    internal class WaveFileData {
        private const int WAVE_FORMAT_PCM = 1;

        /// <summary>
        /// The samples of the "data" chunk, as stored in the file.
        /// </summary>
        public byte[] Data { get; private set; }
        public int SampleRate { get; private set; }
        public ALFormat SoundFormat { get; private set; }

        public void LoadFromFile(string path) {
            using (BinaryReader reader = new BinaryReader(File.OpenRead(path))) {
                long length = reader.BaseStream.Length;
                // The 12 bytes are the "RIFF" id, the size and the "WAVE" id that are read next.
                if (length < 12 || ReadId(reader) != "RIFF") {
                    throw new InvalidDataException(path + ": not a RIFF file");
                }
                // The RIFF size is ignored; the chunk loop is bounded by the real stream length
                // instead.
                reader.ReadUInt32();
                if (ReadId(reader) != "WAVE") {
                    throw new InvalidDataException(path + ": not a WAVE file");
                }

                int channels = 0;
                int bits = 0;
                bool haveFormat = false;
                // Reset so that a file without a "data" chunk cannot keep the samples of an
                // earlier call.
                Data = null;

                // Chunks follow one another, each an id, a size and a body padded to an even size.
                while (reader.BaseStream.Position + 8 <= length) {
                    // The loop runs while a full 8-byte chunk header remains; any shorter tail is
                    // ignored.
                    string id = ReadId(reader);
                    long size = reader.ReadUInt32();
                    long body = reader.BaseStream.Position;
                    if (body + size > length) {
                        throw new InvalidDataException(path + ": chunk \"" + id + "\" runs past the end of the file");
                    }

                    if (id == "fmt ") {
                        // Sixteen bytes hold the six fields read below; a longer body is skipped
                        // by the seek after this branch.
                        if (size < 16) {
                            throw new InvalidDataException(path + ": \"fmt \" chunk is too short");
                        }
                        int formatTag = reader.ReadUInt16();
                        channels = reader.ReadUInt16();
                        SampleRate = (int)reader.ReadUInt32();
                        reader.ReadUInt32(); // byte rate
                        reader.ReadUInt16(); // block align
                        bits = reader.ReadUInt16();
                        if (formatTag != WAVE_FORMAT_PCM) {
                            throw new InvalidDataException(path + ": format " + formatTag + " is not PCM");
                        }
                        haveFormat = true;
                    } else if (id == "data") {
                        // If a file has two "data" chunks, the later one replaces the earlier.
                        Data = reader.ReadBytes((int)size);
                    }

                    // The seek is taken from the start of the body, so bodies that were not read,
                    // or only partly read, are skipped; an odd size adds the pad byte, so a 9-byte
                    // body puts the next chunk at body + 10.
                    reader.BaseStream.Position = body + size + (size & 1);
                }

                if (!haveFormat) {
                    throw new InvalidDataException(path + ": no \"fmt \" chunk");
                }
                if (Data == null) {
                    throw new InvalidDataException(path + ": no \"data\" chunk");
                }

                // Only 1 or 2 channels of 8 or 16 bits are accepted.
                if (channels == 1 && bits == 8) {
                    SoundFormat = ALFormat.Mono8;
                } else if (channels == 1 && bits == 16) {
                    SoundFormat = ALFormat.Mono16;
                } else if (channels == 2 && bits == 8) {
                    SoundFormat = ALFormat.Stereo8;
                } else if (channels == 2 && bits == 16) {
                    SoundFormat = ALFormat.Stereo16;
                } else {
                    throw new InvalidDataException(path + ": " + channels + " channels of " + bits + " bits is not supported");
                }
            }
        }

        private static string ReadId(BinaryReader reader) {
            return Encoding.ASCII.GetString(reader.ReadBytes(4));
        }
    }
}
