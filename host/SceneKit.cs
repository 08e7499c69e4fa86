// What the scene builders use to make a scene's objects as the engine would load them from a scene
// file: objects are made under a root that stays inactive while they are filled (so Awake sees the
// fields once the root is activated), private [SerializeField] fields are set through reflection,
// serialized fields get the engine's load defaults (arrays and lists empty, strings empty,
// serializable classes made) and widget references the scene would fill get blank placeholder
// objects. Nothing is drawn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

static class SceneKit
{
	const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

	/// <summary>Types a blank placeholder stands in for when a scene would have filled the field.</summary>
	static readonly Type[] Leaves =
	{
		typeof( GameObject ), typeof( Transform ), typeof( UIWidget ), typeof( UIPanel ), typeof( UIAtlas ), typeof( UIFont ),
		typeof( Collider ), typeof( Renderer ), typeof( Animation ), typeof( UIButtonScale ), typeof( UIButtonMessage ),
		typeof( UITweener ), typeof( UIGrid ), typeof( Camera ), typeof( UIDraggablePanel ), typeof( UIScrollBar ), typeof( UISlider ),
		typeof( AudioSource ), typeof( ParticleSystem ), typeof( Texture ), typeof( Material ), typeof( AnimationClip ),
		typeof( AudioClip ), typeof( Mesh ), typeof( MeshFilter ), typeof( UIDragPanelContents ),
	};

	/// <summary>A scene root, inactive until the builder has filled what is under it and activates it.</summary>
	public static GameObject Root( string name )
	{
		GameObject go = new GameObject( name );
		go.SetActive( false );
		return go;
	}

	public static GameObject Child( GameObject parent, string name )
	{
		GameObject go = new GameObject( name );
		go.transform.parent = parent.transform;
		go.transform.localPosition = Vector3.zero;
		return go;
	}

	/// <summary>A child object holding a component of T (the engine's load defaults set on it).</summary>
	public static T Add<T>( GameObject parent, string name ) where T : Component
	{
		return (T)Add( parent, name, typeof( T ) );
	}

	public static Component Add( GameObject parent, string name, Type type )
	{
		GameObject go = Child( parent, name );
		if( type == typeof( Transform ) )
		{
			return go.transform;
		}
		Component c = go.AddComponent( type );
		if( type.Assembly != typeof( GameObject ).Assembly )
		{
			Defaults( c );
		}
		return c;
	}

	/// <summary>A child button (its collider) whose tap sends the function to the target.</summary>
	public static UIButtonMessage Button( GameObject parent, string name, GameObject target, string function )
	{
		return Button( Child( parent, name ), target, function );
	}

	/// <summary>The object made a button (its collider) whose tap sends the function to the target.</summary>
	public static UIButtonMessage Button( GameObject go, GameObject target, string function )
	{
		UIButtonMessage button = On<UIButtonMessage>( go );
		go.AddComponent<BoxCollider>();
		button.target = target;
		button.functionName = function;
		return button;
	}

	/// <summary>A component of T on the object itself.</summary>
	public static T On<T>( GameObject go ) where T : Component
	{
		T c = go.AddComponent<T>();
		if( typeof( T ).Assembly != typeof( GameObject ).Assembly )
		{
			Defaults( c );
		}
		return c;
	}

	/// <summary>n children named name0, name1... each holding a T.</summary>
	public static T[] Many<T>( GameObject parent, string name, int n ) where T : Component
	{
		T[] list = new T[n];
		for( int i = 0; i < n; i++ )
		{
			list[i] = Add<T>( parent, name + i );
		}
		return list;
	}

	public static GameObject[] Objects( GameObject parent, string name, int n )
	{
		GameObject[] list = new GameObject[n];
		for( int i = 0; i < n; i++ )
		{
			list[i] = Child( parent, name + i );
		}
		return list;
	}

	/// <summary>A blank clip of the length under the name, as an imported animation holds.</summary>
	public static void Clip( Animation anim, string name, float length )
	{
		AnimationClip clip = new AnimationClip();
		clip.name = name;
		clip.length = length;
		anim.AddClip( clip, name );
	}

	/// <summary>An Animation on the object holding blank clips of the names.</summary>
	public static Animation Anim( GameObject go, float length, params string[] clips )
	{
		Animation anim = go.GetComponent<Animation>() ?? go.AddComponent<Animation>();
		foreach( string clip in clips )
		{
			Clip( anim, clip, length );
		}
		return anim;
	}

