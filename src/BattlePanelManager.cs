/*
 * Builds and recolors the dotted lines drawn between a grid of selectable battle panels. It also
 * turns a chosen sequence of panel classes into attack counts, link bonuses and a soul cost on the
 * shared BattleManager. CreateLines must run first: it creates every line sprite into one array in
 * three blocks (horizontal, vertical, then diagonal) and records where each block starts.
 * UpdateLines finds sprites either by walking the panel neighbor links in creation order or by
 * index arithmetic from the selected panel's position. The Send methods share one counting loop
 * and differ in whether they reset panel data, charge soul and start the attack.
 */
using UnityEngine;

public class BattlePanelManager : MonoBehaviour
{

	//横点線テンプレート
	public GameObject DottedLineHorizontal;
	//縦点線テンプレート
	public GameObject DottedLineVertical;
	//斜ライン点線テンプレート
	public GameObject DottedLineDiagonal;

	//点線の数
	private int lineNum;
	//パネルの横数
	private int PanelX;
	//パネルの縦数
	private int PanelY;
	//点線スプライトのアレイ
	private UISprite[] DottedLineSprites;

	//横点線スプライト配列の先頭位置インデックス
	private int lineIndexHorizontal;
	//縦点線スプライト配列の先頭位置インデックス
	private int lineIndexVertical;
	//斜ライン点線スプライト配列の先頭位置インデックス
	private int lineIndexDiagonal;

	/// <summary>
	/// Clears references to the created sprites and the three templates; DottedLineSprites is read
	/// without a null check, so CreateLines has to have run first.
	/// </summary>
	public void UnLoad ()
	{
		for (int i = 0; i < DottedLineSprites.Length; ++i) {
			DottedLineSprites [i] = null;
		}
		DottedLineHorizontal = null;
		DottedLineVertical = null;
		DottedLineDiagonal = null;
	}

	//パネルラインアセットの作成
	public void CreateLines (int panelX, int panelY, float panelSize, float panelSizeHeightScale)
	{
		PanelX = panelX;
		PanelY = panelY;
		//線の作成
		lineNum = (panelX - 1) * panelY + panelX * (panelY - 1) + (panelX - 1) * (panelY - 1) * 2;

		// The size covers (panelX-1)*panelY horizontal lines, panelX*(panelY-1) vertical lines and
		// two diagonals per inner cell; a 3x3 grid gives 6 + 6 + 8 = 20 sprites, with blocks
		// starting at 0, 6 and 12.
		DottedLineSprites = new UISprite[lineNum];
		//原点
		Vector3 basePoint = new Vector3 (0.5f * panelSize * (panelX - 1) - panelSize * 0.5f, 0.5f * panelSize * panelSizeHeightScale, 0);
		// Columns step toward negative local x and rows toward positive local y, so each row's
		// first sprite is created at its right end; the index math in UpdateLines depends on this
		// order.
		Vector3 baseDirectionX = new Vector3 (-panelSize, 0, 0);
		Vector3 baseDirectionY = new Vector3 (0, panelSize * panelSizeHeightScale, 0);

		// Converted to world space because Instantiate takes world positions; each object is then
		// parented under this transform.
		basePoint = transform.TransformPoint (basePoint);
		baseDirectionX = transform.TransformDirection (baseDirectionX);
		baseDirectionY = transform.TransformDirection (baseDirectionY);

		//配列のインデックス
		int index = 0;

		//横点線の作成
		Vector3 pointTmp = basePoint;//先頭点
		Vector3 point = pointTmp;

		lineIndexHorizontal = index;

		for (int i = 0; i < panelY; ++i) {

			for (int j = 0; j < panelX - 1; ++j) {

				GameObject obj = Object.Instantiate (DottedLineHorizontal, point, transform.rotation) as GameObject;
				obj.transform.localScale = new Vector3 (panelSize, GlobalDefines.SelectPanelDottedLineWidth, 1);
				obj.transform.parent = transform;

				DottedLineSprites [index] = obj.GetComponent<UISprite> ();

				point += baseDirectionX;
				++index;
			}

			pointTmp += baseDirectionY;
			point = pointTmp;
		}

		//縦点線の作成
		lineIndexVertical = index;

		// Vertical lines are shifted half a column back and half a row up from the first
		// horizontal line, so they sit between two rows instead of between two columns.
		pointTmp = basePoint - baseDirectionX * 0.5f + baseDirectionY * 0.5f;
		point = pointTmp;

		for (int i = 0; i < panelY - 1; ++i) {

			for (int j = 0; j < panelX; ++j) {

				GameObject obj = Object.Instantiate (DottedLineVertical, point, transform.rotation) as GameObject;
				obj.transform.localScale = new Vector3 (GlobalDefines.SelectPanelDottedLineWidth, panelSize * panelSizeHeightScale, 1);
				obj.transform.parent = transform;

				DottedLineSprites [index] = obj.GetComponent<UISprite> ();

				point += baseDirectionX;
				++index;
			}

			pointTmp += baseDirectionY;
			point = pointTmp;
		}

		//斜線の作成
		lineIndexDiagonal = index;

		pointTmp = basePoint + baseDirectionY * 0.5f;
		point = pointTmp;

		// Each inner cell gets two diagonal sprites at the same point, the +45 degree one first
		// and the -45 degree one second; UpdateLines relies on this pair order.
		Quaternion rotLeft = Quaternion.AngleAxis (-45, Vector3.forward);
		Quaternion rotRight = Quaternion.AngleAxis (45, Vector3.forward);

		for (int i = 0; i < panelY - 1; ++i) {

			for (int j = 0; j < panelX - 1; ++j) {

				GameObject obj = Object.Instantiate (DottedLineDiagonal, point, rotRight) as GameObject;
				obj.transform.localScale = new Vector3 (panelSize, GlobalDefines.SelectPanelDottedLineWidth, 1);
				obj.transform.parent = transform;

				DottedLineSprites [index] = obj.GetComponent<UISprite> ();
				++index;

				obj = Object.Instantiate (DottedLineDiagonal, point, rotLeft) as GameObject;
				obj.transform.localScale = new Vector3 (panelSize, GlobalDefines.SelectPanelDottedLineWidth, 1);
				obj.transform.parent = transform;

				DottedLineSprites [index] = obj.GetComponent<UISprite> ();
				++index;

				point += baseDirectionX;
			}

			pointTmp += baseDirectionY;
			point = pointTmp;
		}

		//作成した線が表示されないのでPanel更新
		UIPanel panel = gameObject.GetComponent<UIPanel> ();
		// Refreshes the panel so the newly parented sprites are drawn; without it they do not
		// show.
		if (panel!=null) panel.Refresh ();

		// Lines start hidden; ShowLines has to be called to display them.
		HideLines ();
	}

