using System;

/// <summary>
/// Keeps numbers such as gold, silver and exp in memory in a form that a memory scanner searching
/// for the shown value does not find. Fields hold encode(value) and properties return decode(field).
/// The key is picked anew each run, so encoded values are only good inside the running game and
/// must never be saved or sent.
/// encode(0) is 0, so a field that was never set still reads as 0.
/// </summary>
public static class EncodeNumber
{
	// An odd multiplier has an inverse modulo 2^32, so the mapping is one to one.
	static readonly uint key;
	static readonly uint keyInverse;
	static readonly int shift;

	static EncodeNumber()
	{
		Random random = new Random();
		key = (uint)random.Next() | 1u;
		keyInverse = Inverse(key);
		shift = random.Next(1, 32);
	}

	public static int encode(int _value)
	{
		uint v = unchecked((uint)_value * key);
		return unchecked((int)((v << shift) | (v >> (32 - shift))));
	}

	public static int decode(int _value)
	{
		uint v = unchecked((uint)_value);
		v = (v >> shift) | (v << (32 - shift));
		return unchecked((int)(v * keyInverse));
	}

	// Newton's step x = x * (2 - a * x) doubles the number of correct low bits each time; an odd a
	// is its own inverse to 3 bits, so five steps give all 32.
	static uint Inverse(uint _a)
	{
		uint x = _a;
		for (int i = 0; i < 5; i++)
		{
			x = unchecked(x * (2u - _a * x));
		}
		return x;
	}
}
