/// <summary>
/// Accumulates a 32-bit non-cryptographic hash over byte arrays and ints, starting from a fixed
/// seed. Each AddBytes call mixes 4-byte blocks, then a tail of 1 to 3 bytes, then a final
/// avalanche step. Because of that, splitting data across calls gives a different Hash than passing
/// it all in one call.
/// </summary>
internal sealed class HashAccumulator {
	private uint accumulator;
	
	public HashAccumulator () {
		accumulator = 305441741;
	}		
	
	public void AddBytes (byte[] array) {
		// Null or empty input leaves the hash unchanged, with no final mixing applied.
		if (array == null || array.Length == 0)
			return;
		
		int pos = 0;
		// For example, 7 bytes give one 4-byte block and a remainder of 3, which the switch
		// handles.
		int count = array.Length >> 2;
		int remainder = array.Length & 0x3;
		
		uint x;
		
		while (count > 0) {
			// The uint additions and shifts rely on wrap-around modulo 2^32; a checked arithmetic
			// context would throw OverflowException here instead.
			accumulator = accumulator + (((uint) array[pos]) << 8) + array[pos + 1];
			x = ((((uint) array[pos + 2]) << 19) | (((uint) array[pos + 3]) << 11)) ^ accumulator;
			accumulator = (accumulator << 16) ^ x;
			
			pos += 4;
			accumulator = accumulator + (accumulator >> 1);
			
			count --;
		}
		
		switch (remainder) {
			case 3:
				accumulator = accumulator + (((uint) array[pos]) << 8) + array[pos + 1];
				accumulator ^= (accumulator << 16);
				accumulator ^= (((uint) array[pos + 2]) << 18);
				accumulator = accumulator + (accumulator >> 1);
				
				break;
			
			case 2:
				accumulator = accumulator + (((uint) array[pos]) << 8) + array[pos + 1];
				accumulator ^= (accumulator << 11);
				accumulator = accumulator + (accumulator >> 17);
				
				break;
			
			case 1:
				accumulator = accumulator + (uint) array[pos];
				accumulator ^= (accumulator << 10);
				accumulator = accumulator + (accumulator >> 1);
				
				break;
		}
		
		accumulator ^= (accumulator << 3);
		accumulator += (accumulator >> 5);
		accumulator ^= (accumulator << 4);
		accumulator += (accumulator >> 17);
		accumulator ^= (accumulator << 25);
		accumulator += (accumulator >> 6);
	}
	
	/// <summary>
	/// Serializes each int little-endian, so AddInts(1) equals AddBytes of {1,0,0,0}; all values go
	/// through a single AddBytes call and one final mixing.
	/// </summary>
	public void AddInts (params int[] values) {
		
		byte[] array = new byte[values.Length * 4];
		int cursor = 0;
		
		for (int i = 0; i < values.Length; i ++) {
			array[cursor ++] = (byte) (values[i] & 0xff);
			array[cursor ++] = (byte) ((values[i] >> 8) & 0xff);
			array[cursor ++] = (byte) ((values[i] >> 16) & 0xff);
			array[cursor ++] = (byte) ((values[i] >> 24) & 0xff);
		}
		
		AddBytes (array);
	}
	
	public uint Hash {
		get {
			return accumulator;
		}
	}
}
