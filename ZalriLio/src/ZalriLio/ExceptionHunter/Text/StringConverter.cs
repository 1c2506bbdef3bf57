/*
 * Converts bytes to lowercase hexadecimal text, two digits per byte, optionally prefixed with
 * "0x". The overloads without start and length cover the whole array, and the three-argument
 * overload always adds the prefix.
 */
namespace ZalriLio.ExceptionHunter.Text
{
	public static class StringConverter
	{
		public static string GetString(byte[] source)
		{
			return GetString(source, 0, (null == source) ? (0) : (source.Length));
		}

		public static string GetString(byte[] source, bool withLeader)
		{
			return GetString(source, 0, (null == source) ? (0) : (source.Length), withLeader);
		}

		public static string GetString(byte[] source, int start, int length)
		{
			return GetString(source, start, length, true);
		}

		/// <summary>
		/// A null source returns null. Start and length must describe a range inside source,
		/// because the loop reads it through a raw pointer.
		/// </summary>
		public unsafe static string GetString(byte[] source, int start, int length, bool withLeader)
		{
			if (null == source)
			{
				return null;
			}

			// The string is allocated at its final size and then filled in place through a pinned
			// pointer. For example, {0xAB, 0x01} with the leader gives length 2*2+2 = 6 and the
			// text "0xab01".
			var result = new string(' ', (length * 2) + (withLeader ? 2 : 0));
			int destIndex = 0;
			fixed (char* dest = result)
			{
				if (withLeader)
				{
					dest[destIndex++] = '0';
					dest[destIndex++] = 'x';
				}

				if (0 != source.Length)
				{
					fixed (byte* src = source)
					{
						for (int srcIndex = start, sentinel2 = start + length; srcIndex < sentinel2; srcIndex++)
						{
							dest[destIndex++] = blobByteDigits[(0xF0 & src[srcIndex]) >> 4];
							dest[destIndex++] = blobByteDigits[0x0F & src[srcIndex]];
						}
					}
				}
			}

			return result;
		}

		private static readonly char[] blobByteDigits = new char[16]
		{
			'0', '1', '2', '3', '4', '5', '6', '7',
			'8', '9', 'a', 'b', 'c', 'd', 'e', 'f'
		};
	}
}