	//パネルラインの更新
	public void UpdateLines (SelectPanel selectedPanel, SelectPanel[] panelListArray, int soul)
	{
		//パネルのラインがなければ終わり
		if (DottedLineSprites == null) {
			return;
		}

		// With no selection and soul above zero every line is enabled; otherwise each line is
		// colored by whether the panels at both ends share a CharacterClass.
		if (selectedPanel == null) {//全てのパネルの線を決められた色にするだけなので単純

			if (soul > 0) {
				for (int i = 0; i < DottedLineSprites.Length; ++i) {
					DottedLineSprites [i].color = GlobalDefines.SelectPanelDottedLineEnableColor;
				}
			} else {
				// The three cursors advance only as lines are visited, so the walk must go through
				// rows and panels in the same order CreateLines made the sprites.
				int indexH = lineIndexHorizontal;
				int indexV = lineIndexVertical;
				int indexD = lineIndexDiagonal;

				for (int j = 0; j < PanelY; ++j) {

					//vアレイに格納されていないパネルを左最左に持っていく
					SelectPanel tmp = panelListArray [j];
					// Each row's sprites start at its right end, so the walk first goes to the
					// rightmost panel and then moves left.
					while (tmp.RightPanel != null) {
						tmp = tmp.RightPanel;
					}

					for (; tmp != null; tmp=tmp.LeftPanel) {
						//左
						if (tmp.LeftPanel != null) {
							if (tmp.LeftPanel.PanelData.CharacterClass == tmp.PanelData.CharacterClass) {
								DottedLineSprites [indexH].color = GlobalDefines.SelectPanelDottedLineEnableColor;
							} else {
								DottedLineSprites [indexH].color = GlobalDefines.SelectPanelDottedLineDisableColor;
							}
							++indexH;
						}

						//上下縦
						if (tmp.DownPanel != null) {

							if (tmp.DownPanel.PanelData.CharacterClass == tmp.PanelData.CharacterClass) {
								DottedLineSprites [indexV].color = GlobalDefines.SelectPanelDottedLineEnableColor;
							} else {
								DottedLineSprites [indexV].color = GlobalDefines.SelectPanelDottedLineDisableColor;
							}
							++indexV;

							//上下右
							if (tmp.RightPanel != null) {

								// Diagonals are claimed from the upper panel: one with a right
								// neighbor takes the line to DownPanel.RightPanel, one with a left
								// neighbor the line to DownPanel.LeftPanel. That gives 1 + 2 + ...
								// + 2 + 1 = 2*(PanelX-1) per row, matching the created pairs.
								if (tmp.DownPanel.RightPanel.PanelData.CharacterClass == tmp.PanelData.CharacterClass) {
									DottedLineSprites [indexD].color = GlobalDefines.SelectPanelDottedLineEnableColor;
								} else {
									DottedLineSprites [indexD].color = GlobalDefines.SelectPanelDottedLineDisableColor;
								}
								++indexD;
							}

							//上下左
							if (tmp.LeftPanel != null) {

								if (tmp.DownPanel.LeftPanel.PanelData.CharacterClass == tmp.PanelData.CharacterClass) {
									DottedLineSprites [indexD].color = GlobalDefines.SelectPanelDottedLineEnableColor;
								} else {
									DottedLineSprites [indexD].color = GlobalDefines.SelectPanelDottedLineDisableColor;
								}
								++indexD;
							}
						}
					}
				}
			}

		} else {//選択するパネルがあるなら

			// With a selection and soul available, all lines start enabled, then every line with
			// an end at a connected panel other than the selected one is disabled.
			if (soul > 0) {
				//全て線の色が変わってしまったので戻す
				for (int i = 0; i < DottedLineSprites.Length; ++i) {
					DottedLineSprites [i].color = GlobalDefines.SelectPanelDottedLineEnableColor;
				}

				int indexH = lineIndexHorizontal;
				int indexV = lineIndexVertical;
				int indexD = lineIndexDiagonal;

				for (int j = 0; j < PanelY; ++j) {

					//vアレイに格納されていないかもしれないパネルを左最左に持っていく
					SelectPanel tmp = panelListArray [j];
					while (tmp.RightPanel != null) {
						tmp = tmp.RightPanel;
					}

					for (; tmp != null; tmp=tmp.LeftPanel) {

						//左
						if (tmp.LeftPanel != null) {
							// Disabled when either end is a connected panel that is not
							// selectedPanel; lines touching only the selected panel or unconnected
							// panels keep the enabled color.
							if ((tmp.LeftPanel != selectedPanel) && tmp.LeftPanel.isConnected || (tmp != selectedPanel) && tmp.isConnected) {
								DottedLineSprites [indexH].color = GlobalDefines.SelectPanelDottedLineDisableColor;
							}
							++indexH;
						}

						//上下縦
						if (tmp.DownPanel != null) {

							if ((tmp.DownPanel != selectedPanel) && tmp.DownPanel.isConnected || (tmp != selectedPanel) && tmp.isConnected) {
								DottedLineSprites [indexV].color = GlobalDefines.SelectPanelDottedLineDisableColor;
							}
							++indexV;

							//上下右
							if (tmp.RightPanel != null) {

								if ((tmp.DownPanel.RightPanel != selectedPanel) && (tmp.DownPanel.RightPanel.isConnected) || (tmp != selectedPanel) && tmp.isConnected) {
									DottedLineSprites [indexD].color = GlobalDefines.SelectPanelDottedLineDisableColor;
								}

								++indexD;
							}

							//上下左
							if (tmp.LeftPanel != null) {

								if ((tmp.DownPanel.LeftPanel != selectedPanel) && (tmp.DownPanel.LeftPanel.isConnected) || (tmp != selectedPanel) && tmp.isConnected) {
									DottedLineSprites [indexD].color = GlobalDefines.SelectPanelDottedLineDisableColor;
								}
								++indexD;
							}
						}
					}
				}
			} else {
				// Without soul, all lines start disabled and only lines from the selected panel to
				// unconnected neighbors of the same class are enabled again.
				for (int i = 0; i < DottedLineSprites.Length; ++i) {
					DottedLineSprites [i].color = GlobalDefines.SelectPanelDottedLineDisableColor;
				}



				//選択できる道の色を変える

				//横の長さ
				int w = 0;
				//縦の長さ
				int h = 0;

				SelectPanel tmp = selectedPanel;

				// w counts steps to the right edge and h steps to the bottom edge; these give the
				// selected panel's column and row in the sprite order.
				while (tmp.RightPanel != null) {
					tmp = tmp.RightPanel;
					++w;
				}

				tmp = selectedPanel;

				while (tmp.DownPanel != null) {
					tmp = tmp.DownPanel;
					++h;
				}

				//線の数
				int numH = lineIndexHorizontal + w + h * (PanelX - 1);
				// numH is the line to the left neighbor, numV the line to the upper neighbor and
				// numD the panel's slot in the diagonal block. For a 3x3 grid with the center
				// selected (w=1, h=1): numH = 0+1+2 = 3, numV = 6+1+3 = 10 and numD = 12+(1+2)*2 =
				// 18.
				int numV = lineIndexVertical + w + h * PanelX;
				int numD = lineIndexDiagonal + (w + h * (PanelX - 1)) * 2;

				tmp = selectedPanel;

				// A panel has at most eight neighbors (four straight, four diagonal), so arrays of
				// eight with cnt as the fill count hold every candidate.
				SelectPanel[] selectPanelListArray = new SelectPanel[8];
				int[] selectLineListArray = new int[8];
				int cnt = 0;

				//ラインの保存
				if (tmp.RightPanel != null) {
					selectPanelListArray [cnt] = tmp.RightPanel;
					selectLineListArray [cnt] = numH - 1;
					cnt++;
				}
				if (tmp.LeftPanel != null) {
					selectPanelListArray [cnt] = tmp.LeftPanel;
					selectLineListArray [cnt] = numH;
					cnt++;
				}
				if (tmp.UpPanel != null) {
					selectPanelListArray [cnt] = tmp.UpPanel;
					selectLineListArray [cnt] = numV;
					cnt++;
					if (tmp.RightPanel != null) {
						selectPanelListArray [cnt] = tmp.UpPanel.RightPanel;
						// Up-right is the -45 degree sprite of the panel one step right in the row
						// above, 18 - 2 = 16 in the 3x3 example; up-left is numD + 1 = 19.
						selectLineListArray [cnt] = numD - 2;
						cnt++;
					}
					if (tmp.LeftPanel != null) {
						selectPanelListArray [cnt] = tmp.UpPanel.LeftPanel;
						selectLineListArray [cnt] = numD + 1;
						cnt++;
					}
				}
				if (tmp.DownPanel != null) {
					selectPanelListArray [cnt] = tmp.DownPanel;
					// The lower line is one full vertical row back: 10 - 3 = 7 in the 3x3 example.
					selectLineListArray [cnt] = numV - PanelX;
					cnt++;
					if (tmp.RightPanel != null) {
						selectPanelListArray [cnt] = tmp.DownPanel.RightPanel;
						// Down-right and down-left are this panel's own diagonal pair, one
						// diagonal row back: 18 - 4 - 1 = 13 and 18 - 4 = 14.
						selectLineListArray [cnt] = numD - (PanelX - 1) * 2 - 1;
						cnt++;
					}
					if (tmp.LeftPanel != null) {
						selectPanelListArray [cnt] = tmp.DownPanel.LeftPanel;
						selectLineListArray [cnt] = numD - (PanelX - 1) * 2;
						cnt++;
					}
				}

				for (int i = 0; i < cnt; ++i) {
					if (!selectPanelListArray [i].isConnected) {
						// tmp still refers to selectedPanel, so each neighbor is compared with the
						// selected panel's class.
						if (selectPanelListArray [i].PanelData.CharacterClass == tmp.PanelData.CharacterClass) {
							DottedLineSprites [selectLineListArray [i]].color = GlobalDefines.SelectPanelDottedLineEnableColor;
						}
					}
				}
			}
		}
	}

