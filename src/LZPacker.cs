/*
 * Compresses and restores byte arrays with a small LZ scheme. Encode writes a five-byte header,
 * which is the two-byte magic number and then the input length in three little-endian bytes,
 * followed by tokens. A literal run is a byte below 0x80 holding the count minus one, followed by
 * up to 128 raw bytes. A back reference is two bytes: the first has the high bit set and the low
 * seven distance bits, and the second holds the remaining distance bits above a length field.
 * Decode picks the length width from the magic number, so streams in the older six-bit format
 * still read. Both methods reset the shared static parameters through initLzParams before use.
 */
using UnityEngine;

public static class LZPacker
{
    public const int LZ_MAGIC_NUMBER = 0x7889;

    const int LZ_MAGIC_NUMBER_SAVE_VERSION_1 = 0x7887;

    const int LZ_LENGTH_BITS = 5;

    const int LZ_LENGTH_BITS_SAVE_VERSION_1 = 6;

    const int LZ_MIN_WORD_LENGTH = 3;

    const int LZ_MIN_WORD_LENGTH_SAVE_VERSION_1 = 3;

    private static int lzLengthBits;
    private static int lzLengthMask;
    private static int lzMaxDistance;
    private static int lzMinWordLength;
    private static int lzMaxWorldLength;

    /// <summary>
    /// With the current values (5 length bits, minimum 3) the mask is 31, distances reach 1023 and
    /// lengths run from 2 to 33. The older format (6 bits) gives mask 63, distances up to 511 and
    /// lengths up to 65. A length is stored minus (minWordLength - 1), so a stored 0 means 2.
    /// </summary>
    private static void initLzParams(int lengthBits, int minWordLength)
    {
        lzLengthBits = lengthBits;
        lzMinWordLength = minWordLength;
        lzLengthMask = (1 << lzLengthBits) - 1;
        lzMaxDistance = (1 << (15 - lzLengthBits));
        lzMaxWorldLength = (1 << lzLengthBits) + lzMinWordLength - 2;
    }

    /// <summary>
    /// Tries every start from searchFrom up to searchTo - minMatchLength and returns the first one
    /// that matches the whole pattern. Otherwise it returns the earliest start with the longest
    /// partial match, or -1 with matchLength minMatchLength - 1 when none reaches minMatchLength. A
    /// candidate close to the pattern may run into it, and Decode reproduces such overlaps by
    /// copying byte by byte.
    /// </summary>
    private static int FindLongestMatch(byte[] buffer, int searchFrom, int searchTo, int patternPosition, int patternLength, int minMatchLength, out int matchLength)
    {
        int longestMatch = minMatchLength - 1;
        int longestMatchPos = -1;
        
        for (int i = searchFrom; i <= searchTo - minMatchLength; i++)
        {
            int j;

            for (j = 0; j < patternLength && buffer[i + j] == buffer[patternPosition + j]; j++);

            if (j >= patternLength)
            {
                matchLength = patternLength;
                return i;
            }
            else if (j > longestMatch)
            {
                longestMatch = j;
                longestMatchPos = i;
            }
        }

        matchLength = longestMatch;
        return longestMatchPos;
    }

    public static int Encode(byte[] inputBuffer, int inputBufferSize, out byte[] outputBuffer)
    {
        int outBufferPos = 0;
        int j;
        int literalsCount = 0;

        initLzParams(LZ_LENGTH_BITS, LZ_MIN_WORD_LENGTH);

        // Leaves room for the header plus one count byte per 128 literals, the case where nothing
        // matches. Example: 256 input bytes reserve 264 bytes, of which 263 are used.
        int bufferSize = 6 + (int)(inputBufferSize * 129.0f / 128.0f);
        outputBuffer = new byte[bufferSize];
        outputBuffer[outBufferPos++] = (byte)((LZ_MAGIC_NUMBER >> 0) & 0xff);
        outputBuffer[outBufferPos++] = (byte)((LZ_MAGIC_NUMBER >> 8) & 0xff);
        outputBuffer[outBufferPos++] = (byte)(inputBufferSize & 0xff);
        outputBuffer[outBufferPos++] = (byte)((inputBufferSize >> 8) & 0xff);
        outputBuffer[outBufferPos++] = (byte)((inputBufferSize >> 16) & 0xff);

        for (int i = 0; i < inputBufferSize; i++)
        {
            // While literals are pending, a match must reach lzMinWordLength; otherwise a match
            // one byte shorter (2) is accepted.
            int minLength = literalsCount > 0 ? lzMinWordLength : lzMinWordLength - 1;
            int maxLength = Mathf.Min(inputBufferSize - i, lzMaxWorldLength);
            int foundMatchLength;
            int minPos;
            int foundMatchPos;
            int transformedDistance;

            if (maxLength >= minLength)
            {
                // Limits the window so that the distance fits the available bits, at most 1023
                // with the current values.
                minPos = Mathf.Max(0, i - (lzMaxDistance - 1));
                foundMatchPos = FindLongestMatch(inputBuffer, minPos, i, i, maxLength, minLength, out foundMatchLength);

                if (foundMatchPos >= 0)
                {
                    // Write out literals first
                    if (literalsCount > 0)
                    {
                        // Pending literals are flushed before the match token so that the decoder
                        // sees bytes in input order. Here i is the match start, so the run covers
                        // i - literalsCount to i - 1.
                        outputBuffer[outBufferPos++] = (byte)(literalsCount - 1);

                        for (j = 0; j < literalsCount; j++)
                        {
                            outputBuffer[outBufferPos++] = inputBuffer[i - literalsCount + j];
                        }

                        literalsCount = 0;
                    }

                    transformedDistance = i - foundMatchPos;

                    outputBuffer[outBufferPos++] = (byte)((transformedDistance & 0x7f) | 0x80);
                    outputBuffer[outBufferPos] = (byte)(((transformedDistance >> 7) << lzLengthBits) & (lzLengthMask ^ 0xff));
                    // Example: distance 200 and length 10 give 0x80 | 72 = 0xC8 and (1 << 5) | 8 =
                    // 0x28.
                    outputBuffer[outBufferPos++] |= (byte)((foundMatchLength - (lzMinWordLength - 1)) & lzLengthMask);

                    // Together with the loop's i++, this skips every matched byte.
                    i += (foundMatchLength - 1);
                    continue;
                }
            }

            literalsCount++;

            if (literalsCount >= 128)
            {
                // A run of 128 is flushed at once because its count byte must stay below 0x80.
                // Here i is the run's last literal, so j starts at 1 to cover i - 127 to i.
                outputBuffer[outBufferPos++] = (byte)(literalsCount - 1);
                for (j = 1; j <= literalsCount; j++)
                {
                    outputBuffer[outBufferPos++] = inputBuffer[i - literalsCount + j];
                }
                literalsCount = 0;
            }
        }

        // Any run left at the end is taken from the tail of the input.
        if (literalsCount > 0)
        {
            outputBuffer[outBufferPos++] = (byte)(literalsCount - 1);

            for (j = 0; j < literalsCount; j++)
            {
                outputBuffer[outBufferPos++] = inputBuffer[inputBufferSize - literalsCount + j];
            }
        }
        
        // The compressed size is this count, not outputBuffer.Length.
        return outBufferPos;
    }

