// Stand-in for GoKit's paths (GoSpline, and GoDummyPath, the component that holds a path's nodes).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GamePath
{
	public class GoDummyPath : MonoBehaviour
	{
		public List<Vector3> nodes = new List<Vector3>();
	}

	// A path through its nodes, in straight pieces; a point is found by its share of the length.
	public class GoSpline
	{
		private readonly List<Vector3> _nodes;
		private readonly List<float> _distances = new List<float>();

		public GoSpline(List<Vector3> nodes, bool useStraightLines)
		{
			_nodes = new List<Vector3>(nodes);
		}

		// Measures the distance from the first node to each node.
		public void buildPath()
		{
			_distances.Clear();
			float distance = 0;
			for (int i = 0; i < _nodes.Count; i++)
			{
				if (i > 0)
				{
					Vector3 a = _nodes[i - 1], b = _nodes[i];
					distance += (float)Math.Sqrt((b.x - a.x) * (b.x - a.x) + (b.y - a.y) * (b.y - a.y) + (b.z - a.z) * (b.z - a.z));
				}
				_distances.Add(distance);
			}
		}

		// t from 0 (first node) to 1 (last node).
		public Vector3 getPointOnPath(float t)
		{
			float target = Math.Clamp(t, 0f, 1f) * _distances[_distances.Count - 1];
			int i = 1;
			while (i < _nodes.Count - 1 && _distances[i] < target)
				i++;
			if (i >= _nodes.Count || _distances[i] <= _distances[i - 1])
				return _nodes[Math.Min(i, _nodes.Count - 1)];
			Vector3 a = _nodes[i - 1], b = _nodes[i];
			float k = (target - _distances[i - 1]) / (_distances[i] - _distances[i - 1]);
			return new Vector3(a.x + (b.x - a.x) * k, a.y + (b.y - a.y) * k, a.z + (b.z - a.z) * k);
		}
	}
}
