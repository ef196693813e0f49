/*
 * Produces encoded bytes from a byte array by configuring a FileStreamAdapter and committing it.
 * Encode forwards to EncodeWithOptions with every option null. The adapter gets its settings as
 * "Key=value" text through ReadText, then receives the data and the format, and is committed
 * before its bytes are read back. HMAC settings apply only when format is 10, and a file path puts
 * the adapter into append mode.
 */
namespace SqlFunctions
{
	internal class BinaryCodec
	{
		public static byte[] Encode(byte[] data, int format)
		{
			byte[] result = EncodeWithOptions(data, format, null, null, null, null);
			return result;
		}

		public static byte[] EncodeWithOptions(byte[] data, int format, string hmacKey, string hmacAlgorithm, string hmacVariant, string filePath)
		{
			// Null input returns null at once, and no adapter is created.
			if (data == null)
			{
				return data;
			}
			FileStreamAdapter adapter = new FileStreamAdapter();
			adapter.ReadText("GUIAvailable=false");
			if (format == 10)
			{
				if (!StringUtil.Xh(hmacKey))
				{
					adapter.ReadText("HMACKey=" + hmacKey);
				}
				if (!StringUtil.Xh(hmacAlgorithm))
				{
					// With algorithm "A" and variant "B" the setting sent is "HMACAlgorithm=A-B".
					// When StringUtil.Xh holds for the variant, it is "HMACAlgorithm=A".
					if (StringUtil.Xh(hmacVariant))
					{
						adapter.ReadText("HMACAlgorithm=" + hmacAlgorithm);
					}
					else
					{
						adapter.ReadText("HMACAlgorithm=" + hmacAlgorithm + "-" + hmacVariant);
					}
				}
			}
			if (!StringUtil.Xh(filePath))
			{
				adapter.SetPath(filePath);
				adapter.SetAppend(true);
			}
			adapter.WriteBytes(data);
			// The format value is passed to SetBufferSize after the data is written and before
			// Commit.
			adapter.SetBufferSize(format);
			adapter.Commit();
			// Format 0 still writes and commits, and only then raises LogException, so its caller
			// gets no bytes back.
			if (format == 0)
			{
				throw new LogException("UUdecode", "The UUencoding is not supported.");
			}
			byte[] result = adapter.ReadBytes();
			return result;
		}
		public BinaryCodec()
			: base()
		{
		}
	}
}
