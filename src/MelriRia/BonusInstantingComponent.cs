/*
 * Spawns the preset-score bonus prefab for machineTag on start and runs it at once with the fixed
 * win, the given lowest denomination and instructions hidden. Its completion callback is empty, so
 * nothing follows when the bonus ends.
 */
using UnityEngine;
using MelriRia;

namespace MelriRia
{
public class BonusInstantingComponent : MonoBehaviour {

    public string machineTag;
    public int win;
    public int LOWEST_BONUS_DENOMINATION;
	// Use this for initialization
	void Start () {
        GameObject presetScoreBonus = ResourceManager.sharedManager.LoadPrefab("bonus", machineTag);
        GameObject bonusObj = (GameObject)GameObject.Instantiate(presetScoreBonus);
        IPresetScoreBonus bonus = bonusObj.GetComponent<AbstractPresetScoreBonus>();
        bonus.ShouldShowInstructions = false;
        bonus.SetResourceRequestTag(machineTag);
        bonus.SetBonusDenominator(LOWEST_BONUS_DENOMINATION);
        bonus.StartBonus(win, delegate { });
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
}
