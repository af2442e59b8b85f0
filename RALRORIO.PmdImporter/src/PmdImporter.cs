/*
 * Imports a PMD file into the host document as two objects, a mesh and a bone skeleton. Execute
 * sends file type 0 to ImportPmd, which parses the file with Import. ImportPmd then adds mesh
 * vertices with Z negated, materials, textured triangles and per-face materials. Last, it adds one
 * vertex per bone and calls ImportBone for each bone. ImportBone draws a line to the bone's parent
 * and a triangle toward its child.
 */
using System.IO;
using RALRORIO.Framework;
using RALRORIO.Metasequoia.Plugins;
using RALRORIO.PMD;

namespace RALRORIO.PmdImporter
{
	public class PmdImporter : ImportPlugin
	{
		public PmdImporter( ICore core, IPluginService service )
			: base( core, service )
		{
		}

		public override string Name
		{
			get { return "Pmd Importer    Copyright (C) 2009 RALRORIO"; }
		}

		public override uint Product
		{
			get { return 1179403608u; }
		}

		public override uint ID
		{
			get { return 60661966u; }
		}

		/// <summary>
		/// These weights reduce an RGB color to one scalar by dot product. Luminance4 has W zero,
		/// so diffuse alpha does not add to the scalar.
		/// </summary>
		private static readonly Vector3 Luminance3 = new Vector3( 0.29891f, 0.58661f, 0.11448f );
		private static readonly Vector4 Luminance4 = new Vector4( 0.29891f, 0.58661f, 0.11448f, 0.0f );

