/*
 * Builds the 44-byte header of a PCM WAV file: a RIFF chunk containing a 16-byte fmt chunk and a
 * data chunk. Every multi-byte field is written little-endian by shifting and masking. The caller
 * passes the total file length including the header, and both chunk sizes are derived from it.
 */
namespace elteNia.util
{
    class WaveHeaderUtil
    {
        public static byte[] getWaveFileHeader(int sampleRate
            ,int channels,int bitsPerSample,int bytePerSecond
            ,long fileLenIncludeHeader)
        {
            byte[] header = new byte[44];

            // The RIFF size leaves out the 8 bytes of the RIFF tag and of this size field, e.g. a
            // 1044-byte file gives 1036.
            long totalDataLen = fileLenIncludeHeader - 8;

            // The data size is the file minus the 44-byte header: 1036 - 36 = 1000 for the same
            // file.
            long payloadLen = totalDataLen - 36;

            header[0] = (byte)'R';  // RIFF/WAVE header
            header[1] = (byte)'I';
            header[2] = (byte)'F';
            header[3] = (byte)'F';
            // The lowest byte comes first; only the low 32 bits are kept, so a length of 4 GiB or
            // more is truncated.
            header[4] = (byte)(totalDataLen & 0xff);
            header[5] = (byte)((totalDataLen >> 8) & 0xff);
            header[6] = (byte)((totalDataLen >> 16) & 0xff);
            header[7] = (byte)((totalDataLen >> 24) & 0xff);
            header[8] = (byte)'W';
            header[9] = (byte)'A';
            header[10] = (byte)'V';
            header[11] = (byte)'E';
            header[12] = (byte)'f';  // 'fmt ' chunk
            header[13] = (byte)'m';
            header[14] = (byte)'t';
            header[15] = (byte)' ';
            header[16] = 16;  // 4 bytes: size of 'fmt ' chunk
            header[17] = 0;
            header[18] = 0;
            header[19] = 0;
            header[20] = 1;  // format = 1
            header[21] = 0;
            // Only one byte of channels is written and byte 23 stays zero, so channels must fit in
            // 0 to 255.
            header[22] = (byte)channels;
            header[23] = 0;
            header[24] = (byte)(sampleRate & 0xff);
            header[25] = (byte)((sampleRate >> 8) & 0xff);
            header[26] = (byte)((sampleRate >> 16) & 0xff);
            header[27] = (byte)((sampleRate >> 24) & 0xff);
            // The caller computes this value, e.g. 16000 Hz * 1 channel * 16 bits / 8 = 32000.
            header[28] = (byte)(bytePerSecond & 0xff);
            header[29] = (byte)((bytePerSecond >> 8) & 0xff);
            header[30] = (byte)((bytePerSecond >> 16) & 0xff);
            header[31] = (byte)((bytePerSecond >> 24) & 0xff);
            // Block align is the number of bytes per sample frame, e.g. 16 bits * 2 channels / 8 =
            // 4, written as one byte with byte 33 zero.
            header[32] = (byte)((bitsPerSample * channels) / 8);  // block align
            header[33] = 0;
            header[34] = (byte)bitsPerSample;  // bits per sample
            header[35] = 0;
            header[36] = (byte)'d';
            header[37] = (byte)'a';
            header[38] = (byte)'t';
            header[39] = (byte)'a';
            header[40] = (byte)(payloadLen & 0xff);
            header[41] = (byte)((payloadLen >> 8) & 0xff);
            header[42] = (byte)((payloadLen >> 16) & 0xff);
            header[43] = (byte)((payloadLen >> 24) & 0xff);
            return header;
        }
    }
}
