// The "YorishiroTree" scene: SceneYorishiroTree with its UI, tree and chibi managers, the star box,
// the places the chibi lords stand on (children of the chibi position root), the UI's buttons, and
// the field that turns the sky, the tree's models, and the camera back from the tree. The chibi and
// fruit prefabs are left to the managers, which make plain ones.
using UnityEngine;

static partial class Scenes
{
	const int ChibiPlaces = 8;
	const float ChibiPlaceRadius = 2f;		// every place inside the tree camera's view
	const int TreeModels = 5;		// one per level of the stand-in's SPIRITS_TREE rows
	static readonly Vector3 TreeCameraPlace = new Vector3( 0f, 2f, -12f );	// back from the tree, looking at it
	const int IgnoreRaycastLayer = 2;	// the engine's layer that a raycast skips

	static void BuildTree()
	{
		GameObject root = SceneKit.Root( "YorishiroTree" );
		SceneKit.MainCamera( root ).transform.position = TreeCameraPlace;

		SceneYorishiroTree scene = SceneKit.Add<SceneYorishiroTree>( root, "SceneYorishiroTree" );

		// The chibi places, in a ring round the tree.
		GameObject places = SceneKit.Child( scene.gameObject, "ChibiPosRoot" );
		for( int i = 0; i < ChibiPlaces; i++ )
		{
			float angle = i * Mathf.PI * 2f / ChibiPlaces;
			SceneKit.Child( places, "ChibiPos" + i ).transform.localPosition =
				new Vector3( Mathf.Cos( angle ) * ChibiPlaceRadius, 0f, Mathf.Sin( angle ) * ChibiPlaceRadius );
		}
		SceneKit.Set( scene, "m_ChibiPosRoot", places );

		// Star box, skies, camera animation, touch effect, and the UI, tree and chibi managers.
		SceneKit.Fill( scene );

		// The UI's buttons: the level-up and add buttons (shown by the UI when they can be used) and
		// the return to the menu, each sending its OnTouch_ handler to the UI; on the layer the tree's
		// touch ray skips, so they stand in front of no spirit or grave.
		YorishiroTreeUIManager ui = SceneKit.Get<YorishiroTreeUIManager>( scene, "m_UIManager" );
		foreach( UIButtonMessage button in new[]
		{
			SceneKit.Button( SceneKit.Get<GameObject>( ui, "m_LevelupButton" ), ui.gameObject, "OnTouch_UIButtonLevelup" ),
			SceneKit.Button( SceneKit.Get<GameObject>( ui, "m_AddButton" ), ui.gameObject, "OnTouch_UIButtonAddChibishiro" ),
			SceneKit.Button( ui.gameObject, "ToRTDButton", ui.gameObject, "OnTouch_UIButtonToRTD" ),
		} )
		{
			button.gameObject.layer = IgnoreRaycastLayer;
		}

		// The tree's blank models, one per level, which TreeManager swaps on a level-up.
		TreeManager tree = SceneKit.Get<TreeManager>( scene, "m_TreeManager" );
		SceneKit.Set( tree, "m_TreeModels", SceneKit.Objects( tree.gameObject, "TreeModel", TreeModels ) );

		YTFieldManager field = SceneKit.Add<YTFieldManager>( root, "YTFieldManager" );
		SceneKit.Fill( field );

		root.SetActive( true );
	}
}
