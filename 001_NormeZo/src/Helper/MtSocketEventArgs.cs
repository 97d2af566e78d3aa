namespace Helper {
	using System;

	/// <summary>
	/// Carries one chunk of received bytes; each instance holds its own array sized to the bytes
	/// read.
	/// </summary>
	public class MtSocketEventArgs : EventArgs
	{
		/// <summary>
		/// class constructor.
		/// </summary>
		/// <param name="bytes">Byte array</param>
		public MtSocketEventArgs(byte[] bytes)
		{
			Data = bytes;
		}

		/// <summary>
		/// Getter and Setter for Bytes data.
		/// </summary>
		public byte[] Data { get; private set; }
	}
}
