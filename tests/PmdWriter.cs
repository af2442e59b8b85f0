/*
 * Writes PMD sections for tests through one BinaryWriter, in little-endian order. Every field a
 * test doesn't choose gets a fixed value.
 */
using System.IO;
using System.Text;

namespace RALRORIO.Tests
{
	/// <summary>
	/// Writes the parts of a PMD file in the order RALRORIO.PMD.Import reads them.
	/// </summary>
	public class PmdWriter
	{
		readonly BinaryWriter writer;

		/// <summary>
		/// The writer is never disposed, so the caller's stream stays open to be read back or
		/// closed by its owner.
		/// </summary>
		public PmdWriter(Stream stream) { writer = new BinaryWriter(stream); }

		public void Floats(params float[] values) { foreach (var v in values) writer.Write(v); }
		public void UShorts(params ushort[] values) { foreach (var v in values) writer.Write(v); }
		public void UInt(uint value) { writer.Write(value); }
		public void Byte(byte value) { writer.Write(value); }

		public void Sjis(string text, int length)
		{
			// Text is zero-padded to the fixed length. Code page 932 is Shift-JIS, and text whose
			// bytes exceed the length makes GetBytes throw.
			var bytes = new byte[length];
			Encoding.GetEncoding(932).GetBytes(text, 0, text.Length, bytes, 0);
			writer.Write(bytes);
		}

		public void Header(string name, string comment)
		{
			writer.Write(Encoding.ASCII.GetBytes("Pmd"));
			Floats(1.0f);
			Sjis(name, 20);
			Sjis(comment, 256);
		}

		public void Vertex(float x, float y, float z, float u, float v)
		{
			Floats(x, y, z, 0, 1, 0, u, v);
			UShorts(0, 1);
			Byte(100);
			Byte(0);
		}

		public void Material(float r, float g, float b, float a, float power, uint edges, string texture)
		{
			Floats(r, g, b, a, power, 0.5f, 0.5f, 0.5f, 0.2f, 0.3f, 0.4f);
			Byte(0);
			Byte(1);
			UInt(edges);
			Sjis(texture, 20);
		}

		public void Bone(string name, short parent, ushort child, byte kind, float x, float y, float z)
		{
			Sjis(name, 20);
			// A parent of -1 is stored as 0xFFFF in the unsigned field.
			UShorts((ushort)parent, child);
			Byte(kind);
			UShorts(0);
			Floats(x, y, z);
		}

		public void Flush() { writer.Flush(); }
	}
}
