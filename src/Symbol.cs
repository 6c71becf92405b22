/*
 * Reel symbol component. It holds its sprite, its size in cells and the index and sprite name it
 * was given, and supplies weighted random choices for reel cells. SymbolsPool calls Reset before
 * each reuse. setSymbol then picks the picture and dimensions, and setAnimatedSymbol links an
 * optional animation that getAnimationForEvent forwards to. The size getters multiply the
 * single-cell sprite size measured in Reset by the cell dimensions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MelriRia;

public class Symbol : MonoBehaviour {
	#region Variables
	public tk2dSprite sprite;
	[HideInInspector]
	public tk2dSprite graphicsNode;

	public int height;
	public int width;
	[HideInInspector]
	public float symbol1x1Width;
	[HideInInspector]
	public float symbol1x1Height;

	private string _spriteName;
	public string spriteName {
		get { return this._spriteName; }
		private set { this._spriteName = value; }
	}
	// Used for running animations attached to the symbol
	private MelriRia.IAnimatedSymbol _animatedSymbol = null;
	public MelriRia.IAnimatedSymbol animatedSymbol {
		get { return this._animatedSymbol; }
		private set { this._animatedSymbol = value; }
	}
	private int _symbolIndex;
	public int symbolIndex {
		get { return this._symbolIndex; }
		private set { this._symbolIndex = value; }
	}
	private SymbolDimensions _dimensions = null;
	public SymbolDimensions dimensions {
		get { return this._dimensions; }
		private set { this._dimensions = value; }
	}
	#endregion

	#region Unity methods
	void Start () {
	}

	/// <summary>
	/// Measures the untrimmed sprite as one cell, restores a 1x1 size and the graphics node, drops
	/// any animation link and reactivates the sprite, which an animation may have hidden.
	/// </summary>
	public void Reset() {
		this.height = 1;
		this.width = 1;
		this.symbol1x1Width = this.sprite.GetUntrimmedBounds().size.x;
		this.symbol1x1Height = this.sprite.GetUntrimmedBounds().size.y;
		this.graphicsNode = this.sprite;

		this.animatedSymbol = null;
		
		this.sprite.gameObject.SetActive(true);
	}

	void Update () {
	}
	#endregion

	#region Public methods
	public string GetGraphicsNodeSpriteName() {
		return this.graphicsNode.GetCurrentSpriteDef().name;
	}

	/// <summary>
	/// Weighted pick among dimensions no taller than maxHeight that are allowed on this reel. With
	/// odds 3 and 1, Random.Range(0,4) yields 0 to 2 for the first and 3 for the second. Returns
	/// null when no dimension remains or every odds value is zero.
	/// </summary>
	public static SymbolDimensions getRandomSymbolWithMaxHeight( int reelNumber, int maxHeight, HeightConfiguration heightConfigurations ) {
		// Get the list of all sized symbols
		List<SymbolDimensions> symbolDimensions = heightConfigurations.getFullSymbolDimensionList();

		// Remove all sized symbols that are taller than the passed height
		symbolDimensions.RemoveAll( a => maxHeight < a.height );

		// Remove all sized symbols that aren't allowed on the current reel
		symbolDimensions.RemoveAll( a => {
			bool isLimitedToSpecificReels = a.isLimitedToSpecificReels;
			bool isAllow = a.specificReelsList.Contains(reelNumber);
			return isLimitedToSpecificReels && !isAllow;
		});

		// Get the total of the odds
		int oddPageTotal = 0;
		foreach( SymbolDimensions symbolDimension in symbolDimensions ) {
			oddPageTotal += symbolDimension.odds;
		}

		// Get a randomly weighted symbol dimension
		int randomNum = UnityEngine.Random.Range( 0, oddPageTotal );
		int total = 0;
		for( int i=0; i < symbolDimensions.Count; i++ ) {
			total += symbolDimensions[i].odds;
			
			if( randomNum < total ) {
				return symbolDimensions[i];
			}
		}
		
		return null;
	}

	/// <summary>
	/// With odds given, returns an index drawn in proportion to them, and all-zero odds give 0.
	/// Otherwise it redraws uniformly among the first 11 indices (10 without a jackpot, 4 on
	/// CLASSIC machines, which overrides the first draw) until the size at that index is at most
	/// maxSize.
	/// </summary>
	public static int getRandomSymbolWithMaxSize( bool hasJackpot, MachineType machineType, int maxSize, List<int> symbolOdds, HeightConfiguration heightConfiguration ) {
		int symbolIndex = 0;
		if( symbolOdds != null && symbolOdds.Count>0 ){
			int total = 0;
			for( int i=0; i<symbolOdds.Count; i++ ) {
				total+=symbolOdds[i];
			}

			int randomNum = UnityEngine.Random.Range( 0, total );
			int sum = 0;
			for( int i=0; i < symbolOdds.Count; i++ ) {
				sum+= symbolOdds[i];

				if( randomNum < sum ) {
					symbolIndex = i;
					break;
				}
			}

		} else {
			int[] symbolSizes = heightConfiguration.getSizesInArray();
			do {
				if( hasJackpot ) {
					symbolIndex = UnityEngine.Random.Range( 0, 11 );
				} else {
					symbolIndex = UnityEngine.Random.Range( 0, 10 );
				}
				if( machineType == MachineType.CLASSIC ) {
					symbolIndex = UnityEngine.Random.Range( 0, 4 );
				}
			} while( maxSize < symbolSizes[ symbolIndex ] );
		}
		
		return symbolIndex;
	}

	public Vector3 getGraphicsNodePosition() {
		return this.graphicsNode.transform.position;
	}

	public Vector3 getGraphicsNodeBounds() {
		// Size of the whole footprint; dimensions must first be set by setSymbol. A 2x3 symbol
		// with cells 100 wide and 80 high gives 200 by 240.
		return new Vector3( this.symbol1x1Width*this.dimensions.width, this.symbol1x1Height*this.dimensions.height );
	}

	public Vector3 getSymbolPosition() {
		return this.sprite.transform.position;
	}

	public Vector3 getSymbolBounds() {
		return new Vector3( this.symbol1x1Width, this.symbol1x1Height );
	}

	#region Symbol Animation
	public IEnumerator getAnimationForEvent( SymbolAnimationEvents symbolEvent ) {
		if( this.animatedSymbol != null ) {
			return animatedSymbol.getAnimationForEvent(symbolEvent);
		}

		return null;
	}

	public void setAnimatedSymbol( IAnimatedSymbol animatedSymbol ) {
		// A null animation is ignored and any existing link is kept. Otherwise the symbol
		// registers itself, so the animation can hide its sprite.
		if( animatedSymbol != null ) {
			this.animatedSymbol = animatedSymbol;
			animatedSymbol.addUnderlyingSymbol(this);
		}
	}
	#endregion

	#region Setting symbols
	public void setSymbol( SymbolDimensions dimension ) {
		this.dimensions = dimension;
	}

	public void setSymbol( int symbolIndex, List<string> symbolSpriteNames, MelriRia.HeightConfiguration heightConfiguration ) {
		this.symbolIndex = symbolIndex;
		// The sprite is chosen at random from the list, so the list must not be empty. The
		// dimensions come from the index's SYMBOLS enum name.
		int spriteIndex = UnityEngine.Random.Range(0, symbolSpriteNames.Count);
		string newSpriteName = symbolSpriteNames[spriteIndex];
		this.dimensions = heightConfiguration.getSymbolDimensionByItemId( ( (OddsData.SYMBOLS)symbolIndex ).ToString() );
		this.sprite.SetSprite( newSpriteName );
		this.spriteName = newSpriteName;
	}
	#endregion
	#endregion
}