	/// <summary>The camera the scene looks through, tagged MainCamera, with NGUI's event camera on it.</summary>
	public static Camera MainCamera( GameObject parent )
	{
		GameObject go = Child( parent, "Main Camera" );
		go.tag = "MainCamera";
		Camera cam = go.AddComponent<Camera>();
		go.AddComponent<UICamera>();
		return cam;
	}

	/// <summary>Sets a field by name (private ones too, in the type or its bases).</summary>
	public static void Set( object target, string field, object value )
	{
		FieldInfo f = Find( target.GetType(), field );
		if( f == null )
		{
			throw new ArgumentException( target.GetType().Name + " has no field " + field );
		}
		f.SetValue( target, value );
	}

	/// <summary>Calls a method by name (private ones too) with no arguments.</summary>
	public static object Call( object target, string method )
	{
		for( Type t = target.GetType(); t != null; t = t.BaseType )
		{
			MethodInfo m = t.GetMethod( method, Fields, null, Type.EmptyTypes, null );
			if( m != null )
			{
				return m.Invoke( target, null );
			}
		}
		throw new ArgumentException( target.GetType().Name + " has no method " + method );
	}

	public static T Get<T>( object target, string field )
	{
		FieldInfo f = Find( target.GetType(), field );
		if( f == null )
		{
			throw new ArgumentException( target.GetType().Name + " has no field " + field );
		}
		return (T)f.GetValue( target );
	}

	static FieldInfo Find( Type type, string name )
	{
		for( Type t = type; t != null; t = t.BaseType )
		{
			FieldInfo f = t.GetField( name, Fields );
			if( f != null )
			{
				return f;
			}
		}
		return null;
	}

	/// <summary>
	/// Every null serialized reference of a widget-like type gets a blank placeholder child named
	/// after the field, and so does every one of a game component type (a screen part such as a
	/// message scroll, a header or a placed dialog), whose own fields are filled the same way, two
	/// levels down. Menu screens (UIMenuCtrl) and the fields named in skip are left to the builder.
	/// </summary>
	public static void Fill( Component c, params string[] skip )
	{
		Fill( c, 2, skip );
	}

	static void Fill( Component c, int depth, string[] skip )
	{
		Fill( c, c, depth, skip );
	}

	/// <summary>
	/// Fills the fields of target (the component or a serializable part of it) under the component's
	/// object. Dialog fields stay empty: the game opens those dialogs at run time.
	/// </summary>
	static void Fill( Component c, object target, int depth, string[] skip )
	{
		foreach( FieldInfo f in SerializedFields( target.GetType() ) )
		{
			object value = f.GetValue( target );
			if( Array.IndexOf( skip, f.Name ) >= 0 || f.IsDefined( typeof( HideInInspector ), true ) || typeof( Dialog ).IsAssignableFrom( f.FieldType ) )
			{
				continue;
			}
			if( !ReferenceEquals( value, null ) )
			{
				if( IsPlainSerializable( f.FieldType ) )
				{
					Fill( c, value, depth, skip );
				}
			}
			else if( IsLeaf( f.FieldType ) )
			{
				f.SetValue( target, Placeholder( c.gameObject, f.Name, f.FieldType ) );
			}
			else if( depth > 0 && IsScenePart( f.FieldType ) && !f.FieldType.IsAssignableFrom( c.GetType() ) )
			{
				Component part = Part( c.gameObject, f.Name, f.FieldType );
				Fill( part, depth - 1, new string[0] );
				f.SetValue( target, part );
			}
		}
	}

	/// <summary>
	/// Builders of scene parts whose code takes more than blank fields (a placed dialog's window, a
	/// counter's digit sprites, an object's own Animation): by type, used for the type and those
	/// derived from it.
	/// </summary>
	public static readonly Dictionary<Type, Func<GameObject, string, Type, Component>> Parts = new Dictionary<Type, Func<GameObject, string, Type, Component>>();

	/// <summary>A scene part of the type on a new child: made by its builder in Parts, else plain.</summary>
	public static Component Part( GameObject parent, string name, Type type )
	{
		for( Type t = type; t != null && t != typeof( MonoBehaviour ); t = t.BaseType )
		{
			Func<GameObject, string, Type, Component> make;
			if( Parts.TryGetValue( t, out make ) )
			{
				return make( parent, name, type );
			}
		}
		return Add( parent, name, type );
	}

	public static T Part<T>( GameObject parent, string name ) where T : Component
	{
		return (T)Part( parent, name, typeof( T ) );
	}

