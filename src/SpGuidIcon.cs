/*
 * Shows a character icon beside a message: up to four comma-separated icon entries are parsed into
 * GuidIconInfo records, SetGuidChara picks one, and the icon and its mesh are moved to the left or
 * right layout with the matching frame sprite. UpdateUV turns the chosen pixel rectangle of the
 * icon texture into UV coordinates and writes them to the mesh only when they change. Start fills
 * the records from serialized sample strings, Init overwrites them from talk master data, and
 * UpdateGuideIcon reloads every texture and reapplies the last chosen icon.
 */
using UnityEngine;

/*---------------*/

/// <summary>
/// ロードページの表記を、スプライトで行うかどうかのコンポーネント
/// </summary>
public class SpGuidIcon : MonoBehaviour
{
	//---------------------------------------------------
	/* types */

	/// <summary>アイコンの配置タイプ</summary>
	public enum E_GUID_TYPE
	{
		LEFT,	// 左寄せ
		RIGHT,	// 右寄せ
		LEFT_BLACK, // モノクロキャラ画像
		RIGHT_BLACK,// モノクロキャラ画像
		OTHER,	// その他の配置
		MAX,

	}

	[System.Serializable]
	private struct GuidIconInfo
	{
		public E_GUID_TYPE m_Type;
		public Texture2D m_Texture;
		public Rect m_PicupArea;

		private string m_IconTexName;

		public void Init( string info )
		{
			// An entry reads type,name,x,y,w,h; for example "R,abc,10,20,47,47" gives RIGHT, icon
			// name abc and the rect (10,20,47,47).
			var infoSpr = info.Split( ',' );
			var inType = infoSpr[0];

			// Unknown type codes fall back to LEFT; OTHER and MAX are never produced here.
			switch( inType ) {
			case "L":	m_Type = E_GUID_TYPE.LEFT;		break;
			case "R":	m_Type = E_GUID_TYPE.RIGHT;		break;
			case "BL":	m_Type = E_GUID_TYPE.LEFT_BLACK;	break;
			case "BR":	m_Type = E_GUID_TYPE.RIGHT_BLACK;	break;
			default:	m_Type = E_GUID_TYPE.LEFT;		break;
			}

			// An entry with only a type field gets a fixed icon and the rect 57,95,47,47.
			if( infoSpr.Length < 2 || infoSpr[1] == null ) {
				m_Texture = CutinAssetBundleManager.GetTextureByMDBIconName( "x10000", false );
				m_PicupArea = new Rect( 57f, 95f, 47f, 47f );

			} else {
				m_IconTexName = infoSpr[1];
				UpdateIconTexture();

				// float.Parse follows the current culture and throws on malformed text, and an
				// entry with a name but fewer than six fields throws on the missing index.
				float x = float.Parse( infoSpr[2] );
				float y = float.Parse( infoSpr[3] );
				float w = float.Parse( infoSpr[4] );
				float h = float.Parse( infoSpr[5] );
				m_PicupArea = new Rect( x, y, w, h );
			}
		}

		public void UpdateIconTexture()
		{
			m_Texture = CutinAssetBundleManager.GetTextureByMDBIconName( m_IconTexName, false );
		}
	}

	/*---------------*/

	/// <summary>アイコンの配置タイプ</summary>
	public E_GUID_TYPE m_Type;

	/// <summary>アイコンに使用するマテリアル</summary>
	public Material	m_GuidMaterial;

	/// <summary>アイコンに使用しているテクスチャ</summary>
	public Texture2D	m_GuidCharaTex;

	/// <summary>アイコンに使用しているジオメトリ</summary>
	public MeshFilter	m_MeshData;

	/// <summary>アイコンテクスチャでピックアップする領域(左上原点)</summary>
	public Rect		m_PicupRect;

	/// <summary>アイコンフレーム</summary>
	public UISprite m_GuidFrame;

	/// <summary>アイコンUV値を適用するコンポーネント</summary>
	private Renderer	m_MeshRenderer;

	/// <summary>ピックアップした領域(ピクセル配置)をUV(0～1)補正した値(キャッシング)</summary>
	private Rect m_Rect_UV;

	/// <summary>ロード完了後、次のフレームで処理させるフラグ</summary>
	public static bool mb_Refresh = false;

	// 各キャラのアイコンを設定するデータ
	[SerializeField] private string[] m_SampleStr = null;
	/// <summary>
	/// Start replaces this with a fresh four-slot array, so serialized contents are discarded at
	/// run time.
	/// </summary>
	[SerializeField] private GuidIconInfo[] m_Icons = null;

	/// <summary>アイコンテクスチャのサイズ</summary>
	private Vector2 m_TextureSize = new Vector2();

	/// <summary>直近で変更した顔アイコンID</summary>
	int		m_LastIconId = default( int );

