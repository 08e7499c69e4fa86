// Scene parts whose code takes more than blank fields, as the scenes' prefabs hold them: a placed
// dialog's window, labels and buttons; a counter's first digit sprite and its animation; the
// battle's chain and combo displays with their animations; the login bonus dialog and its icon
// template. SceneKit.Fill and SceneKit.Part use them for fields of these types. Also the resident
// objects (ResidentManager with its login bonus dialog), made before the first scene and kept
// through every scene.
using System;
using UnityEngine;
using Object = UnityEngine.Object;

static partial class Scenes
{
	static void RegisterParts()
	{
		SceneKit.Parts[typeof( Dialog )] = PlacedDialog;
		SceneKit.Parts[typeof( UICounterBasic )] = Counter;
		SceneKit.Parts[typeof( Chain )] = ChainPart;
		SceneKit.Parts[typeof( Combo )] = ComboPart;
		SceneKit.Parts[typeof( UILoginBonusDialog )] = LoginBonusDialog;
		SceneKit.Parts[typeof( LoginBonusIcon )] = LoginBonusIconPart;
	}

	const int PresentTypes = 5;		// LoginBonusIcon.m_PresentType 0..4; its icon slot 5 is the stamp

	/// <summary>
	/// The resident objects, made once before the first scene's objects when none are there yet
	/// (SceneManager.LoadResident then takes them as they are): ResidentManager and the login bonus
	/// dialog that lives with it. ResidentManager makes its screen mask, loading message and
	/// dialog collider itself.
	/// </summary>
	public static void Resident()
	{
		if( Object.FindObjectOfType<ResidentManager>() != null )
		{
			return;
		}
		GameObject root = SceneKit.Root( "ResidentManager" );
		ResidentManager resident = SceneKit.On<ResidentManager>( root );
		resident.m_UILoginBonusDialog = SceneKit.Part<UILoginBonusDialog>( root, "LoginBonusDialog" );
		root.SetActive( true );
	}

	/// <summary>
	/// The login bonus dialog: its open and close animations, the day icon template in a grid, one
	/// detail icon per present type, the scroll panel, the monthly and continuity titles.
	/// </summary>
	static Component LoginBonusDialog( GameObject parent, string name, Type type )
	{
		UILoginBonusDialog dialog = (UILoginBonusDialog)SceneKit.Add( parent, name, type );
		GameObject go = dialog.gameObject;
		SceneKit.Anim( go, AnimLength, "dialog_open", "dialog_close" );
		UIDraggablePanel scroll = SceneKit.Add<UIDraggablePanel>( go, "DraggablePanel" );
		scroll.gameObject.AddComponent<UIPanel>();
		SceneKit.Set( dialog, "m_DraggablePanel", scroll );
		UIGrid grid = SceneKit.Add<UIGrid>( scroll.gameObject, "Grid" );
		SceneKit.Set( dialog, "m_OriginalButton", SceneKit.Part<LoginBonusIcon>( grid.gameObject, "DayIcon" ) );
		SceneKit.Set( dialog, "m_DetailIconArray", SceneKit.Many<UISprite>( go, "DetailIcon", PresentTypes ) );
		SceneKit.Fill( dialog );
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

	static Dialog PlacedDialog( GameObject parent, string name )
	{
		return (Dialog)PlacedDialog( parent, name, typeof( Dialog ) );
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
