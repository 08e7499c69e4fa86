/*
 * Builds a flat, vertex-colored regular polygon as a triangle fan around the origin on this
 * GameObject, adding a MeshFilter and MeshRenderer when they are missing. Both
 * CreateRegularPolygon overloads fill one reused Mesh and store the corner count, size and edge
 * width, which EditVertexDistance and EditPolygonColoor later read back. The outlined overload
 * adds three extra vertices per corner for an edge band, and the edit methods assume that vertex
 * layout. Any create call initializes first, so it can run before Start.
 */
using UnityEngine;

public class RegularPolygon : MonoBehaviour {

	MeshFilter m_MeshFilter;
	MeshRenderer m_MeshRenderer;
	
	// 初期化したか
	bool m_IsInit;
	Mesh m_Mesh;
	
	/// <summary>
	/// Total vertex count of the current mesh; a create call reuses the existing arrays only when
	/// its new total equals this value.
	/// </summary>
	int m_VertexNum;
	int m_CornerNum;	// 角数

	float m_Size;
	float m_SizeEdge;

	// 表示、非表示
	bool m_Visible;
	
	// Use this for initialization
	void Start () {
		// Guarded because either create overload may already have initialized before Start runs.
		if( !m_IsInit ){
			Initialize();
			m_IsInit = true;
		}
	}

	// 破壊時
	void OnDestroy()
	{
		if( null != m_Mesh ){
			m_Mesh.Clear();
			m_Mesh = null;
		}
	}

	// 初期化
	void Initialize(){
		
		// Shadows are switched off only on a renderer this code adds; an existing renderer keeps
		// its settings.
		m_MeshFilter = gameObject.GetComponent<MeshFilter>();
		if( null == m_MeshFilter ){
			m_MeshFilter = gameObject.AddComponent<MeshFilter>();
		}
		
		m_MeshRenderer = gameObject.GetComponent<MeshRenderer>();
		if( null == m_MeshRenderer ){
			m_MeshRenderer = gameObject.AddComponent<MeshRenderer>();

			m_MeshRenderer.receiveShadows = false;
			m_MeshRenderer.castShadows    = false;

		}
	}
	
	// 正多角形頂点作成
	Vector2 CreateRegularPolygonVertex( int vertexNum, int vertexNo, float radius ){
		
		// Vertex 0 lands at radian +90°, so it sits straight up at (0, radius); higher numbers
		// move clockwise. Example with 4 vertices: vertexNo 1 gives angle 0, so (radius, 0).
		float angle = ( 360.0f / vertexNum ) * ( vertexNo ) - 90;	// 回転オフセット
		float angleRadian = -Mathf.Deg2Rad * angle;
		
		Vector2 point = new Vector2( radius * Mathf.Cos( angleRadian ), radius * Mathf.Sin( angleRadian ) );
		
		return point;
	}
	
	// 正多角形作成
	public void CreateRegularPolygon( int vertexNum, float size, Color col ){

		if( !m_IsInit ){
			Initialize();
			m_IsInit = true;
		}

		int INDEX_NUM = 3;						// 三角形描画のインデックス数
		// The loop below writes vertexNo 0..vertexNum, and vertexNo vertexNum repeats the angle of
		// vertexNo 0. The last fan triangle (0, n, n+1) therefore closes onto a duplicate of the
		// first corner. Example with n=4: 6 vertices and 12 indices.
		int VERTEX_NUM = vertexNum + 2;			// 円は中心点と終端のため+2
		int TRINGLE_NUM = vertexNum;
		int INDEX_TOTAL = TRINGLE_NUM * INDEX_NUM;

		// 配列宣言
		Vector3[] vertices = null;
		Color[] colors = null;
		int[] indices = null;
		
		// メッシュ
		if( null == m_Mesh ){
			m_Mesh = new Mesh();
			m_Mesh.Clear();
		}

		if( VERTEX_NUM == m_VertexNum ){
			// 配列取り出し
			vertices = m_Mesh.vertices;
			colors = m_Mesh.colors;
			indices = m_Mesh.triangles;
			
		}else{
			// 新規配列作成
			m_Mesh.Clear();
			vertices = new Vector3[ VERTEX_NUM ];
			colors = new Color[ VERTEX_NUM ];
			indices = new int[ INDEX_TOTAL ];
			
		}
		
		// 正多角形作成
		for( int i = 0 ; i < VERTEX_NUM ; i ++ ){
			
			if( 0 == i ){
				vertices[ i ] = new Vector3( 0.0f, 0.0f );
			}else{
				vertices[ i ] = CreateRegularPolygonVertex( vertexNum, i - 1, size );
			}
			
			// 色
			colors[ i ] = col;
			
		}
		
		// インデックス作成
		for( int i = 0 ; i < TRINGLE_NUM ; i ++ ){
			
			indices[ i * INDEX_NUM + 0 ] = 0;
			indices[ i * INDEX_NUM + 1 ] = i + 1;
			indices[ i * INDEX_NUM + 2 ] = i + 2;
			
		}
		
		// 現在値保存
		m_Size = size;
		m_SizeEdge = 0.0f;
		
		// 頂点数
		m_VertexNum = VERTEX_NUM;
		m_CornerNum = vertexNum;
		
		// メッシュ更新
		m_Mesh.vertices = vertices;	// 位置
		m_Mesh.triangles = indices;	// 接続
		m_Mesh.colors = colors;		// 色
		m_Mesh.uv = null;			// パレット無し
		m_Mesh.RecalculateNormals();
		m_Mesh.RecalculateBounds();

		m_MeshFilter.sharedMesh = m_Mesh;
		m_MeshFilter.sharedMesh.name = "myMesh";

		// 表示
		m_Visible = true;
		m_MeshRenderer.enabled = m_Visible;
	}

