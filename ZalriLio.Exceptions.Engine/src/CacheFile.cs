using System;
using System.IO;
using System.Text;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using ZalriLio.Exceptions;

/// <summary>Implements an offset to match cache on top of a <see cref="File"/>.</summary>
internal sealed class CacheFile : IMatchStore, IDisposable
{
	private Stream store;
	private readonly object signature;
	private readonly object version;

	private uint currentId = 0;

	private uint currentMatchId = 0;

	private readonly object locker = new object();

	private readonly List<int> nodeDataStarts = new List<int>();

	private readonly List<int> matchDataStarts = new List<int>();

	/// <summary>Initialises a new cache instance on top of the given <paramref name="fileStream"/>.</summary>
	/// <param name="fileStream">The file to persist the cache in. This may be
	/// empty.</param>
	/// <param name="signature">The signature of the cache.</param>
	/// <param name="version">The version of the cache.</param>
	/// <exception cref="ArgumentNullException"><paramref name="fileStream"/> is
	/// <see langword="null"/>.</exception>
	public CacheFile(Stream fileStream, object signature, object version)
	{
		if (fileStream == null)
			throw new ArgumentNullException("fileStream");
		store = fileStream;
		store.Seek(0, SeekOrigin.Begin);

		this.signature = signature;
		this.version = version;

		int sectionLength = WriteHeader(signature, version);

		// We need a new section for the first 1024 match entries
		matchDataStarts.Add(sectionLength);

		// And a new section for the first 1024 nodes
		nodeDataStarts.Add(sectionLength + (1024 * 18) + 4);

		// Allocate the match section now
		store.Write(new byte[18 * 1024 + 4], 0, 18 * 1024 + 4);

		// Allocate the node section now
		store.Write(new byte[16 * 1024 + 4], 0, 16 * 1024 + 4);

		// Write root node
		currentId = 0;

		WriteNode(new TrieNode());
	}

	/// <summary>Initialises a new cache instance on top of the given
	/// <paramref name="fileStream"/>.</summary>
	/// <param name="fileStream">The file to persist the cache in.</param>
	/// <exception cref="ArgumentNullException"><paramref name="fileStream"/> is
	/// <see langword="null"/>.</exception>
	/// <exception cref="InvalidOperationException">The file contents are corrupt.</exception>
	public CacheFile(Stream fileStream)
	{
		if (fileStream == null)
			throw new ArgumentNullException("fileStream");
		store = fileStream;
		store.Seek(0, SeekOrigin.Begin);

		byte[] header = new byte[4];
		store.Read(header, 0, 4);
		if (header[0] != 'E' || header[1] != 'H' ||
			header[2] != 'i' || header[3] != 'x')
			throw new InvalidOperationException(ZalriLio.Exceptions.Strings.ExceptionMessages.InvalidCacheFileFormat());

		// File version
		uint version = ReadUInt32();
		if (version != 0x100)
			throw new InvalidOperationException(ZalriLio.Exceptions.Strings.ExceptionMessages.InvalidCacheFileFormat());

		// Read length of whole header
		int headerLen = ReadInt32();

		// Read signature length
		int sigLen = ReadInt32();
		int verLen = ReadInt32();

		if (headerLen != (20 + sigLen + verLen))
			throw new InvalidOperationException(ZalriLio.Exceptions.Strings.ExceptionMessages.InvalidCacheFileFormat());

		byte[] sig = new byte[sigLen];
		byte[] ver = new byte[verLen];
		store.Read(sig, 0, sigLen);
		store.Read(ver, 0, verLen);

		signature = Deserialise(sig);
		this.version = Deserialise(ver);

		int listOffset = headerLen;
		// Search for all the different segments of the match array
		// Offset 0, 4 byte next sector pointer, then 1024 match entries each 18 bytes long
		// Offset 18436, 4 byte next sector pointer, then 1024 nodes each 16 bytes long
		while (listOffset > 0)
		{
			matchDataStarts.Add(listOffset);
			store.Seek(listOffset, SeekOrigin.Begin);
			listOffset = ReadInt32();
		}

		// Go back to start of data to examine next section
		listOffset = headerLen + 4 + 1024 * 18;

		while (listOffset > 0)
		{
			nodeDataStarts.Add(listOffset);
			store.Seek(listOffset, SeekOrigin.Begin);
			listOffset = ReadInt32();
		}

		// New matches and nodes go into fresh sections after all existing ones
		currentMatchId = (uint)matchDataStarts.Count * 1024;
		currentId = (uint)nodeDataStarts.Count * 1024;
	}

