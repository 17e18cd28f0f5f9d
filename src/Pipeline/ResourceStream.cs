/*
 * Wraps a stream, passing every Stream member through to it, and adds helpers for parsing text:
 * fixed-width strings, floats and ints, raw ints, and lookahead matching. Lines is counted only in
 * ReadByte, which the text helpers use. ReadInt and direct Read or Seek calls do not go through
 * ReadByte, so their bytes are not counted.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Lycoris.Core.Exception;

namespace Lycoris.Pipeline;

public class ResourceStream : Stream
{
    private Stream innerStream;
    private bool lineEnded;

    public ResourceStream(Stream stream)
    {
        this.innerStream = stream;
    }

    public int Lines { get; private set; }

    public override void Flush()
    {
        this.innerStream.Flush();
    }

    public override int Read(byte[] buffer, int offset, int count)
    {
        return this.innerStream.Read(buffer, offset, count);
    }

    public override long Seek(long offset, SeekOrigin origin)
    {
        return this.innerStream.Seek(offset, origin);
    }

    public override void SetLength(long value)
    {
        this.innerStream.SetLength(value);
    }

    public override void Write(byte[] buffer, int offset, int count)
    {
        this.innerStream.Write(buffer, offset, count);
    }

    public override bool CanRead => this.innerStream.CanRead;

    public override bool CanSeek => this.innerStream.CanSeek;

    public override bool CanWrite => this.innerStream.CanWrite;

    public override long Length => this.innerStream.Length;

    public override long Position
    {
        get => this.innerStream.Position;
        set => this.innerStream.Position = value;
    }

    public override int ReadByte()
    {
        // base.ReadByte reads one byte through the overridden Read, so the byte still comes from
        // the inner stream; -1 marks the end.
        int b = base.ReadByte();
        // A '\n' is counted once the byte after it is read, so Lines + 1 is the line of the last
        // byte read, even when that byte is the newline ending the line.
        if (lineEnded)
            this.Lines++;
        lineEnded = b == '\n';

        return b;
    }

    public bool TryReadChar(out char c)
    {
        int b = this.ReadByte();
        // Each byte becomes one char, so a multi-byte UTF-8 sequence comes out as several chars;
        // at the end of the stream c holds (char)-1 and is meaningless.
        c = (char)b;
        return b != -1;
    }

    /// <summary>
    /// Reads exactly the given number of bytes and throws on a short read instead of returning a
    /// partial string.
    /// </summary>
    public string ReadAsString(int bytes)
    {
        StringBuilder builder = new StringBuilder();
        for (int i = 0; i < bytes; i++)
        {
            int b = this.ReadByte();
            if (b == -1)
                throw new FileFormatException("Unexpected end of file");

            builder.Append((char)b);
        }

        return builder.ToString();
    }

    public float ReadAsFloat(int bytes)
    {
        // Files write '.' decimals whatever the machine's culture.
        return float.Parse(this.ReadAsString(bytes), CultureInfo.InvariantCulture);
    }

    public int ReadAsInt(int bytes)
    {
        return int.Parse(this.ReadAsString(bytes));
    }

    public int ReadInt(int bytes)
    {
        // Reads exactly that many bytes and decodes the first four in the machine's byte order;
        // fewer than four makes BitConverter throw.
        byte[] buffer = new byte[bytes];
        this.ReadExactly(buffer, 0, bytes);
        return BitConverter.ToInt32(buffer);
    }

    /// <param name="advance">Should the max characters read by this method be the length of <paramref name="str"/></param>
    public bool Matches(string str, bool advance = true)
    {
        // Position is saved so a failed match can be undone. On a stream that cannot seek, bytes
        // read before a mismatch stay consumed.
        long seek = this.CanSeek ? this.Position : 0;
        foreach (char c in str)
        {
            if (!TryReadChar(out char read) || read != c)
            {
                if (this.CanSeek)
                {
                    this.Position = seek;
                }

                return false;
            }
        }

        // With advance false, a successful match also rewinds, making the call a pure lookahead on
        // seekable streams.
        if (this.CanSeek && !advance)
        {
            this.Position = seek;
        }

        return true;
    }
}
