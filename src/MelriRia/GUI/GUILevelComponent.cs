namespace MelriRia.GUI
{
	/// <summary>
	/// Shows the level, and the score towards the next level on a progress bar and a label.
	/// </summary>
	public class GUILevelComponent
	{
		private tk2dUIProgressBar progressBar;
		private tk2dTextMesh levelLabel;
		private tk2dTextMesh scoreLabel;

		public GUILevelComponent(tk2dUIProgressBar progressBar, tk2dTextMesh levelLabel, tk2dTextMesh scoreLabel)
		{
			this.progressBar = progressBar;
			this.levelLabel = levelLabel;
			this.scoreLabel = scoreLabel;
		}

		public void setScore(long score, int level)
		{
			double neededScore = LevelComponent.getLevelUpNeededScore(level);
			progressBar.Value = (float)(score / neededScore);
			scoreLabel.text = Tools.getNumericFormatString(score) + "/" + Tools.getNumericFormatString((long)neededScore);
		}

		public void setLevel(int level)
		{
			levelLabel.text = level.ToString();
		}
	}
}
