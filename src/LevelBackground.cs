/*
 * Drives a level's background layers. Each frame the whole object follows the level panel's centre
 * offset, folded to within one AlignSize of its start. Nested ScrollBgSetting_2D sets move rows of
 * meshes or their UVs, recycle meshes that leave the span, and fade vertex alpha by a cosine or a
 * random on/off pulse. Awake must run first: it caches the start position, initialises every
 * scroll set and collects the Animation components that the storm boss effects play. On the storm
 * map, boss cells and boss battles trigger darkening and flash clips, and a boss start cell hides
 * the last tree and ground renderers.
 */
using UnityEngine;
using System.Collections.Generic;


/// <summary>
/// レベル演出の背景BGと木を動かす場所
/// </summary>
public class LevelBackground : MonoBehaviour
{
	/// <summary>
	/// One row of background meshes that scrolls as a unit. Init must be called before Update,
	/// which the owning component does in Awake.
	/// </summary>
	[System.Serializable]
	[SerializeField]
	public class ScrollBgSetting_2D
	{
		//メッシュが持つUVをスクロールさせるか否か
		public bool mb_ScrollUV = false;
		/// <summary>
		/// Kept ordered from leftmost (index 0) to rightmost. CheckRepeatX rotates it whenever a
		/// mesh is recycled, so an index is not tied to one mesh.
		/// </summary>
		public List<MeshFilter> m_BgMeshList = null;
		/// <summary>
		/// Spacing used for the first mesh, which has no left neighbour to measure from.
		/// </summary>
		public float m_BgWidth = 0.0f;
		/// <summary>
		/// Per-slot spacing, filled by Init. CheckRepeatX reads the entry at m_TopIndex.
		/// </summary>
		private float[] m_BgWidthArray = null;
		public float m_ScrollSpeed = 0.0f;
		/// <summary>
		/// Local x threshold. When scrolling left, the first mesh is recycled once its x drops
		/// below this; when scrolling right, the last mesh is recycled once its x exceeds it.
		/// </summary>
		public float m_ScrollOffset = 0.0f;
		/// <summary>
		/// Added once per Update, not scaled by frame time. x drives recycling in CheckRepeatX and
		/// y and z drive wrapping in CheckRepeat; in UV mode x and y are subtracted from every UV.
		/// </summary>
		public Vector3 m_ScrollSpeedVec = Vector3.zero;
		/// <summary>
		/// World-space span for y and z wrapping. Only components 1 and 2 are read.
		/// </summary>
		public Vector3 m_ScrollBoundMax = Vector3.zero;
		public Vector3 m_ScrollBoundMin = Vector3.zero;
		/// <summary>
		/// Per-mesh bounds of the shared mesh multiplied by the transform's lossy scale, cached by
		/// Init.
		/// </summary>
		private Vector3[] m_meshBoundMax = null;
		private Vector3[] m_meshBoundMin = null;
		/// <summary>
		/// Selects the m_BgWidthArray slot that supplies the spacing for the next recycle. It wraps
		/// around the list count in both directions.
		/// </summary>
		private int m_TopIndex = 0;
		[SerializeField]
		private AlphaCos m_CosParam = new AlphaCos();

		//アルファ値処理の種類
		public enum E_ALPHA_TYPE
		{
			NONE,		//なし(有効値が1.0なので略式)
			COS_WAVE,	//余弦
			IMPULSE,	//インパルス

			MAX,
		};
		public E_ALPHA_TYPE m_AlphaType = E_ALPHA_TYPE.NONE;

		[SerializeField]
		private AlphaImpulse m_ImpulseParam = new AlphaImpulse();
		
		/// <summary>
		/// Alpha written to every vertex this frame. It starts at 0 and keeps its last value when
		/// the cosine cycle is zero or negative.
		/// </summary>
		private float m_AlphaVale = 0.0f;

		/// <summary>
		/// One colour buffer per mesh, sized to its vertex count and reused every frame. Only alpha
		/// is ever written; the other channels keep the zeros they are allocated with.
		/// </summary>
		private Color[][] m_vert_color = null;	

