/*
 * Lays tick objects along a spline built from the GoDummyPath nodes and fills them in to show how
 * far a level lies between two bounds. Awake builds the path and the ticks once; SetRange stores
 * the bounds, and each SetLevel call then swaps every tick's sprite between filled and background.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using GamePath;

namespace MelriRia.GUI
{
	[RequireComponent(typeof(GoDummyPath))]
	public class LegendSlotsLobbyLevelMarker: MonoBehaviour 
	{
		public int _numOfMarkerTicks;
		public GameObject _markerTickPrefab;
		public GameObject _markerTicksGroup;
		
		private List<GameObject> _markerTicks;
		private GoSpline _rainbowPath;
		private int _startLevel;
		private int _endLevel;
		
		private void Awake()
		{
			GoDummyPath pathRainbow = GetComponent<GoDummyPath>();
			_rainbowPath = new GoSpline(pathRainbow.nodes, false);
			_rainbowPath.buildPath();
			_markerTicks = new List<GameObject>();
			
			// Ticks sit at fractions i/n along the path, so none lands on the path's end: with n =
			// 4 they sit at 0, 0.25, 0.5 and 0.75. With n = 0 the loop creates nothing.
			float tickIncrement = 1.0f/_numOfMarkerTicks;
			for(int i = 0; i < _numOfMarkerTicks; i++)
			{
				float percentAlongPath = i * tickIncrement;
				Vector3 position = _rainbowPath.getPointOnPath(percentAlongPath);
				GameObject tickMark = (GameObject)GameObject.Instantiate(_markerTickPrefab, position, Quaternion.identity);
				tickMark.transform.parent = _markerTicksGroup.transform;
				Vector3 tickPos = tickMark.transform.position;
				// Every tick takes the group's z, whatever depth the path point had.
				tickPos.z = _markerTicksGroup.transform.position.z;
				tickMark.transform.position = tickPos;
				_markerTicks.Add (tickMark);
			}
		}

		// Use this for initialization
		void Start( )
		{
		}

		// Update is called once per frame
		void Update( )
		{
	
		}

		public void SetRange(int minLevel, int maxLevel)
		{
			_startLevel = minLevel;
			_endLevel = maxLevel;
		}

		public void SetLevel(int level)
		{
			if(_markerTicks.Count == 0)
				return;
			float percentComplete = 0f;
			// A level below the start, or a range whose end is not above its start (including the
			// unset 0 to 0), leaves every tick empty. A level past the end gives more than 100
			// percent, which fills all ticks.
			if(level >= _startLevel && _endLevel > _startLevel)
			{
				percentComplete = (float)(level - _startLevel)/(_endLevel - _startLevel);
			}
			// Truncates toward zero: range 10 to 20, level 15 and 8 ticks give 0.5 * 8 = 4 filled.
			int numFilled = (int)((float)percentComplete * _markerTicks.Count);
			for(int i = 0; i < _markerTicks.Count; i++)
			{
				tk2dSprite sprite = _markerTicks[i].GetComponent<tk2dSprite>();
				if(i < numFilled)
				{
					sprite.SetSprite("point_step_filled");
				}
				else
				{
					sprite.SetSprite("point_step_bg");
				}
			}
		}
	}
}
