/*
 * Shows a book built from a body sprite and a symbol sprite chosen from unit master data, and
 * plays or stops particle effects on it by index. SetUnitData builds each sprite name from a
 * prefix plus a suffix picked by category or style, and tints the symbol by attribute. Awake
 * disables the component, so its empty Update does not run.
 */
using UnityEngine;

public class BookObj : MonoBehaviour
{
	[SerializeField] protected UISprite				m_Body;
	[SerializeField] protected UISprite				m_Symbol;
	[SerializeField] protected ParticleSystem[]		m_ParticleEffects;

	/// <summary>
	/// Tint per attribute, indexed by attribute minus one; entry 0 is also the fallback tint.
	/// </summary>
	private readonly Color[]						mc_AttrColor	=
	{
		new Color( 1.000f, 1.000f, 1.000f, 1.0f ),		//無
		new Color( 1.000f, 0.564f, 0.564f, 1.0f ),		//炎
		new Color( 0.568f, 0.780f, 1.000f, 1.0f ),		//水
		new Color( 1.000f, 0.930f, 0.000f, 1.0f ),		//雷
		new Color( 0.788f, 0.564f, 1.000f, 1.0f ),		//闇		
	};



	protected virtual void Awake()
	{
		enabled = false;
	}

	protected virtual void Start()
	{
	}

	protected virtual void Update()
	{
	}

	public virtual void SetUnitData( MasterDataRTD.UnitMaster data )
	{
		string body = "book_";
		string attr	= "book_class_";

		// With no data the body uses suffix 05, the symbol wz and the first tint.
		if( data == null )
		{
			m_Body.spriteName	= body + "05";
			m_Symbol.spriteName	= attr + "wz";
			m_Symbol.color		= mc_AttrColor[0];
		}
		else 
		{
			switch( data.category )
			{
				case 1:	body += "01";	break;//青
				case 2:	body += "02";	break;//赤
				case 3:	body += "03";	break;//初期
				case 4:	body += "04";	break;//朱
				case 5:	body += "05";	break;//退色
				case 6:	body += "06";	break;//金
				// Unknown categories use the same body as category 3.
				default:body += "03";	break;
			}
			m_Body.spriteName = body;

			switch( data.style )
			{
				case 1:	attr	+= "kn";	break;
				case 2:	attr	+= "la";	break;
				case 3:	attr	+= "ar";	break;
				case 4:	attr	+= "wz";	break;
				default:attr	+= "kn";	break;
			}
			m_Symbol.spriteName = attr;
			// Example: attribute 3 gives index 2, the third tint; attribute 0 or 6 falls outside
			// the table and gets index 0.
			int attrNo = data.attribute - 1; if (0<=attrNo && attrNo<mc_AttrColor.Length ) m_Symbol.color = mc_AttrColor[attrNo];
			else									m_Symbol.color = mc_AttrColor[0];
		}
	}

	public bool isVisible
	{
		get { return m_Body.enabled; }
		// Setting shows or hides both sprites together, while the getter reads only the body.
		set { m_Body.enabled = m_Symbol.enabled = value; }
	}

	public bool PlayEffect( int index )
	{
		if( m_ParticleEffects == null ) return false;
		if( m_ParticleEffects.Length <= index ) return false;
		m_ParticleEffects[index].Play();
		return true;
	}

	public void StopEffect( int index )
	{
		if( m_ParticleEffects == null ) return;
		if( m_ParticleEffects.Length <= index ) return;
		m_ParticleEffects[index].Stop();
		// Clear also removes particles already emitted, so the effect vanishes at once.
		m_ParticleEffects[index].Clear();
	}

	public void StopEffectAll()
	{
		int len = (m_ParticleEffects != null) ? m_ParticleEffects.Length : 0;
		for( int i=0; i<len; ++i )
		{
			m_ParticleEffects[i].Stop();
			m_ParticleEffects[i].Clear();
		}
	}
}