		/// <summary>
		/// Caches spacing and bounds only in position mode and only while they are empty, so a
		/// second call keeps the earlier values. Example: meshes at local x 0, 12 and 24 with
		/// m_BgWidth 12 give spacings 12, 12, 12. Colour buffers are rebuilt on every call.
		/// </summary>
		public void Init()
		{
			if( !mb_ScrollUV )
			{
				int bg_value = m_BgMeshList.Count;
				if( m_BgWidthArray == null || m_BgWidthArray.Length == 0 )
				{
					m_BgWidthArray = new float[bg_value];
					m_BgWidthArray[0] = m_BgWidth;
					for( int i = 1; i < bg_value; ++i )
					{
						m_BgWidthArray[i] = m_BgMeshList[i].transform.localPosition.x - m_BgMeshList[i-1].transform.localPosition.x;
					}
				}

				if( m_meshBoundMax == null || m_meshBoundMax.Length == 0 
				   || m_meshBoundMin == null || m_meshBoundMin.Length == 0 )
				{
					m_meshBoundMax = new Vector3[bg_value];
					m_meshBoundMin = new Vector3[bg_value];

					for( int i = 0; i < bg_value; ++i )
					{
						m_meshBoundMax[i] = new Vector3();
						m_meshBoundMin[i] = new Vector3();
						// Bounds come from the shared mesh, so later per-instance edits made
						// through mesh do not change them.
						Mesh sharedMesh = m_BgMeshList[i].sharedMesh;
						Transform tf = m_BgMeshList[i].transform;
						m_meshBoundMax[i].x = sharedMesh.bounds.max.x * tf.lossyScale.x;
						m_meshBoundMin[i].x = sharedMesh.bounds.min.x * tf.lossyScale.x;
						m_meshBoundMax[i].y = sharedMesh.bounds.max.y * tf.lossyScale.y;
						m_meshBoundMin[i].y = sharedMesh.bounds.min.y * tf.lossyScale.y;
						m_meshBoundMax[i].z = sharedMesh.bounds.max.z * tf.lossyScale.z;
						m_meshBoundMin[i].z = sharedMesh.bounds.min.z * tf.lossyScale.z;
					}
				}
			}
			
			m_vert_color = null;
			if(    m_AlphaType != E_ALPHA_TYPE.NONE
			    && m_BgMeshList != null && m_BgMeshList.Count > 0 )
			{
				m_vert_color = new Color[m_BgMeshList.Count][];
				for( int i = 0; i < m_BgMeshList.Count; ++i ){
					// Reading mesh gives this filter its own mesh instance, which Update and
					// Scroll then modify.
					m_vert_color[i] = new Color[m_BgMeshList[i].mesh.vertexCount];
				}
			}
		}
		
		/// <summary>
		/// Order matters. Alpha is computed once for all meshes, and every mesh moves before
		/// CheckRepeatX recycles at most one of them. Y/z wrapping runs after the list may have
		/// been reordered.
		/// </summary>
		public void Update()
		{
			if( m_BgMeshList != null ) 
			{
				AlphaInit();
				for( int i = 0; i < m_BgMeshList.Count; ++i )
				{
					if( m_BgMeshList[i] == null ){
						continue;
					}
					Scroll( m_BgMeshList[i] );
					
					if( m_AlphaType != E_ALPHA_TYPE.NONE && m_vert_color != null )
					{
						Color[] vert_color = m_vert_color[i];
						for( int j = 0; j < vert_color.Length; ++j ){
							vert_color[j].a = m_AlphaVale;
						}
						// Assigning colors uploads the whole buffer to the mesh each frame.
						m_BgMeshList[i].mesh.colors = vert_color;
					}
				}
				
				CheckRepeatX();
				for( int i = 0; i < m_BgMeshList.Count; ++i )
				{
					if( m_BgMeshList[i] == null ){
						continue;
					}
					CheckRepeatYZ(i);
				}
			}
		}
		
