using System.Collections;
using System.Collections.Generic;
using LitJson;

using CommunicationRTD;
using MasterDataRTD;

/// <summary>
/// ComManager's requests of the Yorishiro tree scene. Each sends the arguments the scene left in
/// YorishiroTreeData and puts the tree the server answers (level, fruit, spirits, and the spirit
/// added or converted) back into it.
/// </summary>
public partial class ComManager
{
	/// <summary>Reads the player's tree from the server (also when leaving the scene).</summary>
	public IEnumerator LoginYorishiroTree()
	{
		return Sequence( PHP.ADRS_TREE_LOGIN, () => {
			m_DelayDialogText = GameText.Get( "LD_CHECK" );
			m_ReqJson = JsonMapper.ToJson( new RequestYorishiroTree( RetryCount, m_Token ) );
		} );
	}

	/// <summary>Sends the fruit picked since the last harvest (YorishiroTreeData.m_GetFruitList).</summary>
	public IEnumerator GetNuts()
	{
		YorishiroTreeData data = YorishiroTreeData.GetInstance();
		SpiritsPutNuts[] nuts = data.m_GetFruitList.ToArray();
		return Sequence( PHP.ADRS_TREE_GET_NUTS, () => {
			m_DelayDialogText = GameText.Get( "LD_UPDATE" );
			RequestYorishiroTree req = new RequestYorishiroTree( RetryCount, m_Token );
			req.get_nuts = nuts;
			m_ReqJson = JsonMapper.ToJson( req );
		} );
	}

	public IEnumerator LevelupTree()
	{
		return Sequence( PHP.ADRS_TREE_LEVELUP, () => {
			m_DelayDialogText = GameText.Get( "LD_UPDATE" );
			m_ReqJson = JsonMapper.ToJson( new RequestYorishiroTree( RetryCount, m_Token ) );
		} );
	}

	/// <summary>Adds the spirit YorishiroTreeData.m_AddSpiritsIDRequest names.</summary>
	public IEnumerator AddSpirits()
	{
		uint addID = YorishiroTreeData.GetInstance().m_AddSpiritsIDRequest;
		return Sequence( PHP.ADRS_TREE_ADD_SPIRITS, () => {
			m_DelayDialogText = GameText.Get( "LD_UPDATE" );
			RequestYorishiroTree req = new RequestYorishiroTree( RetryCount, m_Token );
			req.spirits_add_id = addID;
			m_ReqJson = JsonMapper.ToJson( req );
		} );
	}

	/// <summary>Converts YorishiroTreeData.m_ConvertRequestSpirits to m_ConvertRequestUnitID.</summary>
	public IEnumerator ConvertSpirits()
	{
		YorishiroTreeData data = YorishiroTreeData.GetInstance();
		ulong instanceID = data.m_ConvertRequestSpirits == null ? 0 : data.m_ConvertRequestSpirits.instance_id;
		uint unitID = data.m_ConvertRequestUnitID;
		return Sequence( PHP.ADRS_TREE_CONVERT_SPIRITS, () => {
			m_DelayDialogText = GameText.Get( "LD_UPDATE" );
			RequestYorishiroTree req = new RequestYorishiroTree( RetryCount, m_Token );
			req.instance_id = instanceID;
			req.unit_id = unitID;
			m_ReqJson = JsonMapper.ToJson( req );
		} );
	}

	/// <summary>Tells a spirit what to do (m_CommandSpiritsInsntanceID, m_CommandID).</summary>
	public IEnumerator SpiritsCommand()
	{
		YorishiroTreeData data = YorishiroTreeData.GetInstance();
		ulong instanceID = data.m_CommandSpiritsInsntanceID;
		uint actionID = data.m_CommandID;
		return Sequence( PHP.ADRS_TREE_SPIRITS_COMMAND, () => {
			m_DelayDialogText = GameText.Get( "LD_UPDATE" );
			RequestYorishiroTree req = new RequestYorishiroTree( RetryCount, m_Token );
			req.instance_id = instanceID;
			req.action_id = actionID;
			m_ReqJson = JsonMapper.ToJson( req );
		} );
	}

	/// <summary>Dismisses the spirit m_DeadSpiritsInsntanceID.</summary>
	public IEnumerator SpiritsDead()
	{
		ulong instanceID = YorishiroTreeData.GetInstance().m_DeadSpiritsInsntanceID;
		return Sequence( PHP.ADRS_TREE_SPIRITS_DEAD, () => {
			m_DelayDialogText = GameText.Get( "LD_UPDATE" );
			RequestYorishiroTree req = new RequestYorishiroTree( RetryCount, m_Token );
			req.instance_id = instanceID;
			m_ReqJson = JsonMapper.ToJson( req );
		} );
	}

	/// <summary>
	/// The tree as the server answered it; a harvest answer also empties the picked list, and so does
	/// a login's (picks a refused harvest left went with the title).
	/// </summary>
	private static void ApplyYorishiroTree( ResponseYorishiroTree.Result result )
	{
		YorishiroTreeData data = YorishiroTreeData.GetInstance();
		data.m_TreeLevel = result.tree_level;
		data.m_TreeExp = result.tree_exp;
		data.m_NutsQueueIndex = result.nuts_queue_index;

		data.m_PutNuts.Clear();
		if( result.put_nuts != null ){
			data.m_PutNuts.AddRange( result.put_nuts );
		}
		data.m_HaveNuts.Clear();
		for( int i = 0; result.have_nuts != null && i < result.have_nuts.Length; ++i ){
			data.SetHaveFruit( result.have_nuts[i].nuts_id, result.have_nuts[i].num );
		}
		data.m_Spirits.Clear();
		if( result.spirits != null ){
			data.m_Spirits.AddRange( result.spirits );
		}

		if( m_CurrentPHP == PHP.ADRS_TREE_GET_NUTS || m_CurrentPHP == PHP.ADRS_TREE_LOGIN ){
			data.ClearGetFruitList();
		}
		else if( m_CurrentPHP == PHP.ADRS_TREE_ADD_SPIRITS ){
			data.m_AddSpiritsInstanceID = result.add_spirits_instance_id;
		}
		else if( m_CurrentPHP == PHP.ADRS_TREE_CONVERT_SPIRITS ){
			data.m_ConvertResultUnitID = result.convert_unit_id;
		}
	}
}
