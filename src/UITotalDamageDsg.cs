/*
 * Shows a running damage total as digit sprites. The raw total is first multiplied by a shared
 * static inflation factor, then cut down in steps of ten thousand, with a unit sprite shown beside
 * the digits. AddCounter keeps the unscaled sum in m_CounterOriginal. CalculationFigure writes the
 * converted figure into Counter, creates or hides digit sprites to match the digit count, and
 * places, scales and colours the unit sprite. Show, Hide and alpha changes reach the unit sprite
 * only after CalculationFigure has shown a unit; Init clears that flag.
 */
using UnityEngine;

/// <summary>
/// ダメージ表示制御
/// </summary>
public class UITotalDamageDsg : UITotalDamageBase
{
	/********************************
	  定数定義
	 ********************************/
	private const float NUM_SIZE_W = 40.0f ;	// 数字サイズ[横]
	private const float NUM_SIZE_H = 47.0f ;	// 数字サイズ[縦]

	/********************************
	  メンバ変数
	 ********************************/
	[SerializeField] private UISprite		m_NumberUnit = null;		// 単位"万","億","兆"の表示
	/// <summary>
	/// Unscaled running total; Counter is overwritten with the display value, so AddCounter
	/// restores from this before adding.
	/// </summary>
	private int								m_CounterOriginal = 0;		// 元Counter値
	private bool							m_EnableNumUnit = false;
	/// <summary>
	/// Unit table index from the last conversion; when above zero, SetColor uses the unit's fixed
	/// colour instead of the passed one.
	/// </summary>
	private int								m_NumUnitIndex = 1;			// UNIT表示切り替え用
	/// <summary>
	/// Multiplier shared by every instance and applied to each total before unit conversion;
	/// SetInflationScale replaces it.
	/// </summary>
	private static int						s_InflationScale = 1000;

	/// <summary>
	/// Indexed by unit index; entry 0 means no unit, and SetupNumUnitSprite hides the sprite for it
	/// instead of reading this null.
	/// </summary>
	public static readonly string[] NUM_UNIT_SPRITES = new string[]{
		null,
		"damage_man",
		"damage_oku",
		"damage_tyou"
	};

	private static readonly Color[] NUM_UNIT_COLOR = new Color[]{
		new Color(255/255.0f, 255/255.0f, 255/255.0f),
		new Color(255/255.0f, 129/255.0f, 129/255.0f),
		new Color(255/255.0f, 188/255.0f, 108/255.0f),
		new Color(255/255.0f, 215/255.0f, 168/255.0f)
	};

	/// <summary>
	/// Per-unit {x, y} multipliers for the unit sprite; units above 0 reduce height to 45 of the
	/// 47-pixel digit height.
	/// </summary>
	private static readonly float[][] NUM_UNIT_SCALE = new float[][]{
		new float[]{ 1.0f, 1.0f },
		new float[]{ 1.0f, 45.0f / NUM_SIZE_H },
		new float[]{ 1.0f, 45.0f / NUM_SIZE_H },
		new float[]{ 1.0f, 45.0f / NUM_SIZE_H }

	};

	/// <summary>
	/// Local position the unit sprite is reset to before its world position is captured as the
	/// animation base.
	/// </summary>
	private static readonly Vector3 BASE_LOCAL_POS = new Vector3( 0.0f, -0.535f, 0.0f );

	public static void SetInflationScale( int scale = 1 )
	{
		s_InflationScale = scale;
	}


	public static int inflationScale
	{
		get{ return s_InflationScale; }
	}

	public static float[] GetNumUnitScale( int numUnitId )
	{
		return NUM_UNIT_SCALE[numUnitId];
	}
	
	/**
	 * Damage桁数カウント
	 */
	public static int CalcFigureNum( long value )
	{
		long calcTmp = value;
		int figure = 0;
		// Counts decimal digits by repeated division, e.g. 12345 gives 5; zero runs no iterations
		// and is forced to 1.
		while( calcTmp != 0 ) {
			calcTmp /= 10;
			figure++;
		}
		if( figure == 0 ) {
			figure = 1;
		}
		return figure;
	}

