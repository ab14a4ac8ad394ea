/*
 * Validates a block with an 8-bit additive checksum. Listen adds each byte to a running sum, Post
 * stores that sum in Value, and IsValid compares the two, reporting an empty Buffer as invalid.
 */
using System;

namespace MELTAZA.PETS.VelnoRo
{

	public class CheckSum8ValidatorProtocolItem : DataValidatorProtocolItem
	{
		byte crcSum;
		#region Ctor und Reset
		public CheckSum8ValidatorProtocolItem()
		{
		}
		public override bool IsValid()
		{
			if (Buffer.Length == 0)
				return false;
			return (crcSum == Value);
		}
		public override void Reset()
		{
			base.Reset();
			crcSum = 0;
		}
		
		#endregion
		#region Put Bytes

		/// <summary>
		/// CRC_PutByte
		///  sums the bytes into a 8 bit crc checksum
		/// </summary>
		/// <param name="ucByte">byte</param>
		private void PutByte(byte ucByte)
		{
			// Byte addition wraps, so 0xF0 plus 0x20 leaves 0x10.
			crcSum += ucByte;
		}

		private void PutBytes(byte[] ucBytes,int iSize)
		{
			int i = 0;
			for (i = 0; i <  iSize; i++)
			{
				PutByte(ucBytes[i]);
			}
		}
		#endregion

		public override void Listen (byte data)
		{
			PutByte(data);
		}

		public override void Post()
		{
			base.Post();
			Value = crcSum;
		}
	}
}
