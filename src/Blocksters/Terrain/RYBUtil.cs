namespace Blocksters.Terrain.renderer
{
	/// <summary>
	/// A block colour in its data byte: red in bits 0-1, yellow in bits 2-3, blue in bits 4-5,
	/// each an amount from 0 to 3.
	/// </summary>
	public static class RYBUtil
	{
		public static byte getR(byte data) { return (byte)(data & 3); }
		public static byte getY(byte data) { return (byte)((data >> 2) & 3); }
		public static byte getB(byte data) { return (byte)((data >> 4) & 3); }

		public static byte getRYB(byte r, byte y, byte b)
		{
			return (byte)(r | (y << 2) | (b << 4));
		}
	}
}