	/**
	 * 負荷軽減対応済みDamage値計算
	 */
	public static void ConvertDamageByInflation( int damage, out int convertedDamage, out int unitIndex )
	{
		unitIndex = 0;
		// Widened to long so the product of two ints cannot overflow. Example: damage 123456 with
		// scale 1000 gives 123,456,000; the loop gives 12,345 and then 1, so unitIndex is 2 and
		// convertedDamage is 1.
		long value =  (long)damage * (long)UITotalDamageDsg.s_InflationScale;
		int count = CalcFigureNum( value );
		long dispDamageTmp = value;
		//1万以上
		// The unit stops at the table's last entry ("兆"), so unitIndex stays a valid index into
		// the unit sprite, colour and scale tables.
		while( value >= 10000 && unitIndex < NUM_UNIT_SPRITES.Length - 1 ) {
			value /= 10000;
			dispDamageTmp = value;
			unitIndex++;
		}
		// The cast to int holds: the loop leaves a value below ten thousand, or, stopped at the last
		// unit, the value divided by 10^12, and even int.MaxValue squared divided so fits an int.
		convertedDamage = (int)dispDamageTmp;
	}

	/**
	 * 表示Damage単位数字スプライトと表示をセットアップ
	 */
	public static void SetupNumUnitSprite( ref UISprite sprt, int unitIndex )
	{
		if( sprt != null ) {
			// Index 0 hides both the object and the component; otherwise the unit's sprite is set
			// and sized to its own pixels before UpdateUnitSprite rescales it.
			if( unitIndex > 0 ) {
				sprt.gameObject.SetActive(true);
				sprt.enabled = true;
				sprt.spriteName = UITotalDamageDsg.NUM_UNIT_SPRITES[unitIndex];
				sprt.MakePixelPerfect();
			} else {
				sprt.gameObject.SetActive(false);
				sprt.enabled = false;
			}
		}
	}


	/**
	 * 初期化
	 */
	public override void Init()
	{
		base.Init();
		m_CounterOriginal = 0;
		// Keeps Show, Hide and alpha changes off the unit sprite until a unit is actually
		// displayed.
		m_EnableNumUnit = false;
		//1Top Scale X:0.8 -> X:1.0 対応
		SetNumberOffset( -1.0f );
	}

	/** 
	 *  表示数字計算
	 */
	public override void CalculationFigure()
	{
		//-------------------------------------
		//数字を単位ごとに分解し、桁数を取得する
		//-------------------------------------
		int convLastUnit = 0;
		// The converted figure goes straight into Counter, so the digit count below is taken from
		// the display value.
		UITotalDamageDsg.ConvertDamageByInflation( m_CounterOriginal, out Counter, out convLastUnit );		
		m_NumUnitIndex = convLastUnit;

		//桁数を調べる
		int count = 0 ;
		count = CalcFigureNum();

		// New digit prefabs are created at this object's world position and rotation, then
		// SetColor colours all digits and the unit at once.
		if(Sprites.Count < count){

			//現在の数字のTransformを取得
			Transform parent_trans = this.transform ;

			//回転等を含めたTransformを取得
			Vector3 current_transform_position = parent_trans.position ;
			Quaternion current_transform_rotation = parent_trans.rotation ;

			//表示数より少ない数ならば増やす
			for( int i = Sprites.Count ; i < count; i++){

				//数字用Prefabを、スクリプトがアタッチされた現在の数字の位置と角度で生成する
				//NOTE.InstantiateだとScaleも激変するので変更
				GameObject SpriteObject = InstantiateNumberPrefab( current_transform_position, current_transform_rotation );
				
				//数字用Prefabに、ダメージ表示用のスクリプトがアタッチされているのでChildListに格納する
				NumberAnimation.Add( SpriteObject.GetComponent<UINumberAnimationBase>() ) ;

			}
			//色はここで一括して流しておく
			SetColor( GlobalDefines.Damagecolor );
		} else {
			//表示数よりも桁数が少ないなら消す
			for( int i = count; i < Sprites.Count; i++ ){
				// Surplus digits stay allocated but hidden, so a later larger total can reuse
				// them.
				Sprites[i].enabled = false ;
				Sprites[i].gameObject.SetActive( false );
			}
		}

		//表示桁数分は表示させる
		for( int i = 0;i < count; i++){
			GameObject obj = Sprites[i].gameObject ;
			if( !obj.activeSelf ) obj.SetActive( true );
		}

		//Unit表示
		if( m_NumberUnit != null ) {
			SetupNumUnitSprite( ref m_NumberUnit, convLastUnit );
			// The flag stays set through later calls with no unit until Init clears it.
			if( convLastUnit > 0 ) {
				UpdateUnitSprite(convLastUnit);
				m_EnableNumUnit = true;
			}
		}
	}

	
	