		/// <summary>
		/// In UV mode the UVs are read back and shifted on every call, so the offset keeps
		/// accumulating. Otherwise the local position moves by the speed vector.
		/// </summary>
		private void Scroll( MeshFilter meshFilter )
		{
			if( mb_ScrollUV )
			{
				Vector2[] uv_array = new Vector2[meshFilter.mesh.vertexCount];
				for( int i = 0; i < uv_array.Length; ++i )
				{
					uv_array[i] = meshFilter.mesh.uv[i];
					uv_array[i].x -= m_ScrollSpeedVec.x;
					uv_array[i].y -= m_ScrollSpeedVec.y;
				}
				meshFilter.mesh.uv = uv_array;
			}
			else
			{
				Vector3 posVec = meshFilter.transform.localPosition;
				posVec += m_ScrollSpeedVec;
				meshFilter.transform.localPosition = posVec;
			}
		}
		
		/// <summary>
		/// Recycles at most one mesh per call. Example, scrolling left with spacings of 10 and
		/// offset 0: meshes at -1, 9, 19 become 9, 19, 29, with the first jumping to 19 + 10 and
		/// moving to the list end. A zero x speed takes the leftward branch.
		/// </summary>
		private void CheckRepeatX()
		{
			MeshFilter topObj = m_BgMeshList[0];
			MeshFilter lastObj = m_BgMeshList[m_BgMeshList.Count - 1];

			if( !mb_ScrollUV )
			{
				//--< x軸方向のスクロール判定 >--
				if( m_ScrollSpeedVec.x <= 0 )
				{
					if( topObj != null )
					{
						Vector3 topPos = topObj.transform.localPosition;
						//スクロールオフセットよりマイナス側に移動してきたものを後方へもっていく
						if( topPos.x < m_ScrollOffset )
						{
							Vector3 lastPos = lastObj.transform.localPosition;
							topPos.x = lastPos.x;
							topPos.x += m_BgWidthArray[m_TopIndex];
							topObj.transform.localPosition = topPos;

							//移動(topからの移動)完了
							SortScrollObj(true);
							m_TopIndex++;
							if( m_TopIndex == m_BgMeshList.Count ){
								m_TopIndex = 0;
							}
						}
					}
				}
				//---<<< ここまで >>>---


				//--< +x軸方向のスクロール判定 >--
				else if( m_ScrollSpeedVec.x > 0 )
				{
					if( lastObj != null )
					{
						Vector3 lastPos = lastObj.transform.localPosition;
						//スクロールオフセットよりプラス側に移動してきたものを前方へもっていく
						if( lastPos.x > m_ScrollOffset )
						{
							// The last mesh is placed one spacing left of the first mesh and moved
							// to the front of the list.
							lastPos.x = topObj.transform.localPosition.x;
							lastPos.x -= m_BgWidthArray[m_TopIndex];
							lastObj.transform.localPosition = lastPos;

							//移動(lastからの移動)完了
							SortScrollObj(false);
							m_TopIndex--;
							if( m_TopIndex < 0 ){
								m_TopIndex = m_BgMeshList.Count-1;
							}
						}
					}
				}
				//---<<< ここまで >>>---
			}
		}

		/// <summary>
		/// Rotates the mesh list one step and the colour buffers the same way. This keeps each
		/// buffer paired with the mesh whose vertex count it was sized for.
		/// </summary>
		private void SortScrollObj( bool topToLast )
		{
			if( topToLast )
			{
				MeshFilter firstTF = m_BgMeshList[0];
				m_BgMeshList.Remove( firstTF );
				m_BgMeshList.Add( firstTF );
				//Swap.
				if( m_vert_color != null && m_vert_color.Length > 1 )
				{
					int max = m_vert_color.Length;
					Color[] firstCL = m_vert_color[0];
					for( int i = 0; i < max-1; ++i ){
						m_vert_color[i] = m_vert_color[i+1];
					}
					m_vert_color[max-1] = firstCL;
				}
			}
			else
			{
				MeshFilter lastTF = m_BgMeshList[m_BgMeshList.Count-1];
				m_BgMeshList.Remove( lastTF );
				m_BgMeshList.Insert( 0, lastTF );
				//Swap.
				if( m_vert_color != null && m_vert_color.Length > 1 )
				{
					int max = m_vert_color.Length;
					Color[] lastCL = m_vert_color[max-1];
					for( int i = max-1; i > 0; --i ){
						m_vert_color[i] = m_vert_color[i-1];
					}
					m_vert_color[0] = lastCL;
				}
			}
		}
		