	// 正多角形作成
	public void CreateRegularPolygon( int cornerNum, float size, Color col, bool outline, float edgeSize, Color edgeCol ){
		
		if( !m_IsInit ){
			Initialize();
			m_IsInit = true;
		}
		
		int INDEX_NUM = 3;						// 三角形描画のインデックス数
		// Without the duplicate vertex, the last fan triangle wraps back to index 1 instead.
		int VERTEX_NUM = cornerNum + 1;			// 始点と終端のため+1
		int TRINGLE_NUM = cornerNum;
		// Each corner i adds a copy of itself at VERTEX_NUM+i, itself offset outward at
		// +cornerNum, and the next corner offset along edge i at +2*cornerNum. Example with 3
		// corners: 13 vertices and 36 indices.
		int VERTEX_OUTLINE_NUM = outline ? ( cornerNum * 3 ) : ( 0 );		// 外周線描画用の頂点数
		int TRINGLE_OUTLINE_NUM = outline ? ( cornerNum * 3 ) : ( 0 );		// 外周線描画用の三角数
		
		int VERTEX_TOTAL = VERTEX_NUM + VERTEX_OUTLINE_NUM;
		int TRINGLE_TOTAL = TRINGLE_NUM + TRINGLE_OUTLINE_NUM;
		int INDEX_TOTAL = TRINGLE_TOTAL * INDEX_NUM;
		
		// 配列宣言
		Vector3[] vertices = null;
		Color[] colors = null;
		int[] indices = null;
		
		// メッシュ
		if( null == m_Mesh ){
			m_Mesh = new Mesh();
			m_Mesh.Clear();
		}
		
		if( VERTEX_TOTAL == m_VertexNum ){
			// 配列取り出し
			vertices = m_Mesh.vertices;
			colors = m_Mesh.colors;
			indices = m_Mesh.triangles;
			
		}else{
			// 新規配列作成
			m_Mesh.Clear();
			vertices = new Vector3[ VERTEX_TOTAL ];
			colors = new Color[ VERTEX_TOTAL ];
			indices = new int[ INDEX_TOTAL ];
			
		}
		
		// 正多角形作成( とりあえず始点から時計回り )
		for( int i = 0 ; i < VERTEX_NUM ; i ++ ){
			
			if( 0 == i ){
				vertices[ i ] = new Vector3( 0.0f, 0.0f );
			}else{
				vertices[ i ] = CreateRegularPolygonVertex( cornerNum, i - 1, size );
			}
			
			// 色
			colors[ i ] = col;
			
		}
		
		// インデックス作成
		for( int i = 0 ; i < TRINGLE_NUM ; i ++ ){
			
			indices[ i * INDEX_NUM + 0 ] = 0;
			indices[ i * INDEX_NUM + 1 ] = i + 1;
			indices[ i * INDEX_NUM + 2 ] = ( i + 1 < TRINGLE_NUM ) ? ( i + 2 ) : ( 1 );
			
		}
		
		// 角の膨らみ描画
		if( outline ){
			
			// 外周線の作成位置計算
			for( int i = 0 ; i < cornerNum ; i ++ ){
				
				int totalIndex= VERTEX_NUM + i;		// 追加した頂点番号
				int index = i + 1;					// 今回追加した頂点の番号
				
				// For the last corner, index+1 equals VERTEX_NUM, which iteration 0 already set to
				// a copy of vertex 1, so the last edge wraps without a special case.
				vertices[ totalIndex ] = vertices[ index ];
			
				// The offset is perpendicular to both the edge and GlobalDefines.vec3Forward,
				// scaled to edgeSize.
				Vector3 normal = Vector3.Cross( GlobalDefines.vec3Forward, vertices[ index + 1 ] - vertices[ index ] ).normalized;
				normal *= edgeSize;
				
				vertices[ totalIndex + cornerNum ] = vertices[ totalIndex ] + normal;
				vertices[ totalIndex + cornerNum + cornerNum ] = vertices[ index + 1 ] + normal;
			
				for( int j = 0 ; j < 3 ; j ++ ){
					colors[ totalIndex + (cornerNum * j) ] = edgeCol;
				}
				
			}
			
			// 外周線描画
			for( int i = 0 ; i < cornerNum ; i ++ ){
				
				int indices_num = INDEX_NUM * 3;
				int temp = TRINGLE_NUM * INDEX_NUM;
				int pos = temp + ( i * indices_num );
				
				int index_a = VERTEX_NUM + i;
				int index_b = index_a + cornerNum;
				
				// index_c is the copy of the next corner, wrapping to VERTEX_NUM. index_d is edge
				// i's offset copy of that next corner.
				int index_c = ( i + 1 < cornerNum ) ? ( index_a + 1 ) : ( ( index_a + 1 ) - cornerNum );
				int index_d = index_b + cornerNum;
				
				// index a = truth
				indices[ pos + 0 ] = index_a;
				indices[ pos + 1 ] = index_b;
				indices[ pos + 2 ] = index_c;
			
				// index b = pattern a
				indices[ pos + 3 ] = index_c;
				indices[ pos + 4 ] = index_b;
				indices[ pos + 5 ] = index_d;

				// index c = pattern b
				indices[ pos + 6 ] = index_a;
				indices[ pos + 7 ] = ( i != 0 ) ? ( index_b + cornerNum - 1 ) : ( VERTEX_TOTAL - 1 );
				indices[ pos + 8 ] = index_b;
			}
		}
		
		// 現在値保存
		m_Size = size;
		m_SizeEdge = edgeSize;
		
		// 頂点数
		m_VertexNum = VERTEX_TOTAL;
		m_CornerNum = cornerNum;
		
		// メッシュ更新
		m_Mesh.vertices = vertices;	// 位置
		m_Mesh.triangles = indices;	// 接続
		m_Mesh.colors = colors;		// 色
		m_Mesh.uv = null;			// パレット無し
		m_Mesh.RecalculateNormals();
		m_Mesh.RecalculateBounds();
		
		m_MeshFilter.sharedMesh = m_Mesh;
		m_MeshFilter.sharedMesh.name = "myMesh";
		
		// 表示
		m_Visible = true;
		m_MeshRenderer.enabled = m_Visible;
	}

