/*
 * Block with a destruction level, an optional auto-fire countdown shown in CDLabel, and three
 * callbacks. DecreaseDestructionLevel lowers the level, raises OnDestructBlock on each call, and
 * at zero calls DestroyThisBlock, which prepares the block and raises OnDestroyBlock.
 * TriggerThisBlock prepares the block with the trigger flag set and raises OnTriggerBlock.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// For blocks spawned from enemies
/// </summary>
public class EnemyBlock : Block
{
	public delegate void EnemyBlockDelegate(EnemyBlock sender);

	public EnemyBlockDelegate OnDestroyBlock;
	public EnemyBlockDelegate OnTriggerBlock;
	public EnemyBlockDelegate OnDestructBlock;

    public UILabel CDLabel;

    public int DestructiontLevel = 1;

    public DestructionType DestructionType = global::DestructionType.Normal;

    /// <summary>
    /// -1 means auto-fire is off. Start shows the countdown only when both values are 0 or more,
    /// and DecreaseCD does nothing while the max is negative.
    /// </summary>
    public int AutoFireMaxCD = -1;
    public int AutoFireCD = -1;

    public Hashtable CustomInfo = new Hashtable();

    /// <summary>
    /// Runs base.Start first, then shows the countdown if auto-fire is on and locks editing.
    /// </summary>
    void Start()
    {
        base.Start();

        if (AutoFireCD >= 0 && AutoFireMaxCD >= 0)
        {
            CDLabel.gameObject.SetActive(true);
            CDLabel.text = AutoFireCD.ToString();
        }

        CanEdit = false;
    }

    public void DecreaseCD()
    {
        if (AutoFireMaxCD < 0)
            return;

        // Clamped at 0, so the label never shows a negative count.
        AutoFireCD--;
        if (AutoFireCD < 0)
            AutoFireCD = 0;
        CDLabel.text = AutoFireCD.ToString();
    }

    /// <summary>
    /// Does nothing once the level reaches 0, so OnDestroyBlock fires at most once this way. On the
    /// final hit, OnDestructBlock is raised before the destroy.
    /// </summary>
    public void DecreaseDestructionLevel()
    {
        if (DestructiontLevel <= 0)
            return;

        DestructiontLevel--;

        if (OnDestructBlock != null)
            OnDestructBlock(this);

        if (DestructiontLevel == 0)
            DestroyThisBlock();
    }

    /// <summary>
    /// Same as PrepareForDestroy, but it also sets _isTriggerring.
    /// </summary>
    public void PrepareForTrigger()
    {
        _isTriggerring = true;
        CanDestroy = true;
		setEnabled(true, false);
        if (CDLabel != null)
            CDLabel.gameObject.SetActive(false);
    }

    public void PrepareForDestroy()
    {
        CanDestroy = true;
		setEnabled(true, false);
        if (CDLabel != null)
            CDLabel.gameObject.SetActive(false);
    }

    public void TriggerThisBlock()
    {
        PrepareForTrigger();
        if (OnTriggerBlock != null)
            OnTriggerBlock(this);
    }

    public void DestroyThisBlock()
    {
        PrepareForDestroy();
        if (OnDestroyBlock != null)
            OnDestroyBlock(this);
    }
}