    public static int Decode(byte[] inputBuffer, int inputBufferSize, out byte[] outputBuffer)
    {
        int outBufferPos = 0;

        // Every failure path returns an empty array and 0.
        if (inputBuffer == null || inputBufferSize < 0 || inputBufferSize > inputBuffer.Length)
        {
            outputBuffer = new byte[0];
            return 0;
        }

        if (inputBufferSize >= 5 &&
            inputBuffer[0] == ((LZ_MAGIC_NUMBER_SAVE_VERSION_1 >> 0) & 0xff) &&
            inputBuffer[1] == ((LZ_MAGIC_NUMBER_SAVE_VERSION_1 >> 8) & 0xff))
        {
            initLzParams(LZ_LENGTH_BITS_SAVE_VERSION_1, LZ_MIN_WORD_LENGTH_SAVE_VERSION_1);
        }
        else if (inputBufferSize >= 5 &&
                 inputBuffer[0] == ((LZ_MAGIC_NUMBER >> 0) & 0xff) &&
                 inputBuffer[1] == ((LZ_MAGIC_NUMBER >> 8) & 0xff))
        {
            initLzParams(LZ_LENGTH_BITS, LZ_MIN_WORD_LENGTH);
        }
        else
        {
            outputBuffer = new byte[0];
            return 0;
        }

        // Encode writes only the low 24 bits of the length, so only sizes up to 16,777,215
        // round-trip.
        int decompressedBufferSize = inputBuffer[2] | (inputBuffer[3] << 8) | (inputBuffer[4] << 16);

        outputBuffer = new byte[decompressedBufferSize];

        for (int i = 5; i < inputBufferSize; i++)
        {
            if ((inputBuffer[i] & 0x80) == 0x00)
            {
                int literalsCount = inputBuffer[i] + 1;

                // Rejects a run whose bytes would go past the input or whose output would exceed
                // the declared size.
                if (i + literalsCount >= inputBufferSize || outBufferPos + literalsCount > decompressedBufferSize)
                {
                    outputBuffer = new byte[0];
                    return 0;
                }

                for (int j = 0; j < literalsCount; j++)
                {
                    outputBuffer[outBufferPos++] = inputBuffer[++i];
                }
            }
            else
            {
                if (i + 1 >= inputBufferSize)
                {
                    outputBuffer = new byte[0];
                    return 0;
                }

                // Advancing i here consumes the second token byte, so the loop's i++ lands on the
                // next token.
                int distance = (inputBuffer[i] & 0x7f) | (((inputBuffer[++i] & (lzLengthMask ^ 0xff)) >> lzLengthBits) << 7);
                int matchLength = (inputBuffer[i] & lzLengthMask) + (lzMinWordLength - 1);
                int startPos = outBufferPos - distance;

                // A reference before the start of the output, or one that would run past the
                // declared size, fails the whole decode.
                if (startPos < 0 || outBufferPos + matchLength > decompressedBufferSize)
                {
                    outputBuffer = new byte[0];
                    return 0;
                }

                for (int j = 0; j < matchLength; j++)
                {
                    outputBuffer[outBufferPos++] = outputBuffer[startPos + j];
                }
            }
        }

        // This can be less than the declared size when the stream ends early.
        return outBufferPos;
    }
}