	private CacheFile(string path)
	{
		store = new FileStream(path, FileMode.Create);
		store.Seek(0, SeekOrigin.Begin);
	}

	private void WriteUInt32(uint val)
	{
		byte[] buf = new byte[4];
		buf[0] = (byte)(val & 0xFF);
		buf[1] = (byte)((val >> 8) & 0xFF);
		buf[2] = (byte)((val >> 16) & 0xFF);
		buf[3] = (byte)((val >> 24) & 0xFF);
		store.Write(buf, 0, 4);
	}

	private void WriteInt32(int val)
	{
		byte[] buf = new byte[4];
		buf[0] = (byte)(val & 0xFF);
		buf[1] = (byte)((val >> 8) & 0xFF);
		buf[2] = (byte)((val >> 16) & 0xFF);
		buf[3] = (byte)((val >> 24) & 0xFF);
		store.Write(buf, 0, 4);

	}
	private void WriteUInt16(int val)
	{
		byte[] buf = new byte[2];
		buf[0] = (byte)(val & 0xFF);
		buf[1] = (byte)((val >> 8) & 0xFF);
		store.Write(buf, 0, 2);
	}

	private int ReadInt32()
	{
		byte[] buf = new byte[4];
		store.Read(buf, 0, 4);
		return (int)(buf[0] | (buf[1] << 8) | (buf[2] << 16) | (buf[3] << 24));
	}

	private uint ReadUInt32()
	{
		byte[] buf = new byte[4];
		store.Read(buf, 0, 4);
		return (uint)(buf[0] | (buf[1] << 8) | (buf[2] << 16) | (buf[3] << 24));
	}

	private short ReadInt16()
	{
		byte[] buf = new byte[2];
		store.Read(buf, 0, 2);
		return (short)(buf[0] | (buf[1] << 8));
	}


	private static byte[] Serialise(object value)
	{
		byte[] serialised;

		using (MemoryStream bytes = new MemoryStream())
		{
			BinaryFormatter serialiser = new BinaryFormatter();
			serialiser.Serialize(bytes, value);
			bytes.Capacity = (int)bytes.Length;
			bytes.Close();

			serialised = bytes.GetBuffer();
		}

		return serialised;
	}

	private static object Deserialise(byte[] value)
	{
		object deserialised;
		using (MemoryStream bytes = new MemoryStream(value))
		{
			BinaryFormatter deserialiser = new BinaryFormatter();
			deserialiser.Binder = new HeaderBinder();
			try
			{
				deserialised = deserialiser.Deserialize(bytes);
			}
			catch (SerializationException)
			{
				throw new InvalidOperationException(ZalriLio.Exceptions.Strings.ExceptionMessages.InvalidCacheFileFormat());
			}
		}
		return deserialised;

	}

	/// <summary>Lets a header hold only the types that an assembly's signature and version are
	/// written as: its name and the file's time.</summary>
	private sealed class HeaderBinder : SerializationBinder
	{
		public override Type BindToType(string assemblyName, string typeName)
		{
			Type type = Type.GetType(typeName + ", " + assemblyName, false);
			if (type != typeof(string) && type != typeof(DateTime))
				throw new SerializationException(typeName);
			return type;
		}
	}

	private static void WriteUInt32(uint val, byte[] buffer, int offset)
	{
		buffer[offset] = (byte)(val & 0xFF);
		buffer[offset + 1] = (byte)((val >> 8) & 0xFF);
		buffer[offset + 2] = (byte)((val >> 16) & 0xFF);
		buffer[offset + 3] = (byte)((val >> 24) & 0xFF);
	}

