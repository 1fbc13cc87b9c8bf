/*
 * Draws one bar line across every stave of a system as soon as the object is constructed. The
 * constructor works out the line height from the shared StaveDrawInfo and then picks one drawing
 * routine by type. Each routine sends vertical two-point strokes of width 3 to LineUtils.Line on
 * the given canvas, placed relative to the anchor point. Repeat styles also clone a scene image
 * into dots under the scrollContent object. No handle to the drawn items is kept afterwards.
 */
using UnityEngine;
using System.Collections.Generic;
using Vectrosity;
using UnityEngine.UI;
namespace ScoreDrawing
{
	public class BarLine
	{
		/// <summary>
		/// Top of every stroke, and each stroke runs straight down from here by _height. As a
		/// Vector2 it drops the z of the Vector3 passed in.
		/// </summary>
		private Vector2 _linePosition;
		private float _height;
		private Canvas _canvas;
		private StaveDrawInfo _info;

		public BarLine (BarLineDrawType type, Vector3 linePosition, StaveDrawInfo info, Canvas canvas)
		{	
			_linePosition = linePosition;
			// Four line gaps for the first stave, plus one stave height and one stave gap for each
			// further stave. With the defaults this is 35*4 + (140+160)*1 = 440, and with a single
			// stave it is 140.
			_height = info._lineInterval * 4 + (info._lineInterval * 4+info._staveInterval) * (info._staveCnt - 1);
			_canvas = canvas;
			_info = info;
			if (type == BarLineDrawType.Normal) {
				NormalBarLine ();
			} else if (type == BarLineDrawType.End) {
				EndBarLine ();
			} else if (type == BarLineDrawType.RepeatEnd) {
				RptEndBarLine ();
			} else if (type == BarLineDrawType.RepeatStart) {
				RptStartBarLine ();
			} else if (type == BarLineDrawType.Segment) {
				SegmentBarLine ();
			} else {
				// Any type not matched above is drawn as a plain single line.
				NormalBarLine ();
			}
		}
		void NormalBarLine ()
		{
			List<Vector3> list = new List<Vector3> ();
			list.Add(_linePosition);
			list.Add(new Vector3(_linePosition.x,_linePosition.y - _height,0));
			LineUtils.Line (_canvas, "Normal Barline", list, Color.black, 3);
		}
		/// <summary>
		/// Strokes at offsets 0, 3 and 6 sit side by side as one heavy group, with a separate
		/// stroke 15 units left of the anchor.
		/// </summary>
		void EndBarLine ()
		{
			List<Vector3> list = new List<Vector3> ();
			list.Add(_linePosition);
			list.Add(new Vector3(_linePosition.x,_linePosition.y - _height,0));
			LineUtils.Line (_canvas, "Normal Barline", list, Color.black, 3);
			list.Clear();

			list.Add(new Vector3(_linePosition.x - 3,_linePosition.y));
			list.Add(new Vector3(_linePosition.x - 3,_linePosition.y - _height,0));
			LineUtils.Line (_canvas, "Normal Barline", list, Color.black, 3);
			list.Clear();

			list.Add(new Vector3(_linePosition.x - 6,_linePosition.y));
			list.Add(new Vector3(_linePosition.x - 6,_linePosition.y - _height,0));
			LineUtils.Line (_canvas, "Normal Barline", list, Color.black, 3);
			list.Clear();

			list.Add(new Vector3(_linePosition.x - 15,_linePosition.y));
			list.Add(new Vector3(_linePosition.x - 15,_linePosition.y - _height,0));
			LineUtils.Line (_canvas, "Normal Barline", list, Color.black, 3);
		}
		void RptStartBarLine ()
		{
			RptEndBarLine (-1);
		}
		/// <summary>
		/// side flips every horizontal offset: 1 puts the extra strokes and dots left of the
		/// anchor, and -1, used for repeat starts, mirrors them to the right.
		/// </summary>
		void RptEndBarLine (int side = 1)
		{
			List<Vector3> list = new List<Vector3> ();
			list.Add(_linePosition);
			list.Add(new Vector3(_linePosition.x,_linePosition.y - _height,0));
			LineUtils.Line (_canvas, "Normal Barline", list, Color.black, 3);
			list.Clear();

			list.Add(new Vector3(_linePosition.x - 3 * side,_linePosition.y));
			list.Add(new Vector3(_linePosition.x - 3 * side,_linePosition.y - _height,0));
			LineUtils.Line (_canvas, "Normal Barline", list, Color.black, 3);
			list.Clear();

			list.Add(new Vector3(_linePosition.x - 6 * side,_linePosition.y));
			list.Add(new Vector3(_linePosition.x - 6 * side,_linePosition.y - _height,0));
			LineUtils.Line (_canvas, "Normal Barline", list, Color.black, 3);
			list.Clear();

			list.Add(new Vector3(_linePosition.x - 15 * side,_linePosition.y));
			list.Add(new Vector3(_linePosition.x - 15 * side,_linePosition.y - _height,0));
			LineUtils.Line (_canvas, "Normal Barline", list, Color.black, 3);


			// Each dot clones the Image on the scene object named ImagePrefab and takes a sprite
			// loaded from Resources.
			Image dot = GameObject.Instantiate (GameObject.Find ("ImagePrefab").GetComponent ("Image") as Image);
			dot.sprite = Resources.Load ("Texture/Notes/圆", typeof(Sprite)) as Sprite;
			dot.transform.SetParent (GameObject.Find ("scrollContent").transform);
			dot.SetNativeSize ();
			var rect = dot.GetComponent<RectTransform> ();
			rect.anchorMin = new Vector2 (0, 1);
			rect.anchorMax = new Vector2 (0, 1);
			// SetParent keeps the world placement by default, which can change the local scale, so
			// the scale is reset to 1 after reparenting.
			dot.transform.localScale = new Vector3 (1, 1, 1);
			// Dots sit 30 units beside the anchor, at 1.5 and 2.5 line gaps below the top. With a
			// gap of 35 that is 52.5 and 87.5 down.
			dot.transform.localPosition = new Vector3 (_linePosition.x - 30 * side, _linePosition.y - 1.5f * _info._lineInterval, 0);
			dot.color = Color.black;


			dot = GameObject.Instantiate (GameObject.Find ("ImagePrefab").GetComponent ("Image") as Image);
			dot.sprite = Resources.Load ("Texture/Notes/圆", typeof(Sprite)) as Sprite;
			dot.transform.SetParent (GameObject.Find ("scrollContent").transform);
			dot.SetNativeSize ();
			rect = dot.GetComponent<RectTransform> ();
			rect.anchorMin = new Vector2 (0, 1);
			rect.anchorMax = new Vector2 (0, 1);
			dot.transform.localScale = new Vector3 (1, 1, 1);
			dot.transform.localPosition = new Vector3 (_linePosition.x - 30 * side, _linePosition.y - 2.5f * _info._lineInterval, 0);
			dot.color = Color.black;

			if(_info._staveCnt >1){
				dot = GameObject.Instantiate (GameObject.Find ("ImagePrefab").GetComponent ("Image") as Image);
				dot.sprite = Resources.Load ("Texture/Notes/圆", typeof(Sprite)) as Sprite;
				dot.transform.SetParent (GameObject.Find ("scrollContent").transform);
				dot.SetNativeSize ();
				rect = dot.GetComponent<RectTransform> ();
				rect.anchorMin = new Vector2 (0, 1);
				rect.anchorMax = new Vector2 (0, 1);
				dot.transform.localScale = new Vector3 (1, 1, 1);
				// The second stave's dots repeat the first pair, shifted down by one stave height
				// plus the stave gap: 140 + 160 = 300 with the defaults.
				dot.transform.localPosition = new Vector3 (_linePosition.x - 30 * side, _linePosition.y - 1.5f * _info._lineInterval -4*_info._lineInterval -_info._staveInterval, 0);
				dot.color = Color.black;


				dot = GameObject.Instantiate (GameObject.Find ("ImagePrefab").GetComponent ("Image") as Image);
				dot.sprite = Resources.Load ("Texture/Notes/圆", typeof(Sprite)) as Sprite;
				dot.transform.SetParent (GameObject.Find ("scrollContent").transform);
				dot.SetNativeSize ();
				rect = dot.GetComponent<RectTransform> ();
				rect.anchorMin = new Vector2 (0, 1);
				rect.anchorMax = new Vector2 (0, 1);
				dot.transform.localScale = new Vector3 (1, 1, 1);
				dot.transform.localPosition = new Vector3 (_linePosition.x - 30 * side, _linePosition.y - 2.5f * _info._lineInterval -4*_info._lineInterval -_info._staveInterval, 0);
				dot.color = Color.black;
			}
	

		}
		/// <summary>
		/// Two single strokes 12 units apart, the second one left of the anchor.
		/// </summary>
		void SegmentBarLine ()
		{
			List<Vector3> list = new List<Vector3> ();
			list.Add(_linePosition);
			list.Add(new Vector3(_linePosition.x,_linePosition.y - _height,0));
			LineUtils.Line (_canvas, "Normal Barline", list, Color.black, 3);
			list.Clear();

			list.Add(new Vector3(_linePosition.x - 12,_linePosition.y));
			list.Add(new Vector3(_linePosition.x - 12,_linePosition.y - _height,0));
			LineUtils.Line (_canvas, "Normal Barline", list, Color.black, 3);
		}
	}
}
