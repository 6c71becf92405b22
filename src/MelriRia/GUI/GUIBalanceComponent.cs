using UnityEngine;

namespace MelriRia.GUI
{
	/// <summary>
	/// Shows a balance on its label, counting the shown value up or down to a new balance.
	/// </summary>
	public class GUIBalanceComponent : MonoBehaviour
	{
		private tk2dTextMesh balanceLabel;
		private long _displayedBalance;

		// Tweened by name with LongTweenProperty
		public long displayedBalance
		{
			get { return _displayedBalance; }
			set
			{
				_displayedBalance = value;
				balanceLabel.text = Tools.getNumericFormatString(value);
			}
		}

		public static GUIBalanceComponent Create(tk2dTextMesh balanceLabel, GameObject host)
		{
			GUIBalanceComponent balance = host.AddComponent<GUIBalanceComponent>();
			balance.balanceLabel = balanceLabel;
			return balance;
		}

		public void setBalance(long balance, float riseAnimationDuration)
		{
			Go.killAllTweensWithTarget(this);
			GoTweenConfig config = new GoTweenConfig().addTweenProperty(new LongTweenProperty("displayedBalance", balance));
			Go.addTween(new GoTween(this, riseAnimationDuration, config));
		}

		public void setImmediate(long balance)
		{
			Go.killAllTweensWithTarget(this);
			displayedBalance = balance;
		}

		public void addToDisplayedBalance(long change)
		{
			displayedBalance += change;
		}
	}
}
