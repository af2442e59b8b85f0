/*
 * Implements a select-type plugin whose menu entry walks every non-null object in the document
 * and, for each face corner that points at a selected vertex, overwrites that corner's vertex
 * color with uint.MaxValue. Execute routes menu index 0 to EraseColor, whose boolean result tells
 * the host whether any corner was changed.
 */
using Plugins = RALRORIO.Metasequoia.Plugins;

namespace VColorDotNet {
  /// <summary>
  /// 選択中の面の頂点カラーを削除するプラグイン。
  /// </summary>
  public class EraseVertexColorPlugin : RALRORIO.Metasequoia.Plugins.SelectPlugin {
    #region コンストラクタ
    /// <summary>
    /// プラグインの初期化を行います。
    /// </summary>
    /// <param name="core">ホストに関するインターフェイス。</param>
    /// <param name="service">プラグインサービスに関するインターフェイス。</param>
    public EraseVertexColorPlugin(Plugins.ICore core, Plugins.IPluginService service)
      : base(core, service) {
    }
    #endregion // コンストラクタ

    #region プラグインインターフェイスの実装
    /// <summary>
    /// プロダクトコード を取得します。
    /// </summary>
    public override uint Product {
      get { return 1179403608U; }
    }

    /// <summary>
    /// 登録ID を取得します。
    /// </summary>
    public override uint ID {
      get { return 4032199365U; }
    }

    /// <summary>
    /// プラグイン名 を取得します。
    /// </summary>
    public override string Name {
      get { return "Erase Vertex Color .NET Plugin       Copyright(C) 2009 Sample Works"; }
    }
    #endregion // プラグインインターフェイスの実装

    #region オペレーション
    /// <summary>
    /// Returns true only when at least one face corner was rewritten; a document with no objects,
    /// or with no corner on a selected vertex, yields false.
    /// </summary>
    public bool EraseColor(Plugins.IDocument document) {
      bool result = false;

      int objectCount = document.Objects.Count;

      // Allocated once and refilled for each face, so the face loop allocates nothing.
      int[] facePointArray = new int[4]; // 5角形以上のポリゴンはサポートしない
      for (int i = 0; i < objectCount; ++i) {
        Plugins.IObject obj = document.Objects[i];
        // Null object slots are skipped instead of ending the whole pass.
        if (obj != null) {
          Plugins.IVertices vertices = obj.Vertices;
          Plugins.IFaces faces = obj.Faces;
          int faceCount = faces.Count;
          // 面ループ
          for (int j = 0; j < faceCount; ++j) {
            int facePointCount = faces.GetFacePointCount(j);
            // Faces with no points are skipped before the point array is filled.
            if (facePointCount != 0) {
              faces.GetFacePointArray(j, facePointArray);
              for (int k = 0; k < facePointCount && k < 4; ++k) { // 5角形以上のポリゴンはサポートしない
                // Selection is tested for each corner, so in a quad with two selected vertices
                // only those two corners are recolored and the other two keep their colors.
                if (vertices.IsSelected(facePointArray[k])) {
                  // Color is stored per face corner (face j, corner k), so a vertex shared by
                  // several faces is rewritten once in each face.
                  faces.SetFaceVertexColor(j, k, uint.MaxValue);
                  result = true;
                }
              }
            }
          }
        }
      }

      return result;
    }
    #endregion // オペレーション

    #region メニュー
    /// <summary>
    /// メニューが実行されたときの処理を行います。
    /// </summary>
    /// <param name="index">メニューを示すインデックス。</param>
    /// <param name="document">編集対象となるドキュメント。</param>
    /// <returns>プラグインの実行結果を返します。</returns>
    public override bool Execute(int index, Plugins.IDocument document) {
      // Index 0 matches the menu text that GetMenuText returns for index 0.
      switch (index) {
        case 0:
          return this.EraseColor(document);
        case 1:
          return this.LoadSettings();
      }
      return false;
    }

    private bool LoadSettings() {
      using (var settings = this.OpenSettings()) {
      }
      return false;
    }

    /// <summary>
    /// メニューの表示を行います。
    /// </summary>
    /// <param name="index">メニューを示すインデックス。</param>
    /// <returns>メニューに使用する文字列を返します。</returns>
    public override string GetMenuText(int index) {
      // Only index 0 gets text, and every other index yields null.
      switch (index) {
        case 0:
          return "頂点カラーを削除する";
      }
      return null;
    }
    #endregion // メニュー
  } // class EraseVertexColorPlugin
} // namespace VColorDotNet
