using UnityEngine;

/// <summary>
/// A party unit's model in the quest scene: its battle data, its motions (played through the
/// AnimationController on the "move" child), its attack and delete effects, the glow of units
/// whose class the selected panels call, its jumps into and out of the party in multiplay, and
/// how visible it is near the top of the screen.
/// </summary>
public class Character : MonoBehaviour
{
	/// <summary>
	/// Motion clip names, indexed by E_AnimationName.
	/// </summary>
	public static readonly string[] AnimationName = new string[] { "idle" };

	private const string ANIM_JOIN_PARTY	= "jump_in";
	private const string ANIM_LEAVE_PARTY	= "jump_out";
	private const string MOTION_FOLDER		= "Unit/";
	// 画面上端からこの割合の範囲で薄くなる
	private const float POS_ALPHA_FADE_START	= 0.85f;
	// 選択パネル対象ユニットの明滅(1秒あたりの位相, 明るさの振れ幅)
	private const float BRIGHTNESS_SPEED	= 6.0f;
	private const float BRIGHTNESS_AMP		= 0.5f;

	private static float s_BrightnessPhase = 0.0f;

	private enum JumpState
	{
		None,
		Join,
		Leave,
	}

	public CharacterData	CharaData;
	public int				multiActorId;		// マルチプレイで操作しているプレイヤー

	public ParticleSystem	m_AttackEffect_1;
	public ParticleSystem	m_AttackEffect_2;
	public ParticleSystem	m_DeleteEffect_01;
	public ParticleSystem	m_DeleteEffect_02;
	public ParticleSystem	m_DeleteEffect_03;

	private AnimationController	m_AnimeControl;
	private Color				m_AttackColor = Color.white;
	private float				m_PosAlpha = 1.0f;
	private JumpState			m_JumpState = JumpState.None;

	public AnimationController AnimeControl
	{
		get
		{
			if (m_AnimeControl == null)
			{
				FindAnimeControl();
			}
			return m_AnimeControl;
		}
	}

	/// <summary>
	/// Colour of the unit's attack (its attribute's); the attack effects take it as their start
	/// colour.
	/// </summary>
	public Color AttackColor
	{
		get { return m_AttackColor; }
		set
		{
			m_AttackColor = value;
			if (m_AttackEffect_1 != null)
			{
				m_AttackEffect_1.startColor = value;
			}
			if (m_AttackEffect_2 != null)
			{
				m_AttackEffect_2.startColor = value;
			}
		}
	}

	/// <summary>
	/// 1 while the unit is well inside the screen, falling to 0 as it nears the top edge.
	/// </summary>
	public float posAlpha
	{
		get { return m_PosAlpha; }
	}

	private void FindAnimeControl()
	{
		Transform move = transform.FindChild("move");
		if (move != null)
		{
			m_AnimeControl = move.GetComponent<AnimationController>();
		}
		if (m_AnimeControl == null)
		{
			m_AnimeControl = GetComponentInChildren<AnimationController>();
		}
	}

	/// <summary>
	/// Finds the motion controller and gives its Animation the unit's motions that are missing,
	/// read from the animation resources of the unit's motion category.
	/// </summary>
	public void InitMotion()
	{
		FindAnimeControl();
		if (m_AnimeControl == null)
		{
			m_AnimeControl = gameObject.AddComponent<AnimationController>();
		}
		Animation anim = m_AnimeControl.GetAnimation();
		if (anim == null)
		{
			return;
		}
		int motionCategory = (CharaData != null) ? CharaData.category : 0;
		string[] names = new string[] { AnimationName[(int)E_AnimationName.Idle], ANIM_JOIN_PARTY, ANIM_LEAVE_PARTY };
		for (int i = 0; i < names.Length; i++)
		{
			if (anim.GetClip(names[i]) != null)
			{
				continue;
			}
			AnimationClip clip = AssetLoader.Load(GlobalDefines.DIR_ANIM_PATH + MOTION_FOLDER + motionCategory.ToString() + "/" + names[i]) as AnimationClip;
			if (clip != null)
			{
				anim.AddClip(clip, names[i]);
			}
		}
	}

	// ----- 明滅 -----
	/// <summary>
	/// Advances the shared glow phase by a frame; called once a frame while any unit glows.
	/// </summary>
	public static void AddBrightnessCount()
	{
		s_BrightnessPhase += Time.deltaTime * BRIGHTNESS_SPEED;
	}

	public static void ResetBrightnessParam()
	{
		s_BrightnessPhase = 0.0f;
	}

