/*
 * Wraps a GameData record that the constructor loads once. Each setter or adder changes one field
 * and saves straight away; getters read the in-memory values. levelUp spends score on levels,
 * using LevelComponent's threshold for the current level.
 */
using System;

namespace MelriRia {
	public class Player : IPlayer {
		private GameData _gameData = null;

		public Player() {
			this._gameData = new GameData();
			this._gameData.load();
		}

		public void addBalance( long change ) {
			this._gameData.balance += change;
			this._gameData.save();
		}
		
		public void addScore( long change ) {
			this._gameData.score += change;
			this._gameData.save();
		}

		public bool canBet( int bet ) {
			// A bet equal to the whole balance is allowed.
			return bet <= this._gameData.balance;
		}

		public DateTime getNextCollectDate() {
			return this._gameData.nextCollectDate;
		}

		public bool hasJackpotSet() {
			// Tests whether a jackpot entry key exists in the stored data, not whether the Jackpot
			// value is non-zero.
			return this._gameData.hasKey( GameData.JACKPOT_ENTRY_TAG );
		}

		public void setNextCollectDate( DateTime nextCollectDate ) {
			this._gameData.nextCollectDate = nextCollectDate;
			this._gameData.save();
		}
	
		#region IPlayer Implementation
		// Getters
		public long getBalance() {
			return this._gameData.balance;
		}
		
		public int getLevel() {
			return this._gameData.level;
		}

		public void addLevel( int levels ) {
			this._gameData.level += levels;
			this._gameData.save();
		}
	
		public int getLastBetIndex() {
			return this._gameData.lastBet;
		}

		public void setLastBetIndex( int lastBetIndex ) {
			this._gameData.lastBet = lastBetIndex;
			this._gameData.save();
		}

		public long getScore() {
			return this._gameData.score;
		}
		
		public long Jackpot {
			get {
				return this._gameData.jackpot;
			}
		}
	
		public bool hasSeenBonus() {
			return this._gameData.hasSeenBonus;
		}

		public void setHasSeenBonus( bool hasSeenBonus ) {
			this._gameData.hasSeenBonus = hasSeenBonus;
			this._gameData.save();
		}

		/// <summary>
		/// Raises at most one level per call. With a threshold of 1000 and a score of 2500, the
		/// score drops to 1500 and the level rises by 1. Below the threshold nothing changes.
		/// </summary>
		public void levelUp() {
			// Decrement the score
			double totalLevelScore = LevelComponent.getLevelUpNeededScore( this.getLevel() );
			if( totalLevelScore <= this.getScore() ) {
				// The score is written without saving; the save inside addLevel persists it along
				// with the level.
				this._gameData.score = (long)Math.Max(0, this.getScore() - totalLevelScore);
				this.addLevel(1);
			}
		}

		public string getDeviceId() {
			return this._gameData.deviceId;
		}
		#endregion
	}
}