	//ラインの表示
	public void ShowLines ()
	{
		// Does nothing until CreateLines has built the array.
		if (DottedLineSprites != null) {
			foreach (UISprite sprite in DottedLineSprites) {
				sprite.enabled = true;
			}
		}
	}

	//ラインの非表示
	public void HideLines ()
	{
		if (DottedLineSprites != null) {
			foreach (UISprite sprite in DottedLineSprites) {
				sprite.enabled = false;
			}
		}
	}

	/// <summary>
	/// Soul is the number of class changes between neighboring entries. Per class, it counts
	/// attacks, records the longest run of repeats and adds a scale bonus for each repeat. For
	/// example A,A,B,A gives soul 2; A gets attack count 3, AttackLinkCnt 1 and one scale increase,
	/// and B gets attack count 1.
	/// </summary>
	public int SendClassPanels (GlobalDefines.PANEL_ACTION_CLASS[] classArray, int arrayLength)
	{
		// The length is zeroed before InitPanelData and set to arrayLength only after soul is
		// applied, just before StartPanelAttack.
		Singleton<BattleManager>.Instance.SelectBattlePanelLength = 0;

		//クラスデータの初期化
		Singleton<BattleManager>.Instance.InitPanelData ();

		if (arrayLength == 0) {
			return 0;
		}

		//ソウル消費数計算
		int soul = 0;

		GlobalDefines.PANEL_ACTION_CLASS classTmp = classArray [0];//一時保存用
		++Singleton<BattleManager>.Instance.classParam [(byte)classArray [0]].AttackCnt;
		int linkCnt = 0;

		for (int i = 1; i < arrayLength; ++i) {
			++Singleton<BattleManager>.Instance.classParam [(byte)classArray [i]].AttackCnt;

			//前回のクラスと違うクラスなら
			if (classTmp != classArray [i]) {
				//ソウルの数が増える
				++soul;

				//連続の記録を格納
				Singleton<BattleManager>.Instance.classParam [(byte)classTmp].AttackLinkCnt = Mathf.Max (Singleton<BattleManager>.Instance.classParam [(byte)classTmp].AttackLinkCnt, linkCnt);

				// Reset to zero, not one, because linkCnt counts repeats after a run's first
				// panel; a run of three stores 2.
				linkCnt = 0;

			} else {
				++linkCnt;
				//倍率を増やす
				Singleton<BattleManager>.Instance.classParam [(byte)classTmp].AttackScale += GlobalDefines.BattlePanelAttackLinkAddScale;
			}

			classTmp = classArray [i];
		}

		//ラスト処理
		Singleton<BattleManager>.Instance.classParam [(byte)classTmp].AttackLinkCnt = Mathf.Max (Singleton<BattleManager>.Instance.classParam [(byte)classTmp].AttackLinkCnt, linkCnt);

		//ソウル消費
		if (Party.SoulFreeFlg || PassiveSkillManager.GetLifeSoulFree () || Singleton<BattleManager>.Instance.isRunningShuffleAttack) {
			// Soul is waived by the party flag, the passive skill or a running shuffle attack, and
			// the returned value shows the waiver.
			soul = 0;
		}

		// Called even when soul is zero.
		Party.FluctuationSoul (soul);

		//攻撃開始
		Singleton<BattleManager>.Instance.SelectBattlePanelLength = arrayLength;
		Singleton<BattleManager>.Instance.StartPanelAttack ();

		//ソウルを返す
		return soul;
	}


