/*
 * Wraps a MemoryStream as a byte record that network objects read and write at fixed offsets. Each
 * positional Read or Write method locks the blob, saves the stream cursor, seeks to the offset,
 * makes one BinaryReader or BinaryWriter call and then puts the cursor back. This leaves
 * sequential appends through BlobWriter undisturbed, which the createBlob layouts rely on. The
 * nested StringBlob parses a run of length-prefixed strings into a cached list and appends new
 * strings at the stream's end. Buffer hands out a copy of the whole contents for sending.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace BraroTor.Networking
{
    public class BinaryBlob : IDisposable
    {
        /// <summary>
        /// Indexed view over length-prefixed strings stored in the owning blob. The list reflects
        /// the stream only as of the last SetPosition call, and WriteString does not refresh it.
        /// </summary>
        public class StringBlob : IEnumerable<string>
        {
            private BinaryBlob m_blob;
            private List<string> m_strings = new List<string>();

            internal StringBlob(BinaryBlob blob)
            {
                m_blob = blob;
            }

            IEnumerator IEnumerable.GetEnumerator()
            {
                return m_strings.GetEnumerator();
            }

            /// <summary>
            /// Rebuilds the cache by reading strings from pos to the end of the stream. A read
            /// failure, such as a truncated length prefix, ends the scan and keeps what was read so
            /// far. The cursor ends at pos, not where it was before the call.
            /// </summary>
            public void SetPosition(long pos)
            {
                m_strings.Clear();
                m_blob.m_memoryStream.Position = pos;

                while (true)
                {
                    // Checking for the end first means an empty tail yields an empty list rather
                    // than an exception.
                    if (m_blob.m_memoryStream.Position == m_blob.m_memoryStream.Length) break;
                    try
                    {
                        m_strings.Add(m_blob.BlobReader.ReadString());
                    }
                    catch
                    {
                        break;
                    }
                }

                m_blob.m_memoryStream.Position = pos;
            }

            /// <summary>
            /// Throws ArgumentOutOfRangeException for an index outside the strings found by the
            /// last SetPosition.
            /// </summary>
            public string GetString(int index)
            {
                return m_strings[index];
            }

            public string this[int index]
            {
                get
                {
                    return GetString(index);
                }
            }

            /// <summary>
            /// Appends at the end of the stream wherever the cursor is, using BinaryWriter's
            /// length-prefixed string format, then restores the cursor. It takes the same blob lock
            /// as the positional methods.
            /// </summary>
            public void WriteString(string data)
            {
                lock (m_blob)
                {
                    long pos = m_blob.m_memoryStream.Position;
                    m_blob.m_memoryStream.Seek(0, SeekOrigin.End);
                    m_blob.BlobWriter.Write(data);
                    m_blob.m_memoryStream.Position = pos;
                }
            }

            public IEnumerator<string> GetEnumerator()
            {
                return m_strings.GetEnumerator();
            }
        }

        private MemoryStream m_memoryStream;
        private BinaryReader m_memoryReader;
        private BinaryWriter m_memoryWriter;
        private StringBlob m_stringBlob;

        /// <summary>
        /// Returned by LastWrite. It is set from tick() by the parameterless constructor and by the
        /// numeric and byte writers.
        /// </summary>
        private float m_timeTick;

        /// <summary>
        /// Growable, empty stream. This is the only constructor that assigns the write timestamp.
        /// </summary>
        public BinaryBlob()
        {
            m_stringBlob = new StringBlob(this);
            m_memoryStream = new MemoryStream();
            m_memoryReader = new BinaryReader(m_memoryStream);
            m_memoryWriter = new BinaryWriter(m_memoryStream);
            m_timeTick = tick();
        }

        /// <summary>
        /// The stream sits over the given array, so its length is fixed: writing past the end
        /// throws NotSupportedException, and writes inside it change the caller's array.
        /// </summary>
        public BinaryBlob(byte[] buffer)
        {
            m_stringBlob = new StringBlob(this);
            m_memoryStream = new MemoryStream(buffer);
            m_memoryReader = new BinaryReader(m_memoryStream);
            m_memoryWriter = new BinaryWriter(m_memoryStream);
        }

        /// <summary>
        /// Growable, empty stream with the given initial capacity. size only reserves space, and
        /// Size stays 0 until something is written.
        /// </summary>
        public BinaryBlob(int size)
        {
            m_stringBlob = new StringBlob(this);
            m_memoryStream = new MemoryStream(size);
            m_memoryReader = new BinaryReader(m_memoryStream);
            m_memoryWriter = new BinaryWriter(m_memoryStream);
        }

        float tick()
        {
            return 0;
        }

        public float LastWrite {  get { return m_timeTick; } }

        /// <summary>
        /// Reads four bytes at pos as a little-endian float. Like the other BinaryReader-based
        /// readers, it throws EndOfStreamException if fewer bytes remain.
        /// </summary>
        public float ReadFloat(long pos)
        {
            float val = 0;
            lock (this)
            {
                long o = m_memoryStream.Position;
                m_memoryStream.Position = pos;
                val = BlobReader.ReadSingle();
                m_memoryStream.Position = o;
            }
            return val;
        }

        /// <summary>
        /// On a growable stream, writing past the current length extends it and zero-fills any gap
        /// between the old end and pos.
        /// </summary>
        public void WriteFloat(long pos, float nval)
        {
            lock (this)
            {
                long o = m_memoryStream.Position;
                m_memoryStream.Position = pos;
                BlobWriter.Write(nval);
                m_memoryStream.Position = o;
                m_timeTick = tick();
            }
        }

        public short ReadShort(long pos)
        {
            short val = 0;
            lock (this)
            {
                long o = m_memoryStream.Position;
                m_memoryStream.Position = pos;
                val = BlobReader.ReadInt16();
                m_memoryStream.Position = o;
            }
            return val;
        }

        public int ReadInt(long pos)
        {
            int val = 0;
            lock (this)
            {
                long o = m_memoryStream.Position;
                m_memoryStream.Position = pos;
                val = BlobReader.ReadInt32();
                m_memoryStream.Position = o;
            }
            return val;
        }

        /// <summary>
        /// Reads three bytes at pos as red, green and blue, with alpha always 125. At least three
        /// bytes must be present, because BinaryReader.ReadBytes returns a shorter array at the end
        /// of the stream and indexing it then throws.
        /// </summary>
        public Color32 ReadColor(long pos)
        {
            Color32 color = Color.green;
            lock (this)
            {
                long o = m_memoryStream.Position;
                m_memoryStream.Position = pos;
                var rgb = BlobReader.ReadBytes(3);
                
                color = new Color32(rgb[0], rgb[1], rgb[2], 125);
                m_memoryStream.Position = o;
            }
            return color;
        }

        /// <summary>
        /// Writes only the three colour bytes and drops alpha. This writer does not touch
        /// LastWrite.
        /// </summary>
        public void WriteColor(long pos, Color32 val)
        {
            lock (this)
            {
                long o = m_memoryStream.Position;
                m_memoryStream.Position = pos;
                byte[] rgb = { val.r, val.g, val.b };
                BlobWriter.Write(rgb);
                m_memoryStream.Position = o;
            }
        }

        public void WriteInt64(long pos, long nval)
        {
            lock (this)
            {
                long o = m_memoryStream.Position;
                m_memoryStream.Position = pos;
                BlobWriter.Write(nval);
                m_memoryStream.Position = o;
                m_timeTick = tick();
            }
        }

        public long ReadInt64(long pos)
        {
            long val;

            lock (this)
            {
                long o = m_memoryStream.Position;
                m_memoryStream.Position = pos;
                val = BlobReader.ReadInt64();
                m_memoryStream.Position = o;
            }
            
            return val;
        }

        public void WriteShort(long pos, short nval)
        {
            lock (this)
            {
                long o = m_memoryStream.Position;
                m_memoryStream.Position = pos;
                BlobWriter.Write(nval);
                m_memoryStream.Position = o;
                m_timeTick = tick();
            }
        }

        public void WriteInt(long pos, int nval)
        {
            lock (this)
            {
                long o = m_memoryStream.Position;
                m_memoryStream.Position = pos;
                BlobWriter.Write(nval);
                m_memoryStream.Position = o;
                m_timeTick = tick();
            }
        }

        /// <summary>
        /// Writes the raw bytes with no length prefix, so whoever reads them must already know the
        /// count.
        /// </summary>
        public void WriteBytes(long pos, byte[] bytes)
        {
            lock (this)
            {
                long o = m_memoryStream.Position;
                m_memoryStream.Position = pos;
                m_memoryStream.Write(bytes, 0, bytes.Length);
                m_memoryStream.Position = o;
                m_timeTick = tick();
            }
        }

        /// <summary>
        /// Always returns a count-sized array. MemoryStream.Read stops at the end of the stream, so
        /// any positions past it come back as zeros rather than as an error.
        /// </summary>
        public byte[] ReadBytes(long pos, int count)
        {
            byte[] val = new byte[count];
            lock (this)
            {
                long o = m_memoryStream.Position;
                m_memoryStream.Position = pos;
                m_memoryStream.Read(val, 0, count);
                m_memoryStream.Position = o;
            }
            return val;
        }

        public byte ReadByte(long pos)
        {
            byte val = 0;
            lock(this)
            {
                long o =m_memoryStream.Position;
                m_memoryStream.Position = pos;
                val = BlobReader.ReadByte();
                m_memoryStream.Position = o;
            }
            return val;
        }

        public void WriteByte(long pos, byte nval)
        {
            lock (this)
            {
                long o = m_memoryStream.Position;
                m_memoryStream.Position = pos;
                BlobWriter.Write(nval);
                m_memoryStream.Position = o;
                m_timeTick = tick();
            }
        }

        /// <summary>
        /// x is the float at pos and y the float at pos+4, and each half is read under its own
        /// lock.
        /// </summary>
        public Vector2 ReadVector2(long pos)
        {
            return new Vector2( this.ReadFloat(pos), this.ReadFloat(pos + 4));
        }

        public void WriteVector2(long pos, Vector2 nval)
        {
            WriteFloat(pos, nval.x);
            WriteFloat(pos + 4, nval.y);
        }

        public long Position
        {
            get
            {
                return m_memoryStream.Position;
            }
            set
            {
                m_memoryStream.Position = value;
            }
        }

        public long Size
        {
            get
            {
                return m_memoryStream.Length;
            }
        }

        /// <summary>
        /// Returns a fresh copy of all bytes up to Size regardless of the cursor. The lock keeps
        /// the copy from interleaving with a positional write.
        /// </summary>
        public byte[] Buffer
        {
            get
            {
                byte[] buffer = new byte[0];
                lock(this)
                {
                     buffer = m_memoryStream.ToArray();
                }
                return buffer;
            }
        }

        /// <summary>
        /// Raw reader and writer on the shared stream. Calls through them use and move the cursor
        /// without locking, which is how createBlob layouts append fields one after another.
        /// </summary>
        public BinaryReader BlobReader
        {
            get
            {
                return m_memoryReader;
            }
        }

        public BinaryWriter BlobWriter
        {
            get
            {
                return m_memoryWriter;
            }
        }

        public StringBlob Strings
        {
            get
            {
                return m_stringBlob;
            }
        }

        /// <summary>
        /// Only the stream is closed, so Dispose and Close do the same thing. After either,
        /// positional reads and writes throw ObjectDisposedException.
        /// </summary>
        public void Dispose()
        {
            m_memoryStream.Close();
        }

        public void Close()
        {
            m_memoryStream.Close();
        }
    }
}