	private static void WriteInt32(int val, byte[] buffer, int offset)
	{
		buffer[offset] = (byte)(val & 0xFF);
		buffer[offset + 1] = (byte)((val >> 8) & 0xFF);
		buffer[offset + 2] = (byte)((val >> 16) & 0xFF);
		buffer[offset + 3] = (byte)((val >> 24) & 0xFF);
	}

	private static void WriteUInt16(ushort val, byte[] buffer, int offset)
	{
		buffer[offset] = (byte)(val & 0xFF);
		buffer[offset + 1] = (byte)((val >> 8) & 0xFF);
	}

	private static void WriteInt16(short val, byte[] buffer, int offset)
	{
		buffer[offset] = (byte)(val & 0xFF);
		buffer[offset + 1] = (byte)((val >> 8) & 0xFF);
	}

	private static void SerialiseNode(TrieNode node, byte[] data, int offset)
	{
		WriteUInt32(node.GetMatchIndex(), data, offset);
		WriteUInt16((ushort)node.GetOffset(), data, offset + 4);
		WriteUInt16((ushort)node.GetLength(), data, offset + 6);
		WriteUInt32(node.GetFirstChild(), data, offset + 8);
		WriteUInt32(node.GetNextSibling(), data, offset + 12);
	}

	private static uint ParseUInt32(byte[] buffer, int offset)
	{
		return (uint)(buffer[offset] | (buffer[offset + 1] << 8) | (buffer[offset + 2] << 16) | (buffer[offset + 3] << 24));
	}

	private static ushort ParseUInt16(byte[] buffer, int offset)
	{
		return (ushort)(buffer[offset] | (buffer[offset + 1] << 8));
	}


	private int WriteHeader(object signature, object version)
	{
		byte[] sig = Serialise(signature);
		byte[] ver = Serialise(version);

		byte[] marker = new byte[4];

		marker[0] = (byte)'E'; // Exception
		marker[1] = (byte)'H';
		marker[2] = (byte)'i';
		marker[3] = (byte)'x';

		store.Write(marker, 0, 4);

		WriteInt32(0x100);
		WriteInt32(20 + sig.Length + ver.Length);
		WriteInt32(sig.Length);
		WriteInt32(ver.Length);

		store.Write(sig, 0, sig.Length);
		store.Write(ver, 0, ver.Length);

		return 20 + sig.Length + ver.Length;

	}

	#region IMatchStore Members

	/// <summary>Releases any resources consumed by the cache.</summary>
	public void Dispose()
	{
		if (store != null)
		{
			store.Close();
			store.Dispose();
			store = null;
		}
	}

	/// <summary>Gets the signature for the cache.</summary>
	/// <value>The signature.</value>
	public object Signature
	{
		get
		{
			return signature;
		}
	}

	/// <summary>Gets the version of the cache.</summary>
	/// <value>The version.</value>
	public object Version
	{
		get
		{
			return version;
		}
	}

	/// <summary>Reads a <see cref="SubstringMatch"/> from the cache.</summary>
	/// <param name="matchID">The match identifier.</param>
	/// <returns>The <see cref="SubstringMatch"/> corresponding to the given
	/// <paramref name="matchID"/>.</returns>
	public SubstringMatch ReadMatch(uint matchID)
	{
		lock (locker)
		{
			if (matchID == uint.MaxValue)
				return null;
			int offset = (int)matchID & 1023; // pos
			int segment = (int)matchID >> 10; // segment

			store.Seek(matchDataStarts[segment] + 4  + (offset * 18), SeekOrigin.Begin);

			int position = ReadInt32();
			uint length = ReadUInt32();
			MatchHighlight kind = (MatchHighlight)ReadInt16();

			store.Seek(position, SeekOrigin.Begin);

			int matchDataLength = ReadInt32();
			byte[] data = new byte[matchDataLength];
			store.Read(data, 0, matchDataLength);

			string textData = Encoding.UTF8.GetString(data);


			SubstringMatch result = new SubstringMatch(textData, kind, length);
			return result;
		}
	}