	//スキル使用時、特殊モードのパネル入力を登録する
	public int SendClassBattlePanels (GlobalDefines.PANEL_ACTION_CLASS[] classArray, int arrayLength)
	{
		//クラスデータの初期化
		Singleton<BattleManager>.Instance.InitPanelData ();

		// Counts the same way as SendClassPanels but leaves SelectBattlePanelLength and the
		// party's soul untouched and starts no attack. It skips the shuffle-attack waiver and
		// leaves the returned soul to the caller.
		if (arrayLength == 0) {
			return 0;
		}

		//ソウル消費数計算
		int soul = 0;

		GlobalDefines.PANEL_ACTION_CLASS classTmp = classArray [0];//一時保存用
		++Singleton<BattleManager>.Instance.classParam [(byte)classArray [0]].AttackCnt;
		int linkCnt = 0;

		for (int i = 1; i < arrayLength; ++i) {
			++Singleton<BattleManager>.Instance.classParam [(byte)classArray [i]].AttackCnt;

			//前回のクラスと違うクラスなら
			if (classTmp != classArray [i]) {
				//ソウルの数が増える
				++soul;

				//連続の記録を格納
				Singleton<BattleManager>.Instance.classParam [(byte)classTmp].AttackLinkCnt = Mathf.Max (Singleton<BattleManager>.Instance.classParam [(byte)classTmp].AttackLinkCnt, linkCnt);

				linkCnt = 0;

			} else {
				++linkCnt;
				//倍率を増やす
				Singleton<BattleManager>.Instance.classParam [(byte)classTmp].AttackScale += GlobalDefines.BattlePanelAttackLinkAddScale;
			}

			classTmp = classArray [i];
		}

		//ラスト処理
		Singleton<BattleManager>.Instance.classParam [(byte)classTmp].AttackLinkCnt = Mathf.Max (Singleton<BattleManager>.Instance.classParam [(byte)classTmp].AttackLinkCnt, linkCnt);

		//ソウル消費
		if (Party.SoulFreeFlg || PassiveSkillManager.GetLifeSoulFree ()) {
			soul = 0;
		}

		return soul;
	}


