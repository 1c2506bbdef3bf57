/// <summary>
/// Hands out sequence numbers for code points that stand for no IL instruction. They count
/// down from -2, so they never meet an IL offset (0 and up) nor the entry point (-1).
/// </summary>
internal static class SequenceNumberGenerator
{
	private static int m_next = -1;

	public static int DefaultSequenceNumber()
	{
		return System.Threading.Interlocked.Decrement(ref m_next);
	}
}
