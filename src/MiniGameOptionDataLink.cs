/*
 * Drives a grid of three chest options. Link clears the option list and sizes the grid to
 * ItemCount, and LinkListItem wraps each cell in a MiniGameOpt. A repeating timer shakes a random
 * chest while the mini game status is 0. OnSelecScuess opens the chosen chest and, after its
 * effect, the others. ShowCardOver counts finished reveals and, after the third, resets the chests
 * and pushes "miniGameConfirm".
 */
using System.Collections.Generic;
using FC;
using FC.UI;
using System;
using FC.DS;
using FC.Net;
using UnityEngine;

public class MiniGameOptionDataLink : UIDataListLink {
	//最大的抽个数;
	public const int ItemCount = 3;
    //已经关闭的宝箱
    private int m_count = 0;
	private List<MiniGameOpt> m_lstOpt = new List<MiniGameOpt>();
    /// <summary>
    /// Zero-based index of the chosen chest.
    /// </summary>
    private int nindex = 1;
    
	public MiniGameOptionDataLink() {
	}

    public override void Start()
    {
        // First call after 1 second, then every 3 seconds.
        InvokeRepeating("RandPlayBoxAni", 1, 3);
    }

    void OnDestory()
    {
        CancelInvoke("RandPlayBoxAni");
    }

    void RandPlayBoxAni()
    {
        if (GameStateMiniGame.miniGameVO == null)
        {
            return;
        }

        if (GameStateMiniGame.miniGameVO.status != 0)
        {
            return;
        }

        // The int form of Range excludes the upper bound, so value is a valid list index.
        int value = UnityEngine.Random.Range(0, m_lstOpt.Count);
        if (m_lstOpt[value] != null)
        {
            m_lstOpt[value].PlayShake();
            SoundHelper.PlaySFX("SFX/Minigame/Chest/Move");
        }

    }

	public override void LinkListItem(UINode go, int index) {
		var opt = new MiniGameOpt();
		opt.Init(go, index, this);
		m_lstOpt.Add(opt);
	}

	public static MiniGameOptionDataLink Link(UINode go) {
		var link = go.GetComponent<MiniGameOptionDataLink>();
		if (link == null)
			link = go.gameObject.AddComponent<MiniGameOptionDataLink>();
		// The list is emptied before grid.SetData, so it starts fresh for the new cells.
		link.Clear();
		var grid = go as UIGrid;
		grid.SetData(ItemCount);
		return link;
	}

	private void Clear() {
		this.m_lstOpt.Clear();
	    m_count = 0;
	}
    public void Reset()
	{

	    for (int i = 0; i < m_lstOpt.Count; i++)
	    {
	        m_lstOpt[i].Reset();
	    }
        m_count = 0;
	    GameStateMiniGame.canClose = true;
	}

    public void ShowCardOver()
    {
        // On the third call the counter resets and, 500 ms later, the chests are reset and the
        // confirm state opens.
        if (++m_count >= ItemCount)
        {
            m_count = 0;
            Coroutines.SetTimeout(()=>
            {
                Reset();
                FC.Facade.Instance.stateManager.PushState("miniGameConfirm", true);
            }, 500);
        }
    }

    /// <summary>
    /// 被选中后的动画表现
    /// </summary>
    /// <param name="nIndex">Index.</param>
    public void OnSelecScuess(MiniGameVO vo, int nIndex = 0)
    {
        if (vo != null)
        {
            // vo.position is one-based, so position 2 selects index 1. canClose stays false until
            // Reset.
            nindex = vo.position - 1;
        }
        else
        {
            nindex = nIndex;
        }
        GameStateMiniGame.canClose = false;
        SoundHelper.PlaySFX("SFX/Minigame/Chest/Open");
        // The other chests only open once the chosen chest's effect completes.
        m_lstOpt[nindex].PlayBoxEffect(() =>
        {
            for (int i = 0; i < m_lstOpt.Count; i++)
            {
                if (nindex == i)
                {
                    continue;
                }
                m_lstOpt[i].PlayBoxEffect(null);
            }


        });
    }
}