	//起動中の入力を追加する
	public int SendClassPanelsAdd(GlobalDefines.PANEL_ACTION_CLASS[] classArray, int arrayLength)
	{
		// Unlike the other Send methods it does not call InitPanelData, so counts, link records
		// and scale add to the current attack's data; the length is added rather than replaced.
		if (arrayLength == 0)
		{
			return 0;
		}

		//ソウル消費数計算
		int soul = 0;
		// Per-class tally passed to the skill events; each class value must cast to 0 to 4 to fit.
		int[] panelCount = new int[5];

		GlobalDefines.PANEL_ACTION_CLASS classTmp = classArray[0];//一時保存用
		++Singleton<BattleManager>.Instance.classParam[(byte)classArray[0]].AttackCnt;
		++panelCount[(byte)classArray[0]];
		int linkCnt = 0;

		for (int i = 1; i < arrayLength; ++i)
		{
			++Singleton<BattleManager>.Instance.classParam[(byte)classArray[i]].AttackCnt;
			++panelCount[(byte)classArray[i]];

			//前回のクラスと違うクラスなら
			if (classTmp != classArray[i])
			{
				//ソウルの数が増える
				++soul;

				//連続の記録を格納
				Singleton<BattleManager>.Instance.classParam[(byte)classTmp].AttackLinkCnt = Mathf.Max(Singleton<BattleManager>.Instance.classParam[(byte)classTmp].AttackLinkCnt, linkCnt);

				linkCnt = 0;

			}
			else
			{
				++linkCnt;
				//倍率を増やす
				Singleton<BattleManager>.Instance.classParam[(byte)classTmp].AttackScale += GlobalDefines.BattlePanelAttackLinkAddScale;
			}

			classTmp = classArray[i];
		}

		//ラスト処理
		Singleton<BattleManager>.Instance.classParam[(byte)classTmp].AttackLinkCnt = Mathf.Max(Singleton<BattleManager>.Instance.classParam[(byte)classTmp].AttackLinkCnt, linkCnt);


		//スキルイベント発火
		SkillEvent_SendPanelsInTimeStop(panelCount);


		//ソウル消費
		if (Party.SoulFreeFlg || PassiveSkillManager.GetLifeSoulFree())
		{
			soul = 0;
		}

		// The skill events have already received the tally by this point, whether or not soul is
		// waived.
		Party.FluctuationSoul(soul);

		Singleton<BattleManager>.Instance.SelectBattlePanelLength += arrayLength;

		//ソウルを返す
		return soul;
	}


