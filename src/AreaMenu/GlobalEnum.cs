/*
 * Shared definitions for area screen status, debug menu item kinds, unit class and attribute, and
 * screen wipes, plus a parameterless void callback delegate.
 */
using UnityEngine;

// エリア画面用定義
namespace AreaMenu{
	public enum Area_STATUS{
		NONE,
		NEW,
		CLEAR,
		NORMAL,	// クリア済みに矢印を付けるとここ
	}
};

// デバッグメニュー用定義
namespace DebugMenuDefine{
	public enum Group{
		OnOff,
		Button2,
		EditNum,
		EditString,
	};
}

// ユニットデータ用定義
namespace PlayerUnitData{
	public enum Class : byte{
		KNIGHT = 0,
		LANCER = 1,
		ARCHER = 2,
		WIZARD = 3	,
		/// <summary>
		/// ALL takes the value 4, the one after WIZARD. The names below are aliases that reuse the
		/// values 0 to 3.
		/// </summary>
		ALL,
		GOOD_BALANCE = KNIGHT,	// バランス
		PURE_POWER = LANCER,	// パワー
		HIT_AND_AWAY = ARCHER,	// ヒット＆アウェイ
		TRICKY = WIZARD,		// トリッキー
	};

	public enum UnitAttribute : byte{
		NONE = 0,
		LIGHT,
		DARK,
		FIRE,
		WATER,
		ALL,
	}
};

public enum WIPE{
	NONE	,	// ワイプなし
	FADE_IN	,	// フェードイン
	FADE_OUT,	// フェードアウト
};

public delegate void Handler();