	// チェンジ用の定数
	/// <summary>左側へアイコンを移動させるときのX座標</summary>
	[SerializeField] private float m_GuidPosL_X	= 563;
	/// <summary>右側へアイコンを移動させるときのX座標</summary>
	[SerializeField] private float m_GuidPosR_X	= -2.47f;
	/// <summary>左側へアイコンを移動させるときのキャラXラー座標</summary>
	[SerializeField] private float m_CharaPosL_X	= -4;
	/// <summary>右側へアイコンを移動させるときのキャラXラー座標</summary>
	[SerializeField] private float m_CharaPosR_X	= 2;
	//---------------------------------------------------
	// methods

	private void Awake()
	{
		// The renderer is cached only when a mesh is assigned; without it UpdateUV still sets the
		// material's texture but never assigns the material.
		if( m_MeshData != null ) {
			m_MeshRenderer = m_MeshData.GetComponent<Renderer>();
		}
	}

	private void OnDestroy()
	{
		m_MeshRenderer = null;
	}

	// Use this for initialization
	/// ---------------------
	/// Start
	/// ---------------------
	void Start()
	{
		// スプライト更新は今はしないのでとりあえずサンプルデータ入れとく

		m_Icons = new GuidIconInfo[ 4 ];
		// m_Icons always has four slots here, so more than four sample strings overflow it, and
		// fewer leave default entries of type LEFT with a null texture and a zero rect.
		for( int i = 0; i < m_SampleStr.Length; i++ ) {
			// Array elements of a struct are variables, so Init changes the stored entry in place.
			m_Icons[ i ].Init( m_SampleStr[ i ] );
		}

		SetGuidChara( 0 );
		// Static flag shared by all instances, cleared once the first icon is shown.
		mb_Refresh = false;

		enabled = false;
	}

	public void Init( ref MasterDataRTD.UnitTalkMaster talkMaster )
	{
		string[] tmpIconInfo = new string[]{
				talkMaster.i0, talkMaster.i1,
				talkMaster.i2, talkMaster.i3
		};

		// Start must have run so m_Icons exists; empty master fields keep the earlier entry for
		// that slot.
		for( int i = 0; i < m_Icons.Length; i++ ) {
			if( !string.IsNullOrEmpty( tmpIconInfo[ i ] ) ) {
				m_Icons[ i ].Init( tmpIconInfo[ i ] );
			}
		}

		// 設定情報がきたのでアイコン更新
		SetGuidChara( 0 );
	}

	// メッセージ用アイコンBundle内のアイコンのサイズを求める必要があるため
	public static string[] GetIconNames ( MasterDataRTD.UnitTalkMaster talkMaster )
	{
		string[] tmpIconInfo = new string[]{
				talkMaster.i0, talkMaster.i1,
				talkMaster.i2, talkMaster.i3
		};

		string[] iconNameList = new string[ tmpIconInfo.Length ];
		for( int i = 0; i < tmpIconInfo.Length; i++ ) {
			// A null entry yields a null icon name.
			var infoSpr = ( tmpIconInfo[ i ] != null ) ? tmpIconInfo[ i ].Split ( ',' ) : null;
			// Only the second field is taken, so an entry with a type but no name yields null.
			iconNameList[ i ] = ( infoSpr == null || infoSpr.Length < 2 ) ? null : infoSpr[ 1 ];
		}

		return iconNameList;
	}
	//---------------------------------------------------

	public int GetMsgType()
	{
		// Returns the enum index, e.g. RIGHT gives 1.
		return (int)m_Type;
	}

