/*
 * Provides a growable byte array with separate read and write cursors for packing values into a
 * compact little-endian binary form, saving it to a file and loading it from a file or a Resources
 * asset. Writes land at the write cursor and grow storage in 4096-byte steps. Reads advance their
 * own cursor, so values must be read back in the same order, and with the same precisions, as they
 * were written. size is the high-water mark of writes and is what SaveBuffer stores.
 */
using System.Security.Cryptography;
using UnityEngine;
using System.IO;
using Sirenix.OdinInspector;
using Sirenix.Serialization;

public class ByteBuffer
{
	public byte[] buffer;
	public int size;
	/// <summary>
	/// Growth step in bytes; each AllocBuffer call lengthens the array by this much.
	/// </summary>
	public int bufferPreAllocSize;

	int writePointer = 0;
	int readPointer = 0;

	public ByteBuffer()
	{
		bufferPreAllocSize = (4096);
		buffer = new byte[0];
		size = 0;
		readPointer = 0;
		writePointer = 0;
	}

	/// <summary>
	/// Preallocates allocSize bytes, but size stays 0 until something is written.
	/// </summary>
	public ByteBuffer(int allocSize)
	{
		bufferPreAllocSize = (4096);
		buffer = new byte[allocSize];
		size = 0;
		readPointer = 0;
		writePointer = 0;
	}

	/// <summary>
	/// Copies into an array bufferPreAllocSize bytes longer. For example, an empty buffer grows to
	/// 4096 on the first write and to 8192 when byte 4097 is written.
	/// </summary>
	void AllocBuffer()
	{
		byte[] newBuffer = new byte[buffer.Length + bufferPreAllocSize];
		for( int i = 0; i < buffer.Length; i++)
		{
			newBuffer[i] = buffer[i];
		}
		buffer = newBuffer;
	}

	public void WriteByte(byte b)
	{
		if(writePointer >= buffer.Length)
		{
			AllocBuffer();
		}
		buffer[writePointer++] = b;
		
		if(writePointer > size)
		{
			size = writePointer;
		}
	}

	public byte ReadByte()
	{
		// Checks only against the array length, not size; reading beyond the array throws
		// IndexOutOfRangeException.
		return buffer[readPointer++];
	}

	public void WriteChar(char c)
	{
		WriteByte((byte)c);
	}
	
	public char ReadChar()
	{
		return (char)ReadByte();
	}

	public void WriteWord(ushort word)
	{
		// Low byte first: 0x1234 is stored as 0x34 then 0x12.
		WriteByte((byte)(word & 0x00FF));
		WriteByte((byte)((word >> 8) & 0x00FF));
	}
	
	public ushort ReadWord()
	{
		return (ushort)(ReadByte() + (ReadByte() << 8));
	}

	public void WriteInt8(int x)
	{
		WriteByte((byte)x);
	}
	
	public int ReadInt8()
	{
		return (int)ReadByte();
	}

	public void WriteInt16(int x)
	{
		WriteWord((ushort)x);
	}
	
	public int ReadInt16()
	{
		// Casting through short restores the sign, so bytes FF FF read back as -1.
		return (short)ReadWord();
	}

	/// <summary>
	/// Precision can be in range of [0.0, 0.01]
	/// </summary>
	public void WriteFloat16(float x, float precision = 0.01f)
	{
		// Stored as a truncated 16-bit count of precision steps. For example, 1.234 at 0.01 stores
		// 123 and reads back as 1.23. Values beyond about ±327.67 at that precision do not fit in
		// 16 bits.
		WriteInt16((int)(x / precision));
	}

	public float ReadFloat16(float precision = 0.01f)
	{
		return ((float)ReadInt16()) * precision;
	}

	/// <summary>
	/// Precision can be in range [0.0, 0.015625]
	/// </summary>
	public void WriteFloat8(float x, float precision = 1.0f / 64.0f)
	{
		// One byte of precision steps, keeping only the low 8 bits; for example, 0.5 at 1/64
		// stores 32.
		WriteInt8((int)(x / precision));
	}
	
	public float ReadFloat8(float precision = 1.0f / 64.0f)
	{
		return ((float)ReadInt8()) * precision;
	}

	public float ReadUnsignedFloat8(float precision = 1.0f / 64.0f)
	{
		return ((float)ReadByte()) * precision;
	}

	public void WriteString(string s)
	{
		for( int i = 0; i < s.Length; i++)
		{
			// Each char is cut to its low byte, so only characters up to U+00FF read back
			// unchanged.
			WriteByte( (byte) s[i] );
		}
		WriteByte((byte)0); // null terminated
	}

	public string ReadString()
	{
		string s = "";
		// Reads up to the zero terminator, so a string holding a '\0' character reads back
		// shortened.
		byte b = ReadByte();
		while(b != (byte)0)
		{
			s += ((char)b).ToString();
			b = ReadByte();
		}
		return s;
	}

	public void WriteBytes(byte[] bytes)
	{
		// The length prefix is 16 bits, so arrays must be at most 65535 bytes for the count to
		// match the data.
		WriteWord((ushort)bytes.Length);
		for(int i = 0; i < bytes.Length; i++) 
		{
			WriteByte(bytes[i]);
		}
	}

	public byte[] ReadBytes()
	{
		ushort count = ReadWord();
		byte[] b = new byte[(int)count];
		for(int i = 0; i < b.Length; i++)
		{
			b[i] = ReadByte();
		}
		return b;
	}

	public void WriteColor(Color color)
	{
		// Each channel is scaled to 0–255 and truncated. Alpha is not stored, and ReadColor
		// returns alpha 1.
		WriteByte((byte)(color.r * (float)255));
		WriteByte((byte)(color.g * (float)255));
		WriteByte((byte)(color.b * (float)255));
	}

	public Color ReadColor()
	{
		float r = ReadByte() / 255f;
		float g = ReadByte() / 255f;
		float b = ReadByte() / 255f;
		return new Color(r, g, b);
	}

	public void SaveBuffer(string filePath)
	{
		Stream f = File.Create(filePath);
		// Writes only the first size bytes, not the unused preallocated tail.
		f.Write(buffer, 0, size);
		f.Close();
	}

	public void LoadBuffer(string filePath)
	{
		FileStream f = File.OpenRead(filePath);
		size = (int)f.Length;
		buffer = new byte[size];
		// The write cursor is placed at the end, so further writes append to the loaded data.
		writePointer = size;
		readPointer = 0;
		f.Read(buffer, 0, size);
		f.Close();
	}

	public void LoadBufferFromAsset(string assetPath)
	{
		TextAsset a;
		a = Resources.Load<TextAsset>(assetPath);
		if(a)
		{
			size = a.bytes.Length;
			writePointer = size;
			readPointer = 0;
			buffer = a.bytes;
			
		}
		else
		{
			// A missing asset leaves buffer null, so reads and writes throw until a later load
			// succeeds.
			size = 0;
			buffer = null;
			writePointer = 0;
			readPointer = 0;
		}
		
	}


};