	/// <summary>Adds the given <see cref="SubstringMatch"/> to the cache and returns its new
	/// identifier. Identifiers are given in order from 0; the text goes at the end of the file, and
	/// the entry's links start empty (<see cref="uint.MaxValue"/>).</summary>
	/// <param name="match">The <see cref="SubstringMatch"/> to add.</param>
	/// <returns>The new match identifier.</returns>
	public uint WriteMatch(SubstringMatch match)
	{
		lock (locker)
		{
			uint result = currentMatchId;
			currentMatchId++;

			int offset = (int)result & 1023; // pos
			int segment = (int)result >> 10; // segment

			if (segment >= matchDataStarts.Count)
			{
				store.Seek(0, SeekOrigin.End);
				int lastFileLength = (int)store.Position;

				store.Write(new byte[18 * 1024 + 4], 0, 18 * 1024 + 4);

				// Update previous pointer
				store.Seek(matchDataStarts[matchDataStarts.Count - 1], SeekOrigin.Begin);
				WriteInt32(lastFileLength);

				matchDataStarts.Add(lastFileLength);
			}

			byte[] data = Encoding.UTF8.GetBytes(match.OriginalString);

			store.Seek(0, SeekOrigin.End);
			int position = (int)store.Position;
			WriteInt32(data.Length);
			store.Write(data, 0, data.Length);

			byte[] entry = new byte[18];
			WriteInt32(position, entry, 0);
			WriteUInt32(match.Identifier, entry, 4);
			WriteInt16((short)match.MatchType, entry, 8);
			WriteUInt32(uint.MaxValue, entry, 10);
			WriteUInt32(uint.MaxValue, entry, 14);

			store.Seek(matchDataStarts[segment] + 4 + (offset * 18), SeekOrigin.Begin);
			store.Write(entry, 0, 18);
			return result;
		}
	}

	/// <summary>Writes the matches, links and nodes of an index built in memory to a new cache file
	/// at <paramref name="path"/>, keeping their identifiers.</summary>
	/// <param name="cache">The index to save.</param>
	/// <param name="path">The file to write; an existing file is replaced.</param>
	public static void Save(SearchCache cache, string path)
	{
		if (cache == null)
			throw new ArgumentNullException("cache");

		// Written beside the target and then moved into place: Mono does not refuse a reader while
		// the file is open for writing, so a half-written index must never stand under its name.
		// Each writer has its own temporary file: two sessions may index the same assembly at once.
		string temporary = path + "." + Guid.NewGuid().ToString("N") + ".tmp";
		using (CacheFile file = new CacheFile(temporary))
		{
			int sectionLength = file.WriteHeader(cache.Signature, cache.Version);

			file.matchDataStarts.Add(sectionLength);
			file.nodeDataStarts.Add(sectionLength + (1024 * 18) + 4);
			file.store.Write(new byte[18 * 1024 + 4], 0, 18 * 1024 + 4);
			file.store.Write(new byte[16 * 1024 + 4], 0, 16 * 1024 + 4);

			IList<SubstringMatch> matches = cache.GetMatches();
			for (int i = 0; i < matches.Count; i++)
				file.WriteMatch(matches[i]);

			for (uint i = 0; i < matches.Count; i++)
			{
				uint next = cache.GetForwardLink(i);
				if (next != uint.MaxValue)
					file.LinkMatches(i, next);
			}

			foreach (TrieNode node in cache.GetNodes())
				file.WriteNode(node);

			file.Flush();
		}

		try
		{
			if (File.Exists(path))
				File.Delete(path);
			File.Move(temporary, path);
		}
		catch (IOException)
		{
			// Another writer put the same index in place first.
			File.Delete(temporary);
		}
	}

	public void LinkMatches(uint match1, uint match2)
	{
		lock (locker)
		{
			int offset = (int)match1 & 1023; // pos
			int segment = (int)match1 >> 10; // segment

			store.Seek(matchDataStarts[segment] + 4 + (offset * 18) + 10, SeekOrigin.Begin);

			WriteUInt32(match2);

			offset = (int)match2 & 1023; // pos
			segment = (int)match2 >> 10; // segment

			store.Seek(matchDataStarts[segment] + 4 + (offset * 18) + 14, SeekOrigin.Begin);

			WriteUInt32(match1);
		}
	}

