// Scene parts whose code takes more than blank fields, as the scenes' prefabs hold them: a placed
// dialog's window, labels and buttons; a counter's first digit sprite and its animation; the
// battle's chain and combo displays with their animations; the login bonus dialog (its OK) and its
// icon template; the login's news window (its close); a map event's icon; the maps' field, area and
// move icons and the field map's multiplayer area icon. SceneKit.Fill and SceneKit.Part use them
// for fields of these types. Also the scene manager object that makes the resident objects, and the
// resident login bonus dialog's parts.
using System;
using UnityEngine;
using Object = UnityEngine.Object;

static partial class Scenes
{
	static void RegisterParts()
	{
		SceneKit.Parts[typeof( Dialog )] = PlacedDialog;
		SceneKit.Parts[typeof( UICounterBasic )] = Counter;
		SceneKit.Parts[typeof( MultiNumber )] = RankNumber;
		SceneKit.Parts[typeof( Chain )] = ChainPart;
		SceneKit.Parts[typeof( Combo )] = ComboPart;
		SceneKit.Parts[typeof( UILoginBonusDialog )] = LoginBonusDialog;
		SceneKit.Parts[typeof( LoginBonusIcon )] = LoginBonusIconPart;
		SceneKit.Parts[typeof( UIMapEventIcon )] = MapEventIconPart;
		SceneKit.Parts[typeof( UIFieldMap )] = FieldMapPart;
		SceneKit.Parts[typeof( UIMapIcon )] = MapIconPart;
		SceneKit.Parts[typeof( UIAreaIcon )] = MapIconPart;
		SceneKit.Parts[typeof( TitleInfo )] = TitleInfoPart;
	}

	/// <summary>The login's news window: its close button, whose tap goes to OnClose; hidden until opened.</summary>
	static Component TitleInfoPart( GameObject parent, string name, Type type )
	{
		Component info = SceneKit.Add( parent, name, type );
		SceneKit.Button( info.gameObject, "CloseButton", info.gameObject, "OnClose" );
		info.gameObject.SetActive( false );
		return info;
	}

	/// <summary>
	/// The field map, whose multiplayer area icon template is a multiplayer area's icon, kept
	/// inactive as the template the map copies.
	/// </summary>
	static Component FieldMapPart( GameObject parent, string name, Type type )
	{
		UIFieldMap map = (UIFieldMap)SceneKit.Add( parent, name, type );
		map.m_MultiAreaIconTemplate = MultiAreaIcon( map.gameObject, "m_MultiAreaIconTemplate" );
		map.m_MultiAreaIconTemplate.gameObject.SetActive( false );
		SceneKit.Fill( map );
		return map;
	}

	/// <summary>A field's, area's or move icon: its collider; kept inactive, as the template the map copies.</summary>
	static Component MapIconPart( GameObject parent, string name, Type type )
	{
		Component icon = SceneKit.Add( parent, name, type );
		icon.gameObject.AddComponent<BoxCollider>();
		icon.gameObject.SetActive( false );
		return icon;
	}

	/// <summary>
	/// A multiplayer area's icon: its collider, an icon (with its sprite) for each difficulty (10, 20,
	/// 30), the glow sprite with its alpha tween; its name, rest time and particles blank.
	/// </summary>
	static UIMultiAreaIcon MultiAreaIcon( GameObject parent, string name )
	{
		UIMultiAreaIcon icon = SceneKit.Add<UIMultiAreaIcon>( parent, name );
		icon.gameObject.AddComponent<BoxCollider>();
		GameObject[] difficulty = SceneKit.Objects( icon.gameObject, "Difficulty", 3 );
		foreach( GameObject d in difficulty )
		{
			SceneKit.Add<UISprite>( d, "Icon" );
		}
		SceneKit.Set( icon, "m_DifficultyIcons", difficulty );
		UISprite light = SceneKit.Add<UISprite>( icon.gameObject, "LightEffect" );
		light.gameObject.AddComponent<TweenAlpha>();
		SceneKit.Set( icon, "m_LightEffect", light );
		SceneKit.Fill( icon );
		return icon;
	}

