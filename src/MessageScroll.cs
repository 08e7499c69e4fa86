/*
 * A per-frame state machine scrolls a label: Update runs whatever ExecAction holds, a no-op until
 * InitScroll is called. InitScroll places the frame at x 640 and sets the slow phase to 24 frames
 * per character. PlayStartScroll then moves 24 units a frame, so from 640 it takes 26 steps to
 * reach 16, snaps to 0 and waits about a second of deltaTime. PlaySlowScroll then moves 1 unit a
 * frame. When the count runs out, ExecAction goes back to InitScroll, so the cycle repeats.
 */
#define BUILD_TYPE_DEBUG

/**
 * @file MessageScroll.cs
 * @brief マップ上部に表示されているスクロールするテキスト
 * Date: 2012.4.19
 */

using System;
using UnityEngine;

public class MessageScroll : MonoBehaviour
{
	public UILabel Message;				/// スクロールするメッセージ
	
	/// 動作用関数
	public System.Action ExecAction = delegate(){};

	private	int MessageScrollTime = 24;	/// 移動にかかる時間（フレームに変換した値）
	
	Transform	mTransform;   /// メッセージフレームのトランスフォーム
	
	private int MessageCount;		/// 表示されているメッセージの文字列の長さ
	
	/// 初期化
	void Awake()
	{
		ExecAction = delegate(){};
		mTransform = transform;
	}
	
	/// 毎フレームの動作処理
	void Update()
	{
		if(ExecAction != null)
		{
			ExecAction();
		}
	}
	
	/// スクロール初期化
	public void InitScroll()
	{
		MessageCount = Message.text.Length;
		MessageScrollTime = (24 * MessageCount);
		
		mTransform.localPosition = new Vector3( 640, mTransform.localPosition.y, mTransform.localPosition.z );
		ExecAction = PlayStartScroll;
	}
	
	/// スクロールが始まった時の動き
	public void PlayStartScroll()
	{
		if(mTransform.localPosition.x >= 20)
		{	// 本来のスピードで移動させる
			mTransform.localPosition = new Vector3( mTransform.localPosition.x - 24, mTransform.localPosition.y, mTransform.localPosition.z );
		}
		else
		{	// ゆっくりのスピードに味わる
			mTransform.localPosition = new Vector3( 0, mTransform.localPosition.y, mTransform.localPosition.z );
				
			// 画面表示した後、少し待たせてから機能させる
			float shiftTime = 1.0f;
			ExecAction = delegate(){ 
				shiftTime -=  Time.deltaTime;
				if( shiftTime <= 0.0f )
				{	// スクロールを開始する
					ExecAction = PlaySlowScroll;
				}
			};
		}
	}
	
	/// ゆっくりスクロールの動き
	public void PlaySlowScroll()
	{
		mTransform.localPosition = new Vector3( mTransform.localPosition.x - 1, mTransform.localPosition.y, mTransform.localPosition.z );
		MessageScrollTime--;
		if(MessageScrollTime <=0)
		{
			ExecAction = InitScroll;
		}
	}

	public void StopScroll()
	{
	}
}	