	/// <summary>A blank placeholder of the type: an asset, an object, or a child holding the component.</summary>
	public static object Placeholder( GameObject parent, string name, Type type )
	{
		if( type == typeof( GameObject ) )
		{
			return Child( parent, name );
		}
		if( typeof( Component ).IsAssignableFrom( type ) )
		{
			Type made = type;
			if( type == typeof( Collider ) ) made = typeof( BoxCollider );
			else if( type == typeof( Renderer ) ) made = typeof( MeshRenderer );
			else if( type == typeof( UIWidget ) ) made = typeof( UISprite );
			else if( type == typeof( UITweener ) ) made = typeof( TweenAlpha );
			return Part( parent, name, made );
		}
		if( type == typeof( Texture ) || type == typeof( Texture2D ) )
		{
			return new Texture2D( 2, 2 );
		}
		if( type == typeof( Material ) )
		{
			return new Material( Shader.Find( "Unlit/Transparent Colored" ) );
		}
		UnityEngine.Object asset = (UnityEngine.Object)Activator.CreateInstance( type, true );
		asset.name = name;
		return asset;
	}

	/// <summary>A game component a scene would hold in place (not a menu screen).</summary>
	static bool IsScenePart( Type type )
	{
		return typeof( MonoBehaviour ).IsAssignableFrom( type ) && !type.IsAbstract && !type.ContainsGenericParameters
			&& type.Assembly != typeof( GameObject ).Assembly && !typeof( UIMenuCtrl ).IsAssignableFrom( type );
	}

	static bool IsLeaf( Type type )
	{
		foreach( Type t in Leaves )
		{
			if( t.IsAssignableFrom( type ) )
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// What the engine's scene load leaves in serialized fields a scene did not set: arrays and
	/// lists empty, strings empty, serializable classes made (with the same defaults inside).
	/// </summary>
	public static void Defaults( object target )
	{
		Defaults( target, 0 );
	}

	static void Defaults( object target, int depth )
	{
		if( depth > 7 )
		{
			return;
		}
		foreach( FieldInfo f in SerializedFields( target.GetType() ) )
		{
			if( f.FieldType.IsValueType || !ReferenceEquals( f.GetValue( target ), null ) )
			{
				continue;
			}
			Type type = f.FieldType;
			if( type == typeof( string ) )
			{
				f.SetValue( target, string.Empty );
			}
			else if( type.IsArray && type.GetArrayRank() == 1 && Serializable( type.GetElementType() ) )
			{
				f.SetValue( target, Array.CreateInstance( type.GetElementType(), 0 ) );
			}
			else if( type.IsGenericType && type.GetGenericTypeDefinition() == typeof( List<> ) && Serializable( type.GetGenericArguments()[0] ) )
			{
				f.SetValue( target, Activator.CreateInstance( type ) );
			}
			else if( IsPlainSerializable( type ) && type.GetConstructor( BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null ) != null )
			{
				object made = Activator.CreateInstance( type, true );
				Defaults( made, depth + 1 );
				f.SetValue( target, made );
			}
		}
	}

	static bool Serializable( Type type )
	{
		return type.IsPrimitive || type.IsEnum || type == typeof( string ) || typeof( UnityEngine.Object ).IsAssignableFrom( type )
			|| ( type.IsValueType && type.Namespace == "UnityEngine" ) || IsPlainSerializable( type );
	}

	static bool IsPlainSerializable( Type type )
	{
		return type.IsClass && !type.IsAbstract && !type.IsGenericType && type.IsDefined( typeof( SerializableAttribute ), false )
			&& !typeof( UnityEngine.Object ).IsAssignableFrom( type ) && !typeof( Delegate ).IsAssignableFrom( type )
			&& !typeof( IEnumerable ).IsAssignableFrom( type ) && type.Namespace != "System";
	}

	/// <summary>The fields a scene file holds: public or [SerializeField], not static, readonly or [NonSerialized].</summary>
	static IEnumerable<FieldInfo> SerializedFields( Type type )
	{
		for( Type t = type; t != null && t != typeof( MonoBehaviour ) && t != typeof( object ); t = t.BaseType )
		{
			foreach( FieldInfo f in t.GetFields( Fields ) )
			{
				if( f.IsInitOnly || f.IsLiteral || f.IsDefined( typeof( NonSerializedAttribute ), false ) )
				{
					continue;
				}
				if( f.IsPublic || f.IsDefined( typeof( SerializeField ), true ) )
				{
					yield return f;
				}
			}
		}
	}
}
