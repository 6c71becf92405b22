/*
 * Debug overlay whose toggles switch forced-symbol modes on a debug spin service and whose buttons
 * change the player's coins and score or call a skip-bonus callback. Create loads and instantiates
 * the prefab and then calls Construct, which stores the service, player and callback. Start later
 * wires the UI events to handlers that use those fields, so the menu must go through Construct
 * before any button is pressed.
 */
using UnityEngine;
using MelriRia;

public class DebugMenu : MonoBehaviour {

    private IDebugSpinService debugSpinService;
    private Player player;
    /// <summary>
    /// Callback passed to Construct; it may be null, which onSkipBonusPressed checks before calling
    /// it.
    /// </summary>
    private System.Action SkipBonus;

    public tk2dUIToggleButton scatterToggle;
    public tk2dUIToggleButton bonusToggle;
    public tk2dUIToggleButton wildToggle;
    public tk2dUIToggleButton jackpotToggle;
    public tk2dUIItem moreCoinsBtn;
    public tk2dUIItem levelUpBtn;
    public tk2dUIItem loseCoinsBtn;
    public tk2dUIItem skipBonus;

    public void SkipBonusButtonState(bool isActive)
    {
        skipBonus.gameObject.SetActive(isActive);
    }

	// Use this for initialization
	void Start () {
        scatterToggle.OnToggle += onScatterToggle;
        bonusToggle.OnToggle += onBonusToggle;
        wildToggle.OnToggle += onWildtoggle;
        jackpotToggle.OnToggle += onJackpotToggle;
        levelUpBtn.OnDown += onLevelUpPress;
        moreCoinsBtn.OnDown += onMoreCoinsPress;
        loseCoinsBtn.OnDown += onLoseCoinsPress;
        // Skip bonus fires when the button is released, while the other buttons fire when pressed.
        skipBonus.OnUp += onSkipBonusPressed;
	}

    private void onSkipBonusPressed()
    {
        if (SkipBonus != null)
            SkipBonus();
    }

    private void onMoreCoinsPress()
    {
        player.addBalance(100000);
    }

    private void onLoseCoinsPress()
    {
        long currentBalance = player.getBalance();
        // Removes ten percent of the balance, truncated toward zero: a balance of 1,000,000 loses
        // 100,000.
        player.addBalance((long)(-0.1f * currentBalance));
    }

    private void onLevelUpPress()
    {
        double levelUpNeededScore = LevelComponent.getLevelUpNeededScore(player.getLevel());
        // Adds exactly the score still needed for the next level: with 1500 needed and a score of
        // 1200, it adds 300.
        long missingScore = (int)levelUpNeededScore - player.getScore();
        player.addScore(missingScore);
    }

    private void onJackpotToggle(tk2dUIToggleButton obj)
    {
        debugSpinService.setJackpotDebug(obj.IsOn);
    }

    private void onWildtoggle(tk2dUIToggleButton obj)
    {
        debugSpinService.setWildDebug(obj.IsOn);
    }

    private void onBonusToggle(tk2dUIToggleButton obj)
    {
        debugSpinService.setBonusDebug(obj.IsOn);
    }


    private void onScatterToggle(tk2dUIToggleButton obj)
    {
        debugSpinService.setScatterDebug(obj.IsOn);
    }

    public DebugMenu Construct(IDebugSpinService spinService, Player player, System.Action BonusSkip)
    {
        // Places the skip button one unit beyond the main camera's near clip plane along z while
        // keeping its authored x and y; a camera at z -10 with a near plane of 0.3 gives z -8.7.
        this.skipBonus.gameObject.transform.position = new Vector3(this.skipBonus.gameObject.transform.position.x, this.skipBonus.gameObject.transform.position.y, Camera.main.transform.position.z + Camera.main.nearClipPlane + 1);
        this.debugSpinService = spinService;
        this.player = player;
        this.SkipBonus = BonusSkip;
        // The skip button starts hidden until SkipBonusButtonState(true) is called.
        SkipBonusButtonState(false);
        return this;
    }

    public static DebugMenu Create(IDebugSpinService spinService, Player player, System.Action BonusSkip, string resourceRequestTag)
    {
        GameObject prefab = ResourceManager.sharedManager.LoadPrefab("DebugMenu", resourceRequestTag);
        GameObject prefabInstance = (GameObject)GameObject.Instantiate(prefab);
        DebugMenu debugMenu = prefabInstance.GetComponent<DebugMenu>();
        return debugMenu.Construct(spinService, player, BonusSkip);
    }
}