	/// <summary>
	/// A map event's icon: its collider, the sprite its colour goes to and its in, loop, touch and out
	/// clips; its in, touch and out effects play once; kept inactive, as the template the field map
	/// copies.
	/// </summary>
	static Component MapEventIconPart( GameObject parent, string name, Type type )
	{
		UIMapEventIcon icon = (UIMapEventIcon)SceneKit.Add( parent, name, type );
		icon.gameObject.AddComponent<BoxCollider>();
		SceneKit.Set( icon, "m_ColorChangeSprite", new[] { SceneKit.Add<UISprite>( icon.gameObject, "Icon" ) } );
		Animation anim = SceneKit.Anim( icon.gameObject, AnimLength, "icon_in", "icon_loop", "icon_touch", "icon_out" );
		foreach( string clip in new[] { "In", "Loop", "Touch", "Out" } )
		{
			SceneKit.Set( icon, "m_Anim" + clip, anim.GetClip( "icon_" + clip.ToLower() ) );
		}
		SceneKit.Fill( icon );
		foreach( string effect in new[] { "In", "Touch", "Out" } )
		{
			SceneKit.Get<ParticleSystem>( icon, "m_Effect" + effect ).loop = false;
		}
		icon.gameObject.SetActive( false );
		return icon;
	}

	const int PresentTypes = 5;		// LoginBonusIcon.m_PresentType 0..4; its icon slot 5 is the stamp

	/// <summary>
	/// The object that moves the game from scene to scene, as the TITLE scene holds it (it is kept
	/// through every scene, so a TITLE loaded again finds it there). Its LoadResident makes the
	/// resident objects: Installer calls it when there are none yet, and the start calls it itself
	/// when it begins at another scene.
	/// </summary>
	public static ApplicationRTD.SceneManager SceneManagerObject()
	{
		ApplicationRTD.SceneManager manager = Object.FindObjectOfType<ApplicationRTD.SceneManager>();
		if( manager != null )
		{
			return manager;
		}
		GameObject root = SceneKit.Root( "SceneManager" );
		manager = SceneKit.On<ApplicationRTD.SceneManager>( root );
		root.SetActive( true );
		return manager;
	}

	/// <summary>
	/// The resident objects' scene parts, once SceneManager.LoadResident has made them: the login
	/// bonus dialog that lives with ResidentManager, as the resident prefab holds it. ResidentManager
	/// makes a blank one on waking (and its screen mask, loading message and dialog collider); that
	/// one is replaced by the filled dialog. Nothing is done before LoadResident or once filled; the
	/// start calls this after each frame, so the dialog is filled in the frame Installer loads the
	/// resident objects.
	/// </summary>
	public static void FillResident()
	{
		ResidentManager resident = Singleton<ResidentManager>.Instance;
		if( resident == null || ( resident.m_UILoginBonusDialog != null
			&& SceneKit.Get<UIDraggablePanel>( resident.m_UILoginBonusDialog, "m_DraggablePanel" ) != null ) )
		{
			return;
		}
		if( resident.m_UILoginBonusDialog != null )
		{
			Object.DestroyImmediate( resident.m_UILoginBonusDialog.gameObject );
		}
		// Made under an inactive holder, then woken with its fields filled.
		GameObject holder = SceneKit.Child( resident.gameObject, "LoginBonus" );
		holder.SetActive( false );
		resident.m_UILoginBonusDialog = SceneKit.Part<UILoginBonusDialog>( holder, "LoginBonusDialog" );
		holder.SetActive( true );
		Debug.Log( "host: resident login bonus dialog filled" );
	}

	/// <summary>
	/// The login bonus dialog: its open and close animations, its OK button (its tap goes to
	/// ClickOK), the day icon template in a grid, one detail icon per present type, the scroll panel,
	/// the monthly and continuity titles; hidden until opened.
	/// </summary>
	static Component LoginBonusDialog( GameObject parent, string name, Type type )
	{
		UILoginBonusDialog dialog = (UILoginBonusDialog)SceneKit.Add( parent, name, type );
		GameObject go = dialog.gameObject;
		SceneKit.Anim( go, AnimLength, "dialog_open", "dialog_close" );
		SceneKit.Button( go, "Button_OK", go, "ClickOK" );
		go.AddComponent<UIPanel>();
		UIDraggablePanel scroll = SceneKit.Add<UIDraggablePanel>( go, "DraggablePanel" );
		scroll.gameObject.AddComponent<UIPanel>();
		SceneKit.Set( dialog, "m_DraggablePanel", scroll );
		UIGrid grid = SceneKit.Add<UIGrid>( scroll.gameObject, "Grid" );
		SceneKit.Set( dialog, "m_OriginalButton", SceneKit.Part<LoginBonusIcon>( grid.gameObject, "DayIcon" ) );
		SceneKit.Set( dialog, "m_DetailIconArray", SceneKit.Many<UISprite>( go, "DetailIcon", PresentTypes ) );
		SceneKit.Fill( dialog );
		go.SetActive( false );
		return dialog;
	}