	private uint ReadNextLink(uint match, bool next)
	{
		lock (locker)
		{
			int offset = (int)match & 1023; // pos
			int segment = (int)match >> 10; // segment

			store.Seek(matchDataStarts[segment] + 4 + (offset * 18) + (next ? 10 : 14), SeekOrigin.Begin);

			uint m = ReadUInt32();

			return m;
		}
	}

	public IEnumerable<uint> LinksForMatch(uint match)
	{
		lock (locker)
		{
			List<uint> result = new List<uint>();

			uint matchNext = ReadNextLink(match, true);
			while (matchNext != uint.MaxValue)
			{
				result.Add(matchNext);
				matchNext = ReadNextLink(matchNext, true);

			}

			matchNext = ReadNextLink(match, false);
			while (matchNext != uint.MaxValue)
			{
				result.Add(matchNext);
				matchNext = ReadNextLink(matchNext, false);

			}


			return result;

		}

	}

	/// <summary>Adds the specified <see cref="TrieNode"/> to the cache and returns its new
	/// identifier.</summary>
	/// <param name="n">The <see cref="TrieNode"/> to add.</param>
	/// <returns>The new <see cref="TrieNode"/> identifier.</returns>
	public uint WriteNode(TrieNode n)
	{
		lock (locker)
		{
			uint result = currentId;
			currentId++;

			int indexInSegment = (int)result & 1023;    // 0-1023
			int segment = (int)result >> 10;            // 0-256

			if (segment >= nodeDataStarts.Count)
			{
				byte[] tmpBuf = new byte[16 * 1024 + 4];

				store.Seek(0, SeekOrigin.End);
				int lastFileLength = (int)store.Position;

				store.Write(tmpBuf, 0, 16 * 1024 + 4);

				// Update previous pointer
				store.Seek(nodeDataStarts[nodeDataStarts.Count - 1], SeekOrigin.Begin);
				WriteInt32(lastFileLength);

				nodeDataStarts.Add(lastFileLength);
			}

			byte[] buffer = new byte[16];

			SerialiseNode(n, buffer, 0);

			store.Seek(nodeDataStarts[segment] + 4 + (16 * indexInSegment), SeekOrigin.Begin);
			store.Write(buffer, 0, 16);
			return result;
		}
	}

	/// <summary>Updates the <see cref="TrieNode"/> corresponding to the given
	/// <paramref name="identifier"/> to match <paramref name="n"/>.</summary>
	public void UpdateNode(uint identifier, TrieNode n)
	{
		lock (locker)
		{
			int indexInSegment = (int)identifier & 1023;    // 0-1023
			int segment = (int)identifier >> 10;            // 0-256

			byte[] buffer = new byte[16];

			SerialiseNode(n, buffer, 0);

			store.Seek(nodeDataStarts[segment] + 4 + (16 * indexInSegment), SeekOrigin.Begin);
			store.Write(buffer, 0, 16);
		}

	}

	/// <summary>Reads the <see cref="TrieNode"/> identified by the given
	/// <paramref name="identifier"/>.</summary>
	/// <param name="identifier">The <see cref="TrieNode"/> identifier.</param>
	/// <returns>The node corresponding to the given
	/// <paramref name="identifier"/>.</returns>
	public TrieNode ReadNode(uint identifier)
	{
		lock (locker)
		{
			if (identifier == uint.MaxValue)
				return null;

			int indexInSegment = (int)identifier & 1023;    // 0-1023
			int segment = (int)identifier >> 10;            // 0-256

			byte[] data = new byte[16];

			store.Seek(nodeDataStarts[segment] + 4 + (16 * indexInSegment), SeekOrigin.Begin);
			store.Read(data, 0, 16);

			TrieNode tn = new TrieNode();
			tn.SetMatchIndex(ParseUInt32(data, 0));
			tn.SetOffset(ParseUInt16(data, 4));
			tn.SetLength(ParseUInt16(data, 6));
			tn.SetFirstChild(ParseUInt32(data, 8));
			tn.SetNextSibling(ParseUInt32(data, 12));
			return tn;

		}
	}

	/// <summary>Flushes the cache to disk.</summary>
	public void Flush()
	{
		store.Flush();
	}

	#endregion // IMatchStore Members
}