	/// <summary>
	/// Rescales each corner to m_Size*ratio[i] and rebuilds the outline band. It returns the new
	/// corner positions in corner order, or null when no mesh exists, ratio is null, or
	/// ratio.Length differs from the corner count.
	/// </summary>
	public Vector2[] EditVertexDistance( float[] ratio ){

		Vector2[] result = null;

		if( null != m_Mesh && null != ratio && ( m_CornerNum == ratio.Length ) ){
			
			// 現在値
			Vector3[] vertices = m_Mesh.vertices;

			result = new Vector2[ ratio.Length ];
			bool[] saveFlag = new bool[ ratio.Length ];

			for( int i = 1 ; i < m_CornerNum + 1 ; i ++ ){

				int index = i - 1;

				float r = ratio[ index ];
				float size = m_Size * r;

				vertices[ i ] = CreateRegularPolygonVertex( m_CornerNum, index, size );
				if( !saveFlag[ index ] ){
					result[ index ].Set( vertices[ i ].x, vertices[ i ].y );
					saveFlag[ index ] = true;
				}
			}
			
			// This pass writes into the outline block laid out by the outlined overload. It uses
			// m_SizeEdge, so a width from EditEdgeSize takes effect here.
			for( int i = 0 ; i < m_CornerNum ; i ++ ){
				
				int index = i + 1;
				int outseidIndex = i + m_CornerNum + 1;
				
				vertices[ outseidIndex ] = vertices[ index ];
				
				Vector3 normal = Vector3.Cross( GlobalDefines.vec3Forward, vertices[ index + 1 ] - vertices[ index ] ).normalized;
				normal *= m_SizeEdge;
				
				vertices[ outseidIndex + m_CornerNum ] = vertices[ outseidIndex ] + normal;
				vertices[ outseidIndex + m_CornerNum + m_CornerNum ] = vertices[ index + 1 ] + normal;
				
				// メッシュ更新
				m_Mesh.vertices = vertices;	// 位置
				m_Mesh.RecalculateNormals();
				m_Mesh.RecalculateBounds();
			}
		}
		
		return result;
	}

	// 色編集
	public void EditPolygonColoor( Color col, Color edgeCol ){
		
		// 現在値
		Color[] colors = m_Mesh.colors;
		
		// 色変更
		for( int i = 0 ; i < colors.Length ; i ++ ){
			
			// Vertices 0..m_CornerNum are the center and corners. The vertices above them get
			// edgeCol.
			if( i <= m_CornerNum ){
				colors[ i ] = col;
			}else{
				colors[ i ] = edgeCol;
			}
			
		}
		
		// メッシュ更新
		m_Mesh.colors = colors;		// 色
		m_Mesh.RecalculateNormals();
		m_Mesh.RecalculateBounds();
	}

	public void EditEdgeSize( float edgeSize ){
		// Only stores the width. The mesh changes on the next EditVertexDistance call.
		m_SizeEdge = edgeSize;
	}
	
	// 表示非表示切り替え
	public void SetVisible( bool sw ){
		
		// The renderer is touched only on a change, and the flag is stored either way.
		if( sw != m_Visible ){
			m_MeshRenderer.enabled = sw;
		}
		
		m_Visible = sw;
	}
	
	// 表示非表示取得
	public bool GetVisible(){
		return m_Visible;
	}
}
