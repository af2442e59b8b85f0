/*
 * Extension readers on BinaryReader that fill vector fields from consecutive little-endian floats
 * and decode fixed-width, zero-padded Shift-JIS (code page 932) text fields for the PMD import.
 */
using System.IO;
using System.Text;

namespace RALRORIO.Framework {
public static class Helper {

	public static void Read(this BinaryReader reader, out Vector2 value) {
		value.X = reader.ReadSingle();
		value.Y = reader.ReadSingle();
	}
	
	public static void Read(this BinaryReader reader, out Vector3 value) {
		value.X = reader.ReadSingle();
		value.Y = reader.ReadSingle();
		value.Z = reader.ReadSingle();
	}
	
	public static void Read(this BinaryReader reader, out Vector4 value) {
		value.X = reader.ReadSingle();
		value.Y = reader.ReadSingle();
		value.Z = reader.ReadSingle();
		value.W = reader.ReadSingle();
	}
	
	/// <summary>
	/// The caller supplies a scratch buffer at least length bytes long, so one buffer can be reused
	/// across many fields.
	/// </summary>
	public static string ReadFixedLengthSjisString(this BinaryReader reader, int length, byte[] buffer){
		reader.Read(buffer, 0, length);
		int x;
		// Decoding stops at the first zero byte; e.g. length 20 with a zero at index 5 decodes 5
		// bytes, and with no zero all 20 are decoded.
		for(x = 0; x < length; ++x) {
			if(buffer[x] == 0) break;
		}
		return Encoding.GetEncoding(932).GetString(buffer, 0, x);
	}
};

}
