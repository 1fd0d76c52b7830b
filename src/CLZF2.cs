/*
 * Compresses by scanning the input once, finding 3-byte repeats through a hash table of last
 * positions, and writing literal runs and back references. Decompress reads the same control bytes
 * and copies from its own earlier output to rebuild the data.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// LZF compression: runs of up to 32 literal bytes behind a control byte, and back references of
/// 3 to 264 bytes up to 8192 bytes back.
/// </summary>
public static class CLZF2
{
	const int HashBits = 14;
	const int MaxLiteral = 32;
	const int MaxOffset = 1 << 13;
	const int MaxMatch = 264;

	public static byte[] Compress(byte[] input)
	{
		List<byte> output = new List<byte>(input.Length + input.Length / MaxLiteral + 1);
		int[] table = new int[1 << HashBits];
		for(int i = 0; i < table.Length; ++i)
			table[i] = -1;

		int literalStart = 0;
		int ip = 0;
		while(ip < input.Length)
		{
			int reference = -1;
			if(ip + 2 < input.Length)
			{
				int hash = (int)((uint)(input[ip] << 16 | input[ip + 1] << 8 | input[ip + 2]) * 2654435761u >> (32 - HashBits));
				reference = table[hash];
				table[hash] = ip;
			}
			int offset = ip - reference - 1;
			// A hash hit is only a candidate, so the three bytes are compared before use; the
			// offset stays under 8192 so it fits in 13 bits.
			if(reference >= 0 && offset < MaxOffset && input[reference] == input[ip] && input[reference + 1] == input[ip + 1] && input[reference + 2] == input[ip + 2])
			{
				int length = 3;
				while(length < MaxMatch && ip + length < input.Length && input[reference + length] == input[ip + length])
					++length;
				FlushLiterals(input, literalStart, ip, output);
				// Storing length minus 2 keeps a match's top three control bits nonzero, so its
				// control byte is at least 32 and never reads as a literal control; e.g. length 20
				// gives code 18, written as 7 then 11.
				int code = length - 2;
				if(code < 7)
				{
					output.Add((byte)(code << 5 | offset >> 8));
				}
				else
				{
					output.Add((byte)(7 << 5 | offset >> 8));
					output.Add((byte)(code - 7));
				}
				output.Add((byte)offset);
				ip += length;
				literalStart = ip;
			}
			else
			{
				++ip;
			}
		}
		FlushLiterals(input, literalStart, input.Length, output);
		return output.ToArray();
	}

	static void FlushLiterals(byte[] input, int start, int end, List<byte> output)
	{
		while(start < end)
		{
			int count = Math.Min(MaxLiteral, end - start);
			// Holds count minus one: a 32-byte run writes 31.
			output.Add((byte)(count - 1));
			for(int i = 0; i < count; ++i)
				output.Add(input[start + i]);
			start += count;
		}
	}

	public static byte[] Decompress(byte[] input)
	{
		List<byte> output = new List<byte>(input.Length * 2);
		int ip = 0;
		while(ip < input.Length)
		{
			int control = input[ip++];
			if(control < MaxLiteral)
			{
				for(int i = 0; i <= control; ++i)
					output.Add(input[ip++]);
				continue;
			}
			int length = control >> 5;
			if(length == 7)
				length += input[ip++];
			// Copying byte by byte lets a reference overlap the bytes it is producing, which a run
			// of one repeated byte needs.
			int reference = output.Count - ((control & 0x1f) << 8) - input[ip++] - 1;
			if(reference < 0)
				throw new FormatException("LZF data refers before its start");
			for(int i = 0; i < length + 2; ++i)
				output.Add(output[reference + i]);
		}
		return output.ToArray();
	}
}
