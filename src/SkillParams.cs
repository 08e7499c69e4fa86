/*
 * Merges several skill master records into a per-slot minimum, maximum and total of six
 * parameters, plus the name of the record that last raised a maximum. The constructor seeds all
 * three arrays from the first record, then UpdateMaxMinAndTotal folds in each further one. Active
 * skills fill only slots 0 to 3 and pass 0 for slots 4 and 5. Party skills of type 126 use a
 * tiered comparison on slots 3 to 5 that leaves the minimum and total untouched.
 */
using UnityEngine;

/// <summary>
/// スキルのパラメータ（最大・最小・合計）を保持するクラス
/// </summary>
public class SkillParams
{
	public enum ParamIdx : int
	{
		num = 0,
		num_01 = 1,
		num_02 = 2,
		num_03 = 3,
		num_04 = 4,
		num_05 = 5,
		MAX = 6,
	}

	private string m_nonOverlapName;
	/// <summary>
	/// Taken from the first record only; updates never change it.
	/// </summary>
	private int m_type;
	private int[] m_paramMax;
	private int[] m_paramMin;
	private int[] m_paramTotal;

	public SkillParams(ref MasterDataRTD.PartySkillMaster psm)
	{
		Init(psm.name, psm.type, psm.num, psm.num_01, psm.num_02, psm.num_03, psm.num_04, psm.num_05);
	}

	public SkillParams(ref MasterDataRTD.ActiveSkillMaster asm)
	{
		Init(asm.name, asm.type, asm.num, asm.num_01, asm.num_02, asm.num_03, 0, 0);
	}

	private void Init(string skillName, int t, int n, int n_01, int n_02, int n_03, int n_04 = 0, int n_05 = 0)
	{
		if (m_paramMax == null)
		{
			m_paramMax = new int[(int)ParamIdx.MAX];
		}
		if (m_paramMin == null)
		{
			m_paramMin = new int[(int)ParamIdx.MAX];
		}
		if (m_paramTotal == null)
		{
			m_paramTotal = new int[(int)ParamIdx.MAX];
		}

		m_nonOverlapName = skillName;
		m_type = t;

		m_paramMax[0] = m_paramTotal[0] = n;
		m_paramMax[1] = m_paramTotal[1] = n_01;
		m_paramMax[2] = m_paramTotal[2] = n_02;
		m_paramMax[3] = m_paramTotal[3] = n_03;
		m_paramMax[4] = m_paramTotal[4] = n_04;
		m_paramMax[5] = m_paramTotal[5] = n_05;

		m_paramMin[0] = n;
		m_paramMin[1] = n_01;
		m_paramMin[2] = n_02;
		m_paramMin[3] = n_03;
		m_paramMin[4] = n_04;
		m_paramMin[5] = n_05;
	}

	public void UpdateMaxMinAndTotal(ref MasterDataRTD.PartySkillMaster psm)
	{
		if (psm.type == 126)
		{
			bool updated = false;

			// Higher slot 3 wins, then lower slot 4, then higher slot 5; e.g. a max of (5, 2, 1)
			// against (5, 1, 0) takes slots 4 and 5, giving (5, 1, 0).
			if (m_paramMax[3] < psm.num_03)
			{
				m_paramMax[3] = psm.num_03;
				m_paramMax[4] = psm.num_04;
				m_paramMax[5] = psm.num_05;
				updated = true;
			}
			else if (m_paramMax[3] == psm.num_03)
			{
				if (m_paramMax[4] > psm.num_04)
				{
					m_paramMax[4] = psm.num_04;
					m_paramMax[5] = psm.num_05;
					updated = true;
				}
				else if (m_paramMax[4] == psm.num_04 && m_paramMax[5] < psm.num_05)
				{
					m_paramMax[5] = psm.num_05;
					updated = true;
				}
			}

			if (updated)
			{
				m_nonOverlapName = psm.name;
			}
		}
		else
		{
			UpdateMaxMinAndTotal(psm.name, psm.type, psm.num, psm.num_01, psm.num_02, psm.num_03, psm.num_04, psm.num_05);
		}
	}

	public void UpdateMaxMinAndTotal(ref MasterDataRTD.ActiveSkillMaster asm)
	{
		UpdateMaxMinAndTotal(asm.name, asm.type, asm.num, asm.num_01, asm.num_02, asm.num_03, 0, 0);
	}

	private void UpdateMaxMinAndTotal(string skillName, int t, int n, int n_01, int n_02, int n_03, int n_04 = 0, int n_05 = 0)
	{
		bool maxUpdated = false;
		int paramCount = (int)ParamIdx.MAX;
		int[] values = new int[paramCount];
		values[0] = n;
		values[1] = n_01;
		values[2] = n_02;
		values[3] = n_03;
		values[4] = n_04;
		values[5] = n_05;

		for (int i = 0; i < paramCount; i++)
		{
			// A non-positive minimum counts as unset, so the next positive value replaces it; e.g.
			// min 0 followed by value 4 gives 4.
			if (m_paramMin[i] <= 0 && values[i] > 0)
			{
				m_paramMin[i] = values[i];
			}
			else if (values[i] < m_paramMin[i])
			{
				m_paramMin[i] = values[i];
			}

			if (values[i] > m_paramMax[i])
			{
				maxUpdated = true;
				m_paramMax[i] = values[i];
			}

			m_paramTotal[i] += values[i];
		}

		// The name follows the latest record that raised any slot, even if other slots' maxima
		// came from other records.
		if (maxUpdated)
		{
			m_nonOverlapName = skillName;
		}
	}

	public string GetUsedSkillName()
	{
		return m_nonOverlapName;
	}

	public int GetSkillType()
	{
		return m_type;
	}

	public int GetMinParam(ParamIdx idx)
	{
		return m_paramMin[(int)idx];
	}

	public int GetMaxParam(ParamIdx idx)
	{
		return m_paramMax[(int)idx];
	}

	public int GetTotalParam(ParamIdx idx)
	{
		return m_paramTotal[(int)idx];
	}
}