	/// <summary>
	/// アイコンにしているキャラを設定する
	/// </summary>
	/// <param name="id"></param>
	public void SetGuidChara( int id )
	{
		// Ids outside the array are ignored and nothing changes.
		if( id >= 0 && id < m_Icons.Length ) {
			m_Type = m_Icons[ id ].m_Type;	// タイプ反映
			m_GuidCharaTex = m_Icons[ id ].m_Texture;	// テクスチャ反映
			m_PicupRect = m_Icons[ id ].m_PicupArea;	// ピックアップ領域の設定
			m_LastIconId = id;

			// ---- アイコンポジション更新 ------
			Vector3 guidPosTmp = transform.localPosition;
			Vector3 charaPosTmp = m_MeshData.transform.localPosition;
			Quaternion tmpQua = m_MeshData.transform.localRotation;

			// スプライトの位置と入れ替える登場位置の調整
			switch( m_Type ) {
			case E_GUID_TYPE.LEFT:
				guidPosTmp.x = m_GuidPosL_X;
				charaPosTmp.x = m_CharaPosL_X;
				// For left types, a texture named x10001 or a missing texture is also flipped
				// around Y; other textures are only turned 180 degrees about Z.
				if( m_GuidCharaTex != null && string.Compare( m_GuidCharaTex.name, "x10001" ) != 0 ) {
					tmpQua = Quaternion.Euler( 0, 0, 180 );
				} else {
					tmpQua = Quaternion.Euler( 0, 180, 180 );
				}
				m_GuidFrame.spriteName = "frame_left";
				break;

			case E_GUID_TYPE.RIGHT:
				guidPosTmp.x = m_GuidPosR_X;
				charaPosTmp.x = m_CharaPosR_X;
				tmpQua = Quaternion.Euler( 0, 180, 180 );
				m_GuidFrame.spriteName = "frame_right";
				break;

			case E_GUID_TYPE.LEFT_BLACK:
				guidPosTmp.x = m_GuidPosL_X;
				charaPosTmp.x = m_CharaPosL_X;
				if( m_GuidCharaTex != null && string.Compare( m_GuidCharaTex.name, "x10001" ) != 0 ) {
					tmpQua = Quaternion.Euler( 0, 0, 180 );
				} else {
					tmpQua = Quaternion.Euler( 0, 180, 180 );
				}
				m_GuidFrame.spriteName = "frame_left_dead";
				break;

			case E_GUID_TYPE.RIGHT_BLACK:
				guidPosTmp.x = m_GuidPosR_X;
				charaPosTmp.x = m_CharaPosR_X;
				tmpQua = Quaternion.Euler( 0, 180, 180 );
				m_GuidFrame.spriteName = "frame_right_dead";
				break;
			}
			transform.localPosition = guidPosTmp;
			m_MeshData.transform.localPosition = charaPosTmp;
			m_MeshData.transform.localRotation = tmpQua;

			// The size here is the divisor in UpdateUV.
			if( m_GuidCharaTex != null ) {
				m_TextureSize.x = m_GuidCharaTex.width;
				m_TextureSize.y = m_GuidCharaTex.height;

			} else {
				// fill-in, anyway need to prevent dividing into zero
				m_TextureSize.x = Mathf.Max( m_PicupRect.width, 1F );
				// With no texture, a 47x47 rect gives a 47x47 size, so u for x=57 becomes about
				// 1.21.
				m_TextureSize.y = Mathf.Max( m_PicupRect.height, 1F );
			}
			UpdateUV();
		}
	}

	/// <summary>
	/// テクスチャとUV値を更新する
	/// </summary>
	private void UpdateUV()
	{
		// The texture is pushed to the material on every call, even when the UVs stay the same.
		m_GuidMaterial.mainTexture = m_GuidCharaTex;
		if( m_MeshRenderer != null ) {
			m_MeshRenderer.material = m_GuidMaterial;
		}

		// テクスチャの指定範囲を計算
		float rect_u     = m_PicupRect.x     / m_TextureSize.x;
		float rect_v     = m_PicupRect.y     / m_TextureSize.y;
		// For a 1024x1024 texture and rect (512,256,128,128): u 0.5, v 0.25, width and height
		// 0.125.
		float rect_width = m_PicupRect.width / m_TextureSize.x;
		float rect_height= m_PicupRect.height/ m_TextureSize.y;

		// UV値の変更（見直し）
		if( m_Rect_UV.x != rect_u
		 || m_Rect_UV.y != rect_v
		 || m_Rect_UV.width != rect_width
		 || m_Rect_UV.height != rect_height ) {
			// The mesh is rewritten only when a value differs, and m_Rect_UV starts at zero, so an
			// all-zero first result leaves the mesh alone. The corners are set at x,y plus or
			// minus half the size, so x,y acts as the centre: u 0.5 with width 0.125 gives corners
			// at 0.4375 and 0.5625. Only four of the mesh's UV entries are filled, so it needs at
			// least four.
			m_Rect_UV = new Rect( rect_u, rect_v, rect_width, rect_height );

			// UVの再設定
			Vector2[] uVSet = new Vector2[ m_MeshData.mesh.uv.Length ];

			// 1024x1024段取れないので、先人の知恵に頼る
			uVSet [ 0 ].Set( rect_u + ( rect_width / 2f ), rect_v - ( rect_height / 2f ) );	//右上
			uVSet [ 1 ].Set( rect_u - ( rect_width / 2f ), rect_v - ( rect_height / 2f ) );	//左上
			uVSet [ 2 ].Set( rect_u + ( rect_width / 2f ), rect_v + ( rect_height / 2f ) );	// 右下
			uVSet [ 3 ].Set( rect_u - ( rect_width / 2f ), rect_v + ( rect_height / 2f ) );	// 左下

			m_MeshData.mesh.uv = uVSet;
		}
	}

	/// <summary>
	/// 設定しているガイドアイコンを更新する（画像交換したときなど）
	/// </summary>
	public void UpdateGuideIcon()
	{
		// m_Icons stays null until Start runs.
		if ( m_Icons == null ) {
			return;
		}

		for ( int i = 0; i < m_Icons.Length; i++ ) {
			m_Icons[ i ].UpdateIconTexture();
		}

		// UpdateUV runs even if the index is out of range, and then it uses the old size with the
		// old texture. In range, the icon is set again, so its size follows the new texture.
		if ( m_LastIconId >= 0 && m_LastIconId < m_Icons.Length ) {
			SetGuidChara( m_LastIconId );
		}

		UpdateUV();
	}

}
