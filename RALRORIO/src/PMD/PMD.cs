/*
 * Parses a PMD model binary into a Document of plain lists. Load runs the section readers in file
 * order: header, vertices, indices, materials, bones, IKs, then morphs. Each reader appends to the
 * one document held by the Import instance, so a second Load on the same instance adds to the same
 * lists. Only the header check can return false; later sections trust their count prefixes. Counts
 * differ in width: 32-bit for vertices, indices, materials and morph items, 16-bit for bones, IKs
 * and morphs, and 8-bit for IK members.
 */
using System;
using System.IO;
using System.Collections.Generic;
using RALRORIO.Framework;

namespace RALRORIO.PMD {
/*
 * 頂点のデータ型 
 */
public struct Vertex {
	/// <summary>
	/// ReadVertex fills these in declared order from 38 bytes per vertex: three floats, three
	/// floats, two floats, two 16-bit bone numbers, then two single bytes.
	/// </summary>
	public Vector3 Position;		// 頂点座標 
	public Vector3 Normal;			// 法線ベクトル
	public Vector2 TexCoord;		// UV座標
	public UInt16 Bone0;			// ボーン番号1
	public UInt16 Bone1;			// ボーン番号2
	public byte Weight;				// 1へのウェイト0.00～1.00［0～100］
  	public byte Reserved;			// 不明
};

/*
 * 材質のデータ型
 */
public struct Material {
	/// <summary>
	/// ReadMaterials fills these in declared order from 70 bytes per material, the last 20 being a
	/// zero-padded Shift-JIS file name.
	/// </summary>
	public Vector4 Diffuse;			// ディフューズ色RGB＋アルファ値
	public float Shininess;			// 光沢度 
	public Vector3 Specular;		// スペキュラ色
	public Vector3 Ambient;			// アンビエント色
	public byte ShadingTextureIndex;	// トゥーンテクスチャインデックス 
	public byte EdgeVisible;		// 輪郭・影フラグ
	public uint NumberEdges;		// 頂点インデックスの数 
	public string TextureFileName;	// テクスチャファイル名 
};

/*
 * ボーンの種類
 */
public enum BoneKind : byte {
	/// <summary>
	/// ReadBone casts one raw byte to this enum, so values 0 to 7 map to these names and any larger
	/// byte becomes an unnamed value without error.
	/// </summary>
	Rotation,					// 回転
	RotationTranslation,		// 回転＋移動 
	IKTranslation,				// IK移動 影響ボーンのみ[8]もこちらで登録 
	Invisible,					// 不可視
	IKRotation,					// IK回転 影響ボーンのみ[5]もこちらで登録 
	ParentRotationClone,		// 親の回転のクローン 
	Protected,					// 腰だけ回転する
	InvisibleProtected,			// 不可視＋腰だけ回転する
};

/*
 * ボーンのデータ型 
 */
public struct Bone {
	public string Name;				// 名前
	/// <summary>
	/// Read as signed, so a stored 0xFFFF arrives here as -1.
	/// </summary>
	public Int16 ParentIndex;		// 親ボーン番号(ボーンがない場合は0xFFFF)
	public UInt16 ChildIndex;		// 子ボーン番号(ボーンがない場合は0xFFFF)
	public BoneKind Kind;			// ボーンの種類
	public UInt16 KNum;				// IKボーン番号 
	public Vector3 Position;		// ボーンヘッドの位置
};

/*
 * IKデータ
 */
public class IK {
	public UInt16 IKBone;			// IKボーン番号
	public UInt16 LinkBone;			// IK-LinkBone
	public UInt16 Parameter1;		// IK-CalcItaration 
	public float Parameter2;
	/// <summary>
	/// On disk a one-byte member count sits between LinkBone and Parameter1; it is not kept as a
	/// field, so MemberBones.Count is its only record, at most 255.
	/// </summary>
	public List<UInt16> MemberBones = new List<UInt16>();
};

/*
 * 表情モーフデータ
 */
public class Morph {
	public struct Item {
		/// <summary>
		/// Each item is 16 raw bytes kept as four 32-bit words, uninterpreted here.
		/// </summary>
		public UInt32 Data1;
		public UInt32 Data2;
		public UInt32 Data3;
		public UInt32 Data4;
	};
	public string  Name;				// 名前 
	public byte Reserved;				// ４バイト境界のためのダミー 
	public List<Item> Items = new List<Item>();
}

/*
 * 3D空間に描く図形
 */
public class Document {
	public string Name;					// モデルの名前 
	public string Comment;				// モデルのコメント
	public List<Vertex> Vertices = new List<Vertex>();	// 頂点配列
	public List<UInt16> Indices = new List<UInt16>();		// インデックス配列
	public List<Material> Materials = new List<Material>();	// 材質配列
	public List<Bone> Bones = new List<Bone>();	// ボーン配列
	public List<IK> IKs = new List<IK>();		// IK配列
	public List<Morph> Morphs = new List<Morph>();// 表情配列
}

/*
 * ファイルの読み込み
 */
public class Import {
	private Document document = new Document();
	public Document Document { get { return document; } }
	const float version = 1.00f;
	static readonly byte[] magic = {(byte)'P',(byte)'m',(byte)'d'};

	private bool ReadHeader(BinaryReader reader) {
		// 256 bytes fits the longest header field, the comment, so one buffer serves the magic,
		// the 20-byte name and the comment.
		var buf = new byte[256];
		int n = reader.Read(buf, 0, magic.Length);
		if (n < magic.Length) return false;

		for (int i = 0; i < magic.Length; ++i) {
			if (buf[i] != magic[i]) return false;
		}
		// Exact float equality: only a stored 1.00 passes. The header thus spans 3 magic bytes, 4
		// version bytes, 20 name bytes and 256 comment bytes.
		if (version != reader.ReadSingle()) return false;
		document.Name = RALRORIO.Framework.Helper.ReadFixedLengthSjisString(reader, 20, buf);
		document.Comment = RALRORIO.Framework.Helper.ReadFixedLengthSjisString(reader, 256, buf);

		return true;
	}
	