	/// <summary>A day of the login bonus: background, day label, one icon per present type and the stamp (with its animation).</summary>
	static Component LoginBonusIconPart( GameObject parent, string name, Type type )
	{
		LoginBonusIcon icon = (LoginBonusIcon)SceneKit.Add( parent, name, type );
		icon.m_IconArray = SceneKit.Many<UISprite>( icon.gameObject, "Icon", PresentTypes + 1 );
		SceneKit.Anim( icon.m_IconArray[PresentTypes].gameObject, AnimLength, "Stump_in" );
		SceneKit.Fill( icon );
		return icon;
	}

	/// <summary>
	/// A dialog placed in a scene, with its window, labels and buttons already there (as the
	/// scene's dialog holds them): the dialog's own widget set-up is run before it wakes.
	/// </summary>
	static Component PlacedDialog( GameObject parent, string name, Type type )
	{
		Component dialog = SceneKit.Add( parent, name, type );
		SceneKit.Call( dialog, "Setup" );
		return dialog;
	}

	/// <summary>
	/// A placed dialog holding only its first buttons, as many as given (the first Ok, the second
	/// Cancel), labelled with the game's texts for them.
	/// </summary>
	static Dialog PlacedDialog( GameObject parent, string name, int buttons )
	{
		Dialog dialog = SceneKit.Add<Dialog>( parent, name );
		SceneKit.Set( dialog, "m_ButtonCount", buttons );
		SceneKit.Call( dialog, "Setup" );
		UILabel[] labels = SceneKit.Get<UILabel[]>( dialog, "m_ButtonLabels" );
		labels[0].text = GameText.Get( "BTN_OK" );
		labels[1].text = GameText.Get( "BTN_CANCEL" );
		return dialog;
	}

	/// <summary>
	/// A shop's product row template on the object: its labels, backgrounds, normal and sale parts
	/// and its "Button" child, whose tap sends PushButton to the shop.
	/// </summary>
	static BtnShopProduct ProductRow( GameObject row, GameObject shop )
	{
		BtnShopProduct product = SceneKit.On<BtnShopProduct>( row );
		SceneKit.Fill( product );
		foreach( string part in new[] { "m_Normal_UI", "m_Sale_UI" } )
		{
			object setting = SceneKit.Get<object>( product, part );
			SceneKit.Set( setting, "m_Atlas", SceneKit.Placeholder( row, part + "_Atlas", typeof( UIAtlas ) ) );
			SceneKit.Set( setting, "m_SpriteStar", SceneKit.Placeholder( row, part + "_Star", typeof( UISprite ) ) );
		}
		SceneKit.Button( row, "Button", shop, "PushButton" );
		return product;
	}

	/// <summary>A number shown in digit sprites: the first digit (the others are copied from it) and the pop-in animation.</summary>
	static Component Counter( GameObject parent, string name, Type type )
	{
		Component counter = SceneKit.Add( parent, name, type );
		UIAlignedSprite digit = SceneKit.Add<UIAlignedSprite>( counter.gameObject, "Digit0" );
		SceneKit.Set( counter, "m_RootSprite", digit );
		SceneKit.Get<System.Collections.Generic.List<UIAlignedSprite>>( counter, "m_ListSprite" ).Add( digit );
		SceneKit.Set( counter, "m_AnimGet", new Animation[] { SceneKit.Anim( counter.gameObject, AnimLength, "get" ) } );
		return counter;
	}

	const int RankDigits = 3;

	/// <summary>A rank shown in digit sprites, the ones digit first.</summary>
	static Component RankNumber( GameObject parent, string name, Type type )
	{
		MultiNumber number = (MultiNumber)SceneKit.Add( parent, name, type );
		number.sprites = SceneKit.Many<UIAlignedSprite>( number.gameObject, "Digit", RankDigits );
		SceneKit.Fill( number );
		return number;
	}

	/// <summary>The chain display: its number and soul sprites and the in, attack and out animations.</summary>
	static Component ChainPart( GameObject parent, string name, Type type )
	{
		Component chain = SceneKit.Add( parent, name, type );
		SceneKit.Anim( chain.gameObject, AnimLength, "chain_in", "chain_atk", "chain_out" );
		return chain;
	}

	/// <summary>The combo display: two digit sprites, each with its count-up animations, and the in and out animations.</summary>
	static Component ComboPart( GameObject parent, string name, Type type )
	{
		Combo combo = (Combo)SceneKit.Add( parent, name, type );
		SceneKit.Anim( combo.gameObject, AnimLength, "combo_in", "combo_out" );
		combo.m_NumberSprite = SceneKit.Many<UIAlignedSprite>( combo.gameObject, "Number", 2 );
		foreach( UIAlignedSprite digit in combo.m_NumberSprite )
		{
			SceneKit.Anim( digit.gameObject, AnimLength, "combo_countup01", "combo_countup02", "combo_countup03", "combo_countup04" );
		}
		return combo;
	}
}
