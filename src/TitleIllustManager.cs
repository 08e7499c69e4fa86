/*
 * Runs a repeating title animation cycle. Each frame it starts each of two animations once when
 * its trigger flag is set. It restarts a managing animation when that animation stops or
 * OneCycleFin is set, and clears all triggers and played flags for the next cycle. When one
 * animation starts while the other plays, it moves the second animation's parent along z so the
 * two stay 30 apart.
 */
using UnityEngine;

public class TitleIllustManager : MonoBehaviour
{
 
    [SerializeField]
    private bool m_Anim1Trriger = false;    // アニメーション再生トリガー
    [SerializeField]
    private bool m_Anim2Trriger = false;    // アニメーション再生トリガー
    /// <summary>
    /// The played flags keep each animation from restarting every frame while its trigger stays
    /// set, until the cycle reset clears them.
    /// </summary>
    private bool m_PlayAnim1Flag = false;    // アニメーション再生トリガー
    private bool m_PlayAnim2Flag = false;    // アニメーション再生トリガー
 
    [SerializeField]
    private Animation m_ManageAnim;
    [SerializeField]
    private Animation m_Anim1;
    [SerializeField]
    private Animation m_Anim2;

    public bool OneCycleFin = false;

    private enum E_PHASE
    {
        NONE,
        PHASE1,
        PHASE1_WAIT,
        PHASE2,
        PHASE2_WAIT
    }

    // Use this for initialization
    void Start ()
    {

    }
    
    // Update is called once per frame
    void Update ()
    {
        CheckPhaseUpdate();

        // The reset follows CheckPhaseUpdate, so a trigger set during a frame that ends the cycle
        // is cleared before it plays.
        if (OneCycleFin || m_ManageAnim.isPlaying == false)
        {
            m_ManageAnim.Play();
            OneCycleFin = false;
            m_PlayAnim1Flag = false;
            m_PlayAnim2Flag = false;
            m_Anim1Trriger = false;
            m_Anim2Trriger = false;
        }
    }
 
    /// <summary>
    /// アニメーションの再生順を確認して再生する
    /// </summary>
    private void CheckPhaseUpdate()
    {
        // 再生用フラグが立っていたら再生する
        if (m_Anim1Trriger && m_PlayAnim1Flag == false)
        {
            if (m_Anim2.isPlaying)
            {
				// Only the second animation's parent moves, leaving the one just started 30 higher
				// on z, e.g. both at 0 puts the second at -30.
				if (m_Anim1.transform.parent.localPosition.z <= m_Anim2.transform.parent.localPosition.z)
				{
					Vector3 tempAnim = m_Anim2.transform.parent.localPosition;
					tempAnim.z = m_Anim1.transform.parent.localPosition.z - 30.0f;
					m_Anim2.transform.parent.localPosition= tempAnim;
				}
            }


            m_Anim1.Play();
            m_PlayAnim1Flag = true;
        }

        // 再生用フラグが立っていたら再生する
        if (m_Anim2Trriger && m_PlayAnim2Flag == false)
        {
            if (m_Anim1.isPlaying)
            {
				// Here the second animation is the one starting, so it is placed 30 above the
				// first.
				if (m_Anim1.transform.parent.localPosition.z >= m_Anim2.transform.parent.localPosition.z)
				{				
					Vector3 tempAnim = m_Anim2.transform.parent.localPosition;
					tempAnim.z = m_Anim1.transform.parent.localPosition.z + 30.0f;
					m_Anim2.transform.parent.localPosition= tempAnim;
				}
            }


            m_Anim2.Play();
            m_PlayAnim2Flag = true;
        }
    }
}