	/// <summary>
	/// Tints the unit brighter by the shared glow phase, so every glowing unit pulses together.
	/// </summary>
	public void PlayAnimation_Brightness()
	{
		float bright = 1.0f + BRIGHTNESS_AMP * Mathf.Abs(Mathf.Sin(s_BrightnessPhase));
		SetRendererColor(new Color(bright, bright, bright, 1.0f));
	}

	public void ChangeNormalColor()
	{
		SetRendererColor(Color.white);
	}

	private void SetRendererColor(Color color)
	{
		Renderer[] renderers = GetComponentsInChildren<Renderer>();
		for (int i = 0; i < renderers.Length; i++)
		{
			Material mat = renderers[i].material;
			if (mat != null)
			{
				mat.color = color;
			}
		}
	}

	// ----- 表示 -----
	public void SetVisible(bool visible)
	{
		Renderer[] renderers = GetComponentsInChildren<Renderer>(true);
		for (int i = 0; i < renderers.Length; i++)
		{
			renderers[i].enabled = visible;
		}
	}

	/// <summary>
	/// Works out posAlpha from where the unit stands on the main camera's view: below
	/// POS_ALPHA_FADE_START of the height it is 1, above the top edge 0, in between a straight
	/// fade.
	/// </summary>
	public void CheckPositionAlpha()
	{
		Camera cam = Camera.main;
		if (cam == null)
		{
			m_PosAlpha = 1.0f;
			return;
		}
		Vector3 vp = cam.WorldToViewportPoint(transform.position);
		if (vp.y <= POS_ALPHA_FADE_START)
		{
			m_PosAlpha = 1.0f;
		}
		else if (vp.y >= 1.0f)
		{
			m_PosAlpha = 0.0f;
		}
		else
		{
			m_PosAlpha = 1.0f - (vp.y - POS_ALPHA_FADE_START) / (1.0f - POS_ALPHA_FADE_START);
		}
	}

	// ----- パーティへの出入り -----
	/// <summary>
	/// Jumps into the party: the unit shows and plays its join motion; it counts as jumping (no
	/// attacks, no skills) until the motion ends.
	/// </summary>
	public void PlayAnimJoinParty()
	{
		SetVisible(true);
		StartJump(JumpState.Join, ANIM_JOIN_PARTY);
	}

	/// <summary>
	/// Jumps out of the party after the motion now playing; the unit hides when the jump ends.
	/// </summary>
	public void PlayAnimLeaveParty()
	{
		m_JumpState = JumpState.Leave;
		SetJumpState(true);
		if (AnimeControl != null)
		{
			AnimeControl.PlayAnimationQue(ANIM_LEAVE_PARTY);
		}
	}

	/// <summary>
	/// Jumps out of the party from the first frame of the leave motion (used when a log is
	/// replayed, so every client shows the same frame).
	/// </summary>
	public void StartLeaveParty()
	{
		StartJump(JumpState.Leave, ANIM_LEAVE_PARTY);
	}

	private void StartJump(JumpState state, string animName)
	{
		m_JumpState = state;
		SetJumpState(true);
		if (AnimeControl != null)
		{
			AnimeControl.PlayAnimation(animName);
		}
	}

	private void SetJumpState(bool jumping)
	{
		if (CharaData != null)
		{
			CharaData.SetState(CharacterData.StateBit.Jump, jumping);
		}
	}

	private void Update()
	{
		if (m_JumpState == JumpState.None)
		{
			return;
		}
		if (AnimeControl != null && AnimeControl.IsPlaying())
		{
			return;
		}
		// The jump is over: a unit that left hides, one that joined goes back to its idle motion.
		if (m_JumpState == JumpState.Leave)
		{
			SetVisible(false);
		}
		else if (AnimeControl != null)
		{
			AnimeControl.PlayAnimation(AnimationName[(int)E_AnimationName.Idle]);
		}
		m_JumpState = JumpState.None;
		SetJumpState(false);
	}

	/// <summary>
	/// Lets go of what the unit holds: its effects are destroyed and its motions cleared.
	/// </summary>
	public void UnLoad()
	{
		DestroyEffect(ref m_AttackEffect_1);
		DestroyEffect(ref m_AttackEffect_2);
		DestroyEffect(ref m_DeleteEffect_01);
		DestroyEffect(ref m_DeleteEffect_02);
		DestroyEffect(ref m_DeleteEffect_03);
		if (m_AnimeControl != null)
		{
			m_AnimeControl.Stop();
			m_AnimeControl.ClearAnimationClip();
			m_AnimeControl = null;
		}
		CharaData = null;
		m_JumpState = JumpState.None;
	}

	private static void DestroyEffect(ref ParticleSystem effect)
	{
		if (effect != null)
		{
			Object.Destroy(effect.gameObject);
			effect = null;
		}
	}

	private void OnDestroy()
	{
		m_AnimeControl = null;
	}
}