	/**
	 * 数字アニメーション開始
	 */
	public override void StartNumberAnimation()
	{
		base.StartNumberAnimation();
		UINumberAnimationBase numberBase = m_NumberUnit != null ? m_NumberUnit.GetComponent<UINumberAnimationBase>() : null;
		if( numberBase != null ) {
			numberBase.transform.localPosition = BASE_LOCAL_POS;
			Vector3 pos = numberBase.transform.position;
			numberBase.SetBasePosition( pos );
			//単位にアニメーションをさせる
			numberBase.StartAnimation( this.Figure * 0.05f ) ;
		}
	}

	private void UpdateUnitSprite( int unitIndex )
	{
		// Moves the unit to the first digit's local position, shifted right by SpriteWidth times
		// the x factor. It also multiplies that digit's scale by the table entry; unit 2 on scale
		// (1,1) gives (1, about 0.957).
		if( m_NumberUnit != null && Sprites.Count > 0 ) {
			Transform trans = Sprites[0].transform;
			Vector3 pos = trans.localPosition;
			Vector3 scl = trans.localScale;
			float[] size = GetNumUnitScale(unitIndex);
			pos.x += SpriteWidth*size[0];
			m_NumberUnit.transform.localPosition = pos;
			scl.x *= size[0];
			scl.y *= size[1];
			m_NumberUnit.transform.localScale = scl;
			//1Top Scale X:0.8 -> X:1.0 対応
			SetNumberOffset( -1.0f*size[0] );
		}
	}
	
	
	/**
	 * カウント値加算
	 */
	public override void AddCounter( int count )
	{
		// The sum is applied to the unscaled total and saved back, never to the converted display
		// value.
		Counter = m_CounterOriginal;
		base.AddCounter( count );
		m_CounterOriginal = Counter;
	}
	
	
	protected override void SetAlphaToAllSprites( float alpha )
	{
		base.SetAlphaToAllSprites( alpha );
		if( m_EnableNumUnit && m_NumberUnit != null ) {
			Color c = m_NumberUnit.color;
			c.a = alpha;
			m_NumberUnit.color = c;
		}
	}

	/* 表示切り替え */
	public override void Show()
	{
		base.Show();
		if( m_EnableNumUnit && m_NumberUnit != null ) {
			m_NumberUnit.enabled = true;
		}
	}

	/* 非表示切り替え */
	public override void Hide()
	{
		base.Hide();
		if( m_EnableNumUnit && m_NumberUnit != null ) {
			m_NumberUnit.enabled = false;
		}
	}

	/* 色変え */
	public override void SetColor( Color color )
	{
		base.SetColor( color );

		if( m_NumberUnit != null ) {
			// A unit index above 0 takes its fixed table colour regardless of the argument.
			if( m_NumUnitIndex > 0 ) {
				m_NumberUnit.color = NUM_UNIT_COLOR[m_NumUnitIndex];
			} else {
				m_NumberUnit.color = color;
			}
		}
	}

}
