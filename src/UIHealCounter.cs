using UnityEngine;

/// <summary>The "+N" shown where the party heals; it counts up, fades out and removes itself.</summary>
public class UIHealCounter : UICounterBasic
{
	public void Init( int heal )
	{
		Init();
		AddCount( heal );
	}

	protected override void Update()
	{
		base.Update();
		if( m_TempCount == m_CurCount && m_Color_Cur.a <= 0.0f )
		{
			Destroy( gameObject );
		}
	}
}