		private bool ImportPmd( string fileName, IDocument document )
		{
			using ( var fileStream = File.OpenRead( fileName ) )
			{
				using ( var binaryReader = new BinaryReader( fileStream ) )
				{
					var converter = new Import();
					converter.Load( binaryReader );

					var meshItem = Core.CreateObject();
					meshItem.Name = "sdef:main";
					document.Objects.Add( meshItem );

					// Maps each PMD vertex index to the vertex index the mesh object returns. The
					// Z negation mirrors the model along Z.
					var vertices = new int[ converter.Document.Vertices.Count ];
					int i = 0;
					foreach ( var vertex in converter.Document.Vertices )
					{
						vertices[ i++ ] = meshItem.Vertices.Add(
							new Vector3( vertex.Position.X, vertex.Position.Y, -vertex.Position.Z )
							);
					}

					var materials = new int[ converter.Document.Materials.Count ];
					var materialsInfo = converter.Document.Materials;
					for ( int j = 0; j < materialsInfo.Count; ++j )
					{
						var mi = materialsInfo[ j ];
						var m = Core.CreateMaterial();
						// Ambient (1,0,0) gives 0.29891. The full diffuse color and alpha are kept
						// separately in Color and Alpha.
						m.Ambient = Vector3.Dot( mi.Ambient, Luminance3 );
						m.Diffuse = Vector4.Dot( mi.Diffuse, Luminance4 );
						m.Color = new Color(
							mi.Diffuse.X,
							mi.Diffuse.Y,
							mi.Diffuse.Z
							);
						m.Alpha = mi.Diffuse.W;
						m.Specular = Vector3.Dot( mi.Specular, Luminance3 );
						m.SpecularPower = mi.Shininess;
						m.TextureFileName = mi.TextureFileName;
						materials[ j ] = document.Materials.Add( m );
					}

					// Reads indices three at a time, so faces[k] holds the mesh face index of
					// triangle k.
					var faces = new int[ converter.Document.Indices.Count / 3 ];
					var eachFaceVertices = new int[ 3 ];
					var eachFaceUv = new Vector2[ 3 ];
					int k = 0;
					for ( int j = 0; j < converter.Document.Indices.Count; j += 3 )
					{
						eachFaceVertices[ 0 ] = vertices[ converter.Document.Indices[ j ] ];
						eachFaceVertices[ 1 ] = vertices[ converter.Document.Indices[ j + 1 ] ];
						eachFaceVertices[ 2 ] = vertices[ converter.Document.Indices[ j + 2 ] ];
						eachFaceUv[ 0 ] = converter.Document.Vertices[ eachFaceVertices[ 0 ] ].TexCoord;
						eachFaceUv[ 1 ] = converter.Document.Vertices[ eachFaceVertices[ 1 ] ].TexCoord;
						eachFaceUv[ 2 ] = converter.Document.Vertices[ eachFaceVertices[ 2 ] ].TexCoord;
						faces[ k ] = meshItem.Faces.Add( eachFaceVertices, 0, 3 );
						meshItem.Faces.SetFaceTextureCoordinates( faces[ k ], eachFaceUv );
						++k;
					}

					if ( materials.Length > 0 )
					{
						// fromEdgeIndex carries over between materials, so each material claims
						// the next run of triangles in file order. NumberEdges counts indices, so
						// counts of 30 then 12 assign faces 0–9 and then 10–13.
						uint fromEdgeIndex = 0;
						uint toEdgeIndex = 0;
						for ( int l = 0; l < materials.Length; ++l )
						{
							var m = converter.Document.Materials[ l ];
							int materialIndex = materials[ l ];
							toEdgeIndex += ( m.NumberEdges / 3 );
							for ( ; fromEdgeIndex < toEdgeIndex; ++fromEdgeIndex )
							{
								meshItem.Faces.SetFaceMaterial( faces[ fromEdgeIndex ], materialIndex );
							}
						}
					}

					var boneItem = Core.CreateObject();
					boneItem.Name = "bone:bones";
					document.Objects.Add( boneItem );

					// Slot 0 holds an origin vertex, and bone l sits at slot l+1. ImportBone reads
					// these slots as parentIndex+1, boneIndex+1 and ChildIndex+1.
					var boneNodes = new int[ converter.Document.Bones.Count + 1 ];
					boneNodes[ 0 ] = boneItem.Vertices.Add( Vector3.Zero );
					for ( int l = 0; l < converter.Document.Bones.Count; ++l )
					{
						var pos = converter.Document.Bones[ l ].Position;
						boneNodes[ l + 1 ] = boneItem.Vertices.Add(
							new Vector3( pos.X, pos.Y, -pos.Z )
							);
					}

					// Every bone vertex is added before this loop, because ImportBone links to
					// parent and child slots that a later bone may own.
					for ( int l = 0; l < converter.Document.Bones.Count; ++l )
					{
						ImportBone( boneItem, converter.Document, l, boneNodes );
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Returns early when ChildIndex is 0 or the child sits at the bone's position. Otherwise
		/// it adds a line from the parent node to this bone's node. It then adds a triangle from
		/// the bone to its child and to a new vertex offset sideways by a quarter of the bone's
		/// length. For a bone at (0,0,0) with its child at (0,2,0), the new vertex is (0.5,0,0).
		/// </summary>
		private void ImportBone( IObject boneItem, Document document, int boneIndex, int[] indices )
		{
			var bone = document.Bones[ boneIndex ];
			if ( bone.ChildIndex == 0 )
				return;

			var parentIndex = document.Bones[ boneIndex ].ParentIndex;

			var bonePos = bone.Position;
			bonePos.Z = -bonePos.Z;

			var childPos = document.Bones[ bone.ChildIndex ].Position;
			childPos.Z = -childPos.Z;
			Vector3 childDir;
			Vector3.Subtract( ref childPos, ref bonePos, out childDir );
			if ( childDir == Vector3.Zero )
				return;

			var polygonIndices = new int[ 3 ];
			polygonIndices[ 0 ] = indices[ parentIndex + 1 ];
			polygonIndices[ 1 ] = indices[ boneIndex + 1 ];
			boneItem.Faces.Add( polygonIndices, 0, 2 );

			var updir = Helper.GetVertical( childDir, new Vector3( 1, 0, 0 ) );
			Vector3.Multiply( ref updir, childDir.Length() * 0.25f, out updir );
			Vector3.Add( ref updir, ref bonePos, out updir );

			polygonIndices[ 0 ] = indices[ boneIndex + 1 ];
			polygonIndices[ 1 ] = indices[ bone.ChildIndex + 1 ];
			polygonIndices[ 2 ] = boneItem.Vertices.Add( updir );
			boneItem.Faces.Add( polygonIndices, 0, 3 );
		}


		/// <summary>
		/// Only index 0 is a supported file type; any other index returns null.
		/// </summary>
		public override string GetFileTypeText( int index )
		{
			switch ( index )
			{
				case 0:
					return "PMD (*.pmd)";
			}
			return null;
		}

		public override string GetFileExtension( int index )
		{
			switch ( index )
			{
				case 0:
					return "pmd";
			}
			return null;
		}

		public override bool Execute(
			int fileTypeIndex,
			string fileName,
			IDocument document
			)
		{
			// Unknown type indexes return false. ImportPmd has no catch, so file or parse
			// exceptions reach the caller.
			switch ( fileTypeIndex )
			{
				case 0:
					return ImportPmd( fileName, document );
				default:
					return false;
			}
		}
	}
}
