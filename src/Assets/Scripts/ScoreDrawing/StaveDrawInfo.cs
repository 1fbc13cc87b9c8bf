/*
 * Holds the layout numbers that staves are drawn from: start point, stave count, spacings, line
 * width and lengths.
 */
using UnityEngine;

namespace ScoreDrawing
{
	public class StaveDrawInfo
	{
		public Vector3 startPos;

		public int _staveCnt = 2;
		public float systemLength = 2048;
		public float _lineInterval = 35;
		public float _staveInterval = 160;
		public float _lineWidth = 3;
		public float endingLength = 0;
		public float systemInterval = 200;
		public StaveDrawInfo ()
		{
		}
	}
}
