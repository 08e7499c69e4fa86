/*
 * Builds and draws a flat fan-shaped mesh: a centre vertex plus a ring of points on a circle,
 * joined as a triangle fan, with vertex colours and UVs mapped around the texture centre. Start
 * calls Initialize once; it finds or adds a MeshFilter and MeshRenderer, then calls Create with
 * the serialized corner count and radius at an angle of 0. SetRatio later spreads the ring points
 * over a share of the circle, and SetVisible toggles the renderer. It also runs in the editor.
 */
using UnityEngine;

// 編集時も描画.
[ExecuteInEditMode]

public class UIPartsFan : MonoBehaviour {
	private MeshFilter		m_MeshFilter		= null;
	private MeshRenderer	m_MeshRenderer		= null;

	private bool	m_IsInit = false;

	private Mesh	m_Mesh		= null;

	private int		m_VertexNum;
	private int		m_CornerNum;
	private float	m_Size;
	private float	m_SizeEdge;

	private bool	m_Visible	= false;
	private float	m_Degree;
	private float	m_PrevDegree;

	[SerializeField]
	private int m_verNum = 5;
	[SerializeField]
	private float m_size = 10f;
	[SerializeField]
	private float m_TextureScale = 1.0f;

	// Use this for initialization
	void Start () {
		if( m_IsInit == false ) {
			Initialize();
			m_IsInit = true;
		}
	}

	void OnDestroy() {
		if ( null != m_Mesh ) {
			m_Mesh.Clear();
			m_Mesh	= null;
		}
	}

	void Initialize() {

		m_MeshFilter			= this.gameObject.GetComponent< MeshFilter >();
		if ( null == m_MeshFilter ) {
			m_MeshFilter		= this.gameObject.AddComponent< MeshFilter >();
		}

		m_MeshRenderer			= this.gameObject.GetComponent< MeshRenderer >();
		if ( null == m_MeshRenderer ) {
			m_MeshRenderer		= this.gameObject.AddComponent< MeshRenderer >();
			m_MeshRenderer.receiveShadows = false;
			m_MeshRenderer.castShadows = false;
		}
		m_MeshRenderer.enabled	= m_Visible;; 

		// スプライトは縦横比が同じ５角形を作る.
		Create( m_verNum, m_size, Color.white, 0 );
	}

	private Vector2 CreateRegularPolygonVertex(  int vertexNum, int vertexNo, float radius, float ratio ) {

		// Point 0 sits at the top and later points go clockwise. The step is 360 * ratio /
		// vertexNum degrees, so ratio 0.5 with 4 points gives steps of 45°.
		float degree = 360.0f * ratio / vertexNum * vertexNo - 90.0f;
		float radian = -(Mathf.Deg2Rad * degree);

		Vector2 vertex = new Vector2(radius * Mathf.Cos(radian), radius * Mathf.Sin(radian) );
		return vertex;
	}