	private bool ReadVertices(BinaryReader reader) {
		UInt32 number = reader.ReadUInt32();
		for (UInt32 i = 0; i < number; ++i) {
			Vertex vertex = new Vertex();
			ReadVertex(reader, out vertex);
			document.Vertices.Add(vertex);
		}
		return true;
	}
	
	private bool ReadVertex(BinaryReader reader, out Vertex vertex) {
		reader.Read(out vertex.Position);
		reader.Read(out vertex.Normal);
		reader.Read(out vertex.TexCoord);
		vertex.Bone0 = reader.ReadUInt16();
		vertex.Bone1 = reader.ReadUInt16();
		vertex.Weight = reader.ReadByte();
		vertex.Reserved = reader.ReadByte();
		return true;
	}
	
	private bool ReadIndices(BinaryReader reader) {
		UInt32 number = reader.ReadUInt32();
		
		for (UInt32 i = 0; i < number; ++i) {
			// Indices are 16-bit, so they can address at most 65536 vertices.
			document.Indices.Add(reader.ReadUInt16());
		}

		return true;
	}

	private bool ReadMaterials(BinaryReader reader) {
		var buf = new byte[20];
		UInt32 number = reader.ReadUInt32();
		for (int i = 0; i < number; ++i) {
			Material material = new Material();
			reader.Read(out material.Diffuse);
			material.Shininess = reader.ReadSingle();
			reader.Read(out material.Specular);
			reader.Read(out material.Ambient);
			material.ShadingTextureIndex = reader.ReadByte();
			material.EdgeVisible = reader.ReadByte();
			material.NumberEdges = reader.ReadUInt32();
			material.TextureFileName = RALRORIO.Framework.Helper.ReadFixedLengthSjisString(reader, 20, buf);
			document.Materials.Add(material);
		}

		return true;
	}

	private bool ReadBones(BinaryReader reader) {
		UInt16 number = reader.ReadUInt16();
		Bone bone;
		var buf = new byte[20];
		for (int i = 0; i < number; ++i) {
			ReadBone(reader, out bone, buf);
			document.Bones.Add(bone);
		}
		return true;
	}

	private void ReadBone(BinaryReader reader, out Bone bone, byte[] buffer) {
		bone.Name = RALRORIO.Framework.Helper.ReadFixedLengthSjisString(reader, 20, buffer);
		bone.ParentIndex = reader.ReadInt16();
		bone.ChildIndex = reader.ReadUInt16();
		bone.Kind = (BoneKind)reader.ReadByte();
		bone.KNum = reader.ReadUInt16();
		bone.Position.X = reader.ReadSingle();
		bone.Position.Y = reader.ReadSingle();
		bone.Position.Z = reader.ReadSingle();
	}

	private bool ReadIKs(BinaryReader reader) {
		UInt16 number = reader.ReadUInt16();
		for (int i = 0; i < number; ++i) {
			document.IKs.Add(ReadIK(reader));
		}
		return true;
	}
	
	private IK ReadIK(BinaryReader reader) {
		var ik = new IK();
		ik.IKBone = reader.ReadUInt16();
		ik.LinkBone = reader.ReadUInt16();
		// The member count precedes Parameter1 on disk but governs the loop after Parameter2.
		var count = reader.ReadByte();
		ik.Parameter1 = reader.ReadUInt16();
		ik.Parameter2 = reader.ReadSingle();
		for (int i = 0; i < count; ++i) {
			ik.MemberBones.Add(reader.ReadUInt16());
		}
		return ik;
	}

	private bool ReadMorphs(BinaryReader reader) {
		UInt16 number = reader.ReadUInt16();
		var buf = new byte[20];
		for (int i = 0; i < number; ++i) {
			Morph morph = ReadMorph(reader, buf);
			document.Morphs.Add(morph);
		}
			
		return true;
	}

	private Morph ReadMorph(BinaryReader reader, byte[] buffer) {
		var morph = new Morph();
		morph.Name = RALRORIO.Framework.Helper.ReadFixedLengthSjisString(reader, 20, buffer);
		// The item count comes before the Reserved byte, and items follow; e.g. a count of 2 then
		// reads 32 bytes of items.
		UInt32 number = reader.ReadUInt32();
		morph.Reserved = reader.ReadByte();
		for (int i = 0; i < number; ++i) {
			Morph.Item item;
			item.Data1 = reader.ReadUInt32();
			item.Data2 = reader.ReadUInt32();
			item.Data3 = reader.ReadUInt32();
			item.Data4 = reader.ReadUInt32();
			morph.Items.Add(item);
		}
		return morph;
	}

	private bool ReadFrameStrings(BinaryReader reader) {
		byte count = reader.ReadByte();
		var buf = new byte[50];
		// Text is decoded and discarded; count 3 advances the stream 150 bytes past the count
		// byte.
		for (int i = 0; i < count; ++i) {
			RALRORIO.Framework.Helper.ReadFixedLengthSjisString(reader, 50, buf);
		}
		return true;
	}

	public bool Load(BinaryReader reader) {
		// The && chain keeps the sections in file order and skips every later read once one
		// returns false.
		return
			ReadHeader(reader) &&
			ReadVertices(reader) &&
			ReadIndices(reader) &&
			ReadMaterials(reader) &&
			ReadBones(reader) &&
			ReadIKs(reader) &&
			ReadMorphs(reader);
	}

};

}
