using UnityEngine;

/// <summary>
/// The DvG panel that stands on the map in place of an enemy's model: it sits where its enemy
/// stands and shows the enemy's icon.
/// </summary>
public class EnemySymbolObject : MonoBehaviour
{
	[SerializeField]
	private UISprite	m_Icon	= null;

	public void SetupByEnemy( Enemy enemy )
	{
		if( enemy == null ) {
			return;
		}
		if( m_Icon != null && enemy.m_EnemyData != null ) {
			m_Icon.spriteName = enemy.m_EnemyData.IconName;
		}
		SetPositionByEnemy( enemy );
	}

	public void SetPositionByEnemy( Enemy enemy )
	{
		if( enemy == null ) {
			return;
		}
		transform.position = enemy.transform.position;
	}
}