	/// <summary>
	/// Forwards the per-class tally to the panel skill manager first, then to the passive skills.
	/// </summary>
	private void SkillEvent_SendPanelsInTimeStop(int[] panelCount)
	{
		Singleton<PanelSkillManager>.Instance.ExecOnSendPanelsInTimeStop(panelCount);
		PassiveSkillManager.ExecOnSendPanelsInTimeStop(panelCount);
	}



	/// <summary>
	/// パネルの色をチェックし、ソウル増減値を調べる
	/// </summary>
	/// <param name="classArray">パネルの色配列</param>
	/// <param name="arrayLength">パネルの数</param>
	public int GetSoulCount (GlobalDefines.PANEL_ACTION_CLASS[] classArray, int arrayLength)
	{
		//ソウル消費数計算

		if (arrayLength == 0) {
			// Computes the same soul as the Send methods without changing classParam or the party,
			// so the cost can be checked beforehand. Unlike SendClassPanels it does not consider a
			// running shuffle attack.
			return 0;
		}

		//ソウル消費
		int soul = 0;

		GlobalDefines.PANEL_ACTION_CLASS classTmp = classArray [0];//一時保存用

		// Only class changes add soul: A,A,B,A gives 2, a single-class sequence gives 0.
		for (int i = 1; i < arrayLength; ++i) {
			//前回のクラスと違うクラスなら
			if (classTmp != classArray [i]) {
				//ソウルの数が増える
				++soul;
			}

			classTmp = classArray [i];
		}

		//ソウル消費するか
		if (Party.SoulFreeFlg || PassiveSkillManager.GetLifeSoulFree ()) {
			soul = 0;
		}

		//ソウルを返す
		return soul;
	}

}