		/// <summary>
		/// Checks axes 1 and 2 (y and z) of the mesh now at meshIdx, using the bounds Init cached
		/// for that slot.
		/// </summary>
		private void CheckRepeatYZ( int meshIdx )
		{	
			if( !mb_ScrollUV )
			{
				//--< y,z軸方向のスクロール判定 >--
				MeshFilter topObj = m_BgMeshList[meshIdx];
				float boundMax = 0.0f;
				float boundMin = 0.0f;
				for( int i = 1; i <= 2; ++i ){
					boundMax = m_meshBoundMax[meshIdx][i];
					boundMin = m_meshBoundMin[meshIdx][i];
					CheckRepeat( topObj.transform, i, boundMax, boundMin );
				}
				//---<<< ここまで >>>---
			}
		}

		/// <summary>
		/// Works in world position. With positive speed, once the mesh's lower edge reaches the
		/// upper bound, the mesh jumps back by the span plus its own size, so its upper edge lands
		/// on the lower bound. Example: bounds 0..10, mesh extent -1..1, position 11 gives 11 - 1 =
		/// 10 and length 10 + 2 = 12, so the new position is -1. Negative speed mirrors this; zero
		/// speed does nothing.
		/// </summary>
		private void CheckRepeat( Transform tf, int axisIdx, float boundMax, float boundMin )
		{
			if( m_ScrollSpeedVec[axisIdx] > 0 )
			{
				Vector3 pos = tf.position;
				if( pos[axisIdx] + boundMin >= m_ScrollBoundMax[axisIdx] )
				{
					float length = (m_ScrollBoundMax[axisIdx] - m_ScrollBoundMin[axisIdx]) + (boundMax - boundMin);
					pos[axisIdx] -= length;
				}
				tf.position = pos;
			}
			else if( m_ScrollSpeedVec[axisIdx] < 0 )
			{
				Vector3 pos = tf.position;
				if( pos[axisIdx] + boundMax <= m_ScrollBoundMin[axisIdx] )
				{
					float length = (m_ScrollBoundMax[axisIdx] - m_ScrollBoundMin[axisIdx]) + (boundMax - boundMin);
					pos[axisIdx] += length;
				}
				tf.position = pos;
			}
		}
		