	private void Create( int vertexNum, float radius, Color col, float degree  ) {
		// With degree 0 the ratio is 0, so every ring point falls on the top point (0, radius) and
		// the fan has no area until SetRatio spreads it.
		float ratio = degree / 360.0f;

		int m = 3;
		// One centre vertex plus vertexNum ring points; vertexNum - 1 triangles join neighbouring
		// ring points. For 5 that is 6 vertices, 4 triangles and 12 indices.
		int m_vertexNum = vertexNum + 1;
		int m_sankakuNum = ( vertexNum - 1 );
		int m_sankakuNum3 = m_sankakuNum * m;

		Vector3[] verticesArray = null;		// 頂点位置情報
		Color[] colorArray = null;			// 頂点カラー情報
		int[] triangles = null;				// 頂点の順番情報
		Vector2[] uvArray = null;			// 頂点UV情報

		if ( null == m_Mesh ) {
			m_Mesh =  new Mesh();
			m_Mesh.Clear();
		}


		if( vertexNum == m_VertexNum ) {
			// データ取得.
			verticesArray	= m_Mesh.vertices;
			colorArray		= m_Mesh.colors;
			triangles		= m_Mesh.triangles;
			uvArray			= m_Mesh.uv;
		} else {
			// データ新規生成.
			verticesArray	= new Vector3[ m_vertexNum ];
			colorArray		= new Color[ m_vertexNum ];
			triangles		= new int[ m_sankakuNum3 ];
			uvArray			= new Vector2[ m_vertexNum ];
		}

		// 頂点、UV、Colorをセットする.
		for ( int i = 0; i < m_vertexNum; i++ ) {
			if ( i == 0 ) {
				verticesArray[ i ]	= new Vector3( 0.0f, 0.0f );
				uvArray[ i ]		= new Vector2( 0.5f, 0.5f );
			} else {
				verticesArray[ i ]	= CreateRegularPolygonVertex( vertexNum, i - 1, radius, ratio );
				// The radius maps to ±0.5 around the UV centre, divided by the texture scale. At
				// scale 1 the top point (0, r) gets UV (0.5, 1).
				uvArray[ i ]		= new Vector2( ( 0.5f + 0.5f * verticesArray[ i ].x / radius / m_TextureScale ), 0.5f + 0.5f * verticesArray[ i ].y / radius / m_TextureScale );
			}

			colorArray[ i ]	= col;
		}

		// ポリゴンのインデックスを作成.
		for ( int i = 0; i < m_sankakuNum; i++ ) {
			// Each triangle is centre, ring point i, ring point i + 1.
			triangles[ i * m ] = 0;
			triangles[ i * m + 1 ] = i + 1;
			triangles[ i * m + 2 ] = i + 2;
		}


		// 情報保存.
		m_PrevDegree = m_Degree	= degree;
		m_Size			= radius;
		m_SizeEdge		= 0f;
		m_VertexNum		= m_vertexNum;
		m_CornerNum		= vertexNum;

		// メッシュにデータを注ぎ込む
		m_Mesh.vertices				= verticesArray;
		m_Mesh.triangles			= triangles;
		m_Mesh.colors				= colorArray;
		m_Mesh.uv					= uvArray;

		m_Mesh.RecalculateNormals();
		m_Mesh.RecalculateBounds();
		m_MeshFilter.sharedMesh		= m_Mesh;		// メッシュを登録

		m_MeshFilter.sharedMesh.name	= "myMesh";

		m_Visible			= true;
		m_MeshRenderer.enabled	= m_Visible;
	}

	/// <summary>
	/// Moves only the ring points, keeping the radius, and uses m_CornerNum - 1 as the divisor.
	/// With 5 corners and ratio 1 the points land at top, right, bottom, left and top again, so the
	/// 4 triangles cover a full disc; ratio 0.5 covers half of it.
	/// </summary>
	public void SetRatio( float ratio ) {

		if ( null == m_Mesh ) {
			return ;
		}

		Vector3[] verticesArray = m_Mesh.vertices;		// 頂点位置情報

		// 頂点、UV、Colorをセットする.
		for ( int i = 1; i < verticesArray.Length; i++ ) {
			int	vertexno	= i - 1;
			verticesArray[ i ]	= CreateRegularPolygonVertex( m_CornerNum - 1, vertexno, m_Size, ratio );
		}

		// 情報保存.
		m_Mesh.vertices	= verticesArray;

		m_Mesh.RecalculateNormals();
		m_Mesh.RecalculateBounds();
	}

	public void SetVisible( bool sw ) {
		// The renderer is only touched when it exists and the value changes; the flag is stored
		// either way.
		if ( ( sw != m_Visible )&&( null != m_MeshRenderer ) ) {
			m_MeshRenderer.enabled	= sw;			// レンダリングを無効に
		}

		m_Visible	= sw;

		return ;
	}

	public bool IsVisible() {
		return m_Visible;
	}
}
