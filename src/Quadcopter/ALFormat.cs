namespace Quadcopter
{
#pragma warning disable 1591
    //
    // Summary:
    //     Formats of the sample data held by a buffer.
    public enum ALFormat
    {
        //
        // Summary:
        //     Unsigned 8-bit mono buffer
        Mono8 = 4352,
        //
        // Summary:
        //     Unsigned 16-bit mono buffer
        Mono16 = 4353,
        //
        // Summary:
        //     Unsigned 8-bit stereo buffer
        Stereo8 = 4354,
        //
        // Summary:
        //     Unsigned 16-bit stereo buffer
        Stereo16 = 4355,
        //
        // Summary:
        //     Adpcm encoded, mono buffer, with block length of 36
        MonoIma4 = 4864,
        //
        // Summary:
        //     Adpcm encoded, stereo buffer, with block length of 36, per channel
        StereoIma4 = 4865,
        //
        // Summary:
        //     Microsoft Adpcm encoded, mono buffer, with block length of 256
        MonoMSAdpcm = 4866,
        //
        // Summary:
        //     Microsoft Adpcm encoded, stereo buffer, with block length of 256, per channel
        StereoMSAdpcm = 4867,
        //
        // Summary:
        //     32-bit floating-point PCM format mono buffer.     Only available with ALC_EXT_FLOAT32
        //     enabled
        MonoFloat32 = 0x10010,
        //
        // Summary:
        //     32-bit floating-point PCM format stereo buffer.     Only available with ALC_EXT_FLOAT32
        //     enabled
        StereoFloat32 = 65553
    }
#pragma warning restore 1591
}