		/// <summary>
		/// Shifts every mesh's local x, in position mode only. The owning component passes
		/// -AlignSize.x whenever its root moves right.
		/// </summary>
		public void AddScroll( float length )
		{
			if( !mb_ScrollUV ){
				if( m_BgMeshList != null && m_BgMeshList.Count > 0 ){
					for( int i = 0; i < m_BgMeshList.Count; ++i ){
						if( m_BgMeshList[i] != null )
						{
							Vector3 pos = m_BgMeshList[i].transform.localPosition;
							pos.x += length;
							m_BgMeshList[i].transform.localPosition = pos;
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Called each Update before any mesh is touched. NONE leaves the alpha unchanged.
		/// </summary>
		private void AlphaInit()
		{
			switch( m_AlphaType )
			{
			case E_ALPHA_TYPE.COS_WAVE:
				if( m_CosParam.m_AlphaCycleSec > 0.0f )
				{
					// |cos| repeats every 180 degrees, so advancing 180 * deltaTime /
					// m_AlphaCycleSec degrees completes one fade every m_AlphaCycleSec seconds.
					// Example: a 2 s cycle and a 0.5 s frame add 45 degrees.
					float aChangeVale = Time.deltaTime * 180.0f;
					m_CosParam.m_AlphaDegree += (aChangeVale/m_CosParam.m_AlphaCycleSec);
					float alphaRad = m_CosParam.m_AlphaDegree * Mathf.Deg2Rad;
					
					m_AlphaVale = Mathf.Cos( alphaRad );
					m_AlphaVale = Mathf.Abs( m_AlphaVale );
					
					// Clamped to the AlphaCos limits, whose getters keep those limits inside 0..1.
					if( m_AlphaVale > m_CosParam.alphaMax ){
						m_AlphaVale = m_CosParam.alphaMax;
					}
					else if( m_AlphaVale < m_CosParam.alphaMin ){
						m_AlphaVale = m_CosParam.alphaMin;
					}
				}
				break;
			
			case E_ALPHA_TYPE.IMPULSE:
				// The phase machine advances before it is read, so the alpha reflects this frame's
				// phase.
				m_ImpulseParam.Update();
				if( m_ImpulseParam.m_CurPhase == AlphaImpulse.E_PHASE.VIEW ){
					m_AlphaVale = m_ImpulseParam.alphaMax;
				}
				else{
					m_AlphaVale = m_ImpulseParam.alphaMin;
				}
				break;
			}
		}
	}

	/// <summary>
	/// Local position captured in Awake before children are shifted. Update rebuilds the position
	/// from it every frame.
	/// </summary>
	private Vector3 homePosition;
	[SerializeField]
	private float m_FarBgSpeed_X = 0.0f;
	private float m_LoacalOffset = 0.0f;
	
	[SerializeField]
	private MeshRenderer[] m_TreeMesh;
	[SerializeField]
	private MeshRenderer[] m_GroundMesh;
	
	//背景Bgメッシュ達
	[SerializeField]
	private MeshRenderer[] m_FarBgMeshs = null;
	[SerializeField]
	private MeshRenderer[] m_MidBgMeshs = null;
	[SerializeField]
	private MeshRenderer[] m_UnderBgMeshs = null;

	// ストーム用効果(エフェクト)の有無
	[SerializeField]
	private ParticleSystem[] m_MapEffect = null;
	[SerializeField]
	private float m_EffectTimer = 0.0f;
	[SerializeField]
	private float m_EffectSpan_MIN = 3.0f;
	[SerializeField]
	private float m_EffectSpan_MAX = 5.0f;

	/// <summary>
	/// Parallel to the matching mesh arrays. An entry is null where the mesh is null or has no
	/// Animation.
	/// </summary>
	private Animation[] m_FarBgAnims = null;
	private Animation[] m_MidBgAnims = null;
	private Animation[] m_UnderBgAnims = null;


	[SerializeField]
	private ScrollBgSetting_2D[] m_ScrollBg = null;

	/// <summary>
	/// Only x is read. It is the wrap length for both offsets and the amount each scroll set is
	/// pushed back.
	/// </summary>
	public Vector3 AlignSize = new Vector3( 1.0f, 1.0f, 1.0f );

	public float ScrollScale = 1.0f;
	
	private Vector3 m_Offset;
	private Vector3 m_Position;

	/// <summary>
	/// Set once a boss start cell has hidden the last tree and ground renderers. After that, every
	/// rightward move also hides index 1.
	/// </summary>
	private bool m_Test = false;
	/// <summary>
	/// Root x from the previous Update, compared to detect rightward movement.
	/// </summary>
	private float m_PrePos_X = 0.0f;

	/// <summary>
	/// GetComponentsInChildren includes this object, so the root is shifted too. Update then
	/// restores the root from the position stored just before the shift.
	/// </summary>
	void Awake()
	{
		homePosition = transform.localPosition;
		m_Offset = Vector3.zero;
		m_Position = Vector3.zero;
		m_EffectTimer = 0.0f;	//<! スタート時は即時

		Transform[] fgs = gameObject.transform.GetComponentsInChildren<Transform>();
		///-フォアグラウンドの回り込み対策です。
		for(int i = 0 ; i < fgs.Length; i++)
		{
			Vector3 v = fgs[i].localPosition;
			v.x += -0.25f;
			fgs[i].localPosition = v;
		}

		// Scroll sets are initialised after the shift, so their cached positions already include
		// it.
		if (m_ScrollBg != null)
		{
			for (int i = 0, n = m_ScrollBg.Length; i < n; ++i) {
				m_ScrollBg[i].Init();
			}
		}

		int max_size = 0;
		if( m_FarBgMeshs != null )
		{
			max_size = m_FarBgMeshs.Length;
			m_FarBgAnims = new Animation[max_size];
			for( int i = 0; i < max_size; ++i ){
				if( m_FarBgMeshs[i] == null ){
					continue;
				}
				m_FarBgAnims[i] = m_FarBgMeshs[i].GetComponent< Animation >();
			}
		}
		
		if( m_MidBgMeshs != null )
		{
			max_size = m_MidBgMeshs.Length;
			m_MidBgAnims = new Animation[max_size];
			for( int i = 0; i < max_size; ++i ){
				if( m_MidBgMeshs[i] == null ){
					continue;
				}
				m_MidBgAnims[i] = m_MidBgMeshs[i].GetComponent< Animation >();
			}
		}
		
		if( m_UnderBgMeshs != null )
		{
			max_size = m_UnderBgMeshs.Length;
			m_UnderBgAnims = new Animation[max_size];
			for( int i = 0; i < max_size; ++i ){
				if( m_UnderBgMeshs[i] == null ){
					continue;
				}
				m_UnderBgAnims[i] = m_UnderBgMeshs[i].GetComponent< Animation >();
			}
		}
	}
	
	void OnDestroy()
	{	
		Util.Release( ref m_FarBgAnims );
		Util.Release( ref m_MidBgAnims );
		Util.Release( ref m_UnderBgAnims );
	}

	/// <summary>
	/// Plays anim_name on every cached Animation that has a clip of that name. The loops use the
	/// mesh arrays' lengths, so all three mesh arrays must be assigned and Awake must have run.
	/// </summary>
	private void PlayAnim_StormBoss( string anim_name )
	{
		int length;
		length = m_FarBgMeshs.Length;
		for( int i = 0; i < length; ++i )
		{
			if( m_FarBgAnims[i] != null && m_FarBgAnims[i].GetClip( anim_name ) != null )
			{
				m_FarBgAnims[i].Play( anim_name );
			}
		}
		length = m_MidBgMeshs.Length;
		for( int i = 0; i < length; ++i )
		{
			if( m_MidBgAnims[i] != null && m_MidBgAnims[i].GetClip( anim_name ) != null )
			{
				m_MidBgAnims[i].Play( anim_name );
			}
		}
		length = m_UnderBgMeshs.Length;
		for( int i = 0; i < length; ++i )
		{
			if( m_UnderBgAnims[i] != null && m_UnderBgAnims[i].GetClip( anim_name ) != null )
			{
				m_UnderBgAnims[i].Play( anim_name );
			}
		}
	}

	/// <summary>
	/// The timer starts at 0, so the first call only decrements it and the next call fires. After
	/// firing, the timer is reset to a random value between the span limits.
	/// </summary>
	private void PlayEffect_StormBoss()
	{
		// 初期化時は、エフェクトは出力させない
		if( m_EffectTimer < 0.0f )
		{
			if(    m_MapEffect != null
				&& m_MapEffect.Length > 0 )
			{
				// Integer Random.Range excludes its upper bound, so the index stays inside the
				// array.
				int effect_index = UnityEngine.Random.Range( 0, m_MapEffect.Length );
				if( m_MapEffect[effect_index] != null )
				{
					m_MapEffect[effect_index].Play();
				}
			}
			PlayAnim_StormBoss( "BG_Flash01" );
			PlayAnim_StormBoss( "BG_Flash02" );

			// Float Random.Range includes both limits.
			m_EffectTimer = UnityEngine.Random.Range( m_EffectSpan_MIN, m_EffectSpan_MAX );
		}
		else // エフェクトの出現の考察
		{
			m_EffectTimer -= Time.deltaTime;
		}

	}
	
	/// <summary>
	/// Example with AlignSize.x 1 and m_FarBgSpeed_X 0.3: the local offset runs 0.3, 0.6, 0.9, 1.2
	/// and then wraps to 0.2.
	/// </summary>
	void Update()
	{
		if (m_ScrollBg != null)
		{
			for (int i = 0, n = m_ScrollBg.Length; i < n; ++i) {
				m_ScrollBg[i].Update();
			}
		}
		
		m_Offset   = Singleton<LevelPanelManager>.Instance.GetCenterOffset() * ScrollScale;
		m_Position = homePosition;
		m_LoacalOffset += m_FarBgSpeed_X;
		m_Offset.x += m_LoacalOffset;
		if (Mathf.Abs(m_LoacalOffset) > AlignSize.x )
		{
			if (m_FarBgSpeed_X > 0.0f)
			{
				m_LoacalOffset -= (AlignSize.x);
			}
			else
			{
				m_LoacalOffset += (AlignSize.x);
			}
		}
        
		// C# % keeps the sign of the dividend, so -2.5 folds to -0.5. The root therefore stays
		// within one AlignSize.x of home.
		if( Mathf.Abs( m_Offset.x ) > AlignSize.x ){
			m_Offset.x = m_Offset.x % AlignSize.x;
		}
        
		m_Position.x += m_Offset.x;
		m_Position.y += m_Offset.y;
		transform.localPosition = m_Position;

		// Any frame in which the root's x rose, whether from panel movement or a wrap, pushes
		// every scroll set left by AlignSize.x.
		if( m_PrePos_X < m_Position.x )
		{
			if( m_ScrollBg != null )
			{
				for (int i = 0, n = m_ScrollBg.Length; i < n; ++i) {
					m_ScrollBg[i].AddScroll( -AlignSize.x );
				}
			}
		}

		// 木を表示するか否かの処理
		LevelCell cell = Singleton<LevelCellManager>.Instance.CurrentLevelCell;

		//マップカスタマイズ！
		if( LevelResources.GetMapType() == LevelResources.MapTable.E_MAP_TYPE.STORM )
		{
			// --< ストーム_ボスと接触時の演出 >--
			if( (cell.CellData.Attribute & LevelCellData.AttributeType.AttributeTypeBossStart) != 0 )
			{
				// Requested on every frame spent on a boss start cell.
				PlayAnim_StormBoss( "BG_toDark01" );
				PlayAnim_StormBoss( "BG_toDark02" );
			}
			if(AppSingleton<GameStatusManager.StatusManager>.Instance.CurrentGameState == GameStatusManager.GameState.GameStateBattle)
			{
				// Only a boss encounter advances the flash timer; at other times the timer stays
				// where it is.
				Enemy enemy = Singleton<EnemyManager>.Instance.GetEncountEnemy();
				if( enemy != null && enemy.IsBoss )
				{
					PlayEffect_StormBoss();
				}
			}
			// ---<<< ここまで >>>---
		}
		// ---<<< ここまで >>>---

		if(m_TreeMesh.Length > 0) {
			if(m_PrePos_X < m_Position.x && m_Test == true) {
				if(m_TreeMesh.Length > 1) {
					m_TreeMesh[1].enabled = false;
				}
				if(m_GroundMesh.Length > 1) {
					m_GroundMesh[1].enabled = false;
				}
			}
			
			cell = Singleton<LevelCellManager>.Instance.CurrentLevelCell;
			if( ( (cell.CellData.Attribute & LevelCellData.AttributeType.AttributeTypeBossStart) != 0 ) && LevelResources.m_CliffResource != null )
			{
				// Hides index Length - 1 of both arrays, so m_GroundMesh must be non-empty
				// whenever m_TreeMesh is.
				int m = m_TreeMesh.Length - 1;
				m_TreeMesh[m].enabled = false;
				
				int g = m_GroundMesh.Length - 1;
				m_GroundMesh[g].enabled = false;

				m_Test = true;
			}
		}
		//---<<< ここまで >>>---

		m_PrePos_X = m_Position.x;
	}

	/// <summary>
	/// Cosine fade parameters. Each getter writes its clamped limit back into the serialized field,
	/// so an out-of-range limit is corrected on first read. Only the floor of the lower limit and
	/// the ceiling of the upper limit are checked.
	/// </summary>
	[System.Serializable]
	public class AlphaCos
	{	
		//振幅の最小値 & 最大値
		[SerializeField]private Vector2 m_AlphaLimit = new Vector2( 0.0f, 1.0f );	
		
		//余弦の度計算の際に利用
		[HideInInspector]public float m_AlphaDegree = 0.0f;
		//余弦の位相計算の際に利用
		[HideInInspector]public float m_AlphaCycleRad = 0.0f;
		//周期
		public float m_AlphaCycleSec = 1.0f;

		public float alphaMin
		{
			get
			{
				if( m_AlphaLimit.x < 0.0f ){
					m_AlphaLimit.x = 0.0f;
				}
				return m_AlphaLimit.x;
			}
		}
		
		public float alphaMax
		{
			get
			{
				if( m_AlphaLimit.y > 1.0f ){
					m_AlphaLimit.y = 1.0f;
				}
				return m_AlphaLimit.y;
			}
		}
	}

	/// <summary>
	/// Cycles through WAIT, VIEW and COOL, each phase lasting a time drawn from its Vector2 range.
	/// Timers start at zero and Init first runs when COOL ends, so the first pass spends one frame
	/// in each phase.
	/// </summary>
	[System.Serializable]
	public class AlphaImpulse
	{
		public enum E_PHASE
		{
			WAIT	= 0,	//ウエイト
			VIEW	= 1,	//見える
			COOL	= 2,	//元に戻るまで
			
			MAX,	
		}
		public E_PHASE m_CurPhase = E_PHASE.WAIT;
		[SerializeField]
		private Vector2 m_AlphaLimit = new Vector2( 0.0f, 1.0f );
		//位相移行の確率
		public Vector2 m_WaitTimeRand	= new Vector2( 1.0f, 1.0f );
		public Vector2 m_ViewTimeRand	= new Vector2( 1.0f, 1.0f );
		public Vector2 m_CoolTimeRand	= new Vector2( 1.0f, 1.0f );
		
		//インパルス用タイマ
		private float m_PassedTime	= 0.0f;
		private float m_CurWaitTime	= 0.0f;
		private float m_CurViewTime	= 0.0f;
		private float m_CurCoolTime	= 0.0f;

		public float alphaMin
		{
			get
			{	return m_AlphaLimit.x;
			}
		}
		
		public float alphaMax
		{
			get
			{	return m_AlphaLimit.y;
			}
		}
		
		public AlphaImpulse()
		{}
		
		/// <summary>
		/// Re-rolls all three durations. A range with equal ends, like the default 1..1, gives a
		/// fixed length.
		/// </summary>
		public void Init()
		{
			m_CurWaitTime	= UnityEngine.Random.Range( m_WaitTimeRand.x	, m_WaitTimeRand.y	);
			m_CurViewTime	= UnityEngine.Random.Range( m_ViewTimeRand.x	, m_ViewTimeRand.y	);
			m_CurCoolTime	= UnityEngine.Random.Range( m_CoolTimeRand.x	, m_CoolTimeRand.y	);
		}
		
		public void Update()
		{
			switch( m_CurPhase )
			{
			case E_PHASE.WAIT:
				m_CurWaitTime -= Time.deltaTime;
				if( m_CurWaitTime < 0.0f ){
					m_CurPhase = E_PHASE.VIEW;
				}
				break;
			
			case E_PHASE.VIEW:
				m_CurViewTime -= Time.deltaTime;
				if( m_CurViewTime < 0.0f ){
					m_CurPhase = E_PHASE.COOL;
				}
				break;
			
			case E_PHASE.COOL:
				m_CurCoolTime -= Time.deltaTime;
				if( m_CurCoolTime < 0.0f ){
					// Durations are re-rolled before the next WAIT, so each cycle can differ.
					Init();
					m_CurPhase = E_PHASE.WAIT;
				}
				break;
			}
		}
	}
}
