/*
 * Draws a win line over a grid of symbol positions with pooled LineRenderer objects, and places a
 * label showing the win next to the line's start. Callers first supply symbol positions and line
 * routes, each route being a list of indices into the positions. ShowWinLine then breaks the
 * chosen route into segments and frames each winning symbol, and Clear returns every renderer used
 * to the pool. GetLineRenderer takes a renderer from the pool or creates one, and each drawing
 * method records it in the active list so Clear can hand it back.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace SolleLor {
	public class LinesController : MonoBehaviour {
		/// <summary>
		/// Indexed by line number, so ShowWinLine only accepts line numbers below the 50 entries
		/// here.
		/// </summary>
		private static readonly string[] LINES_COLORS = {
			"ffff05", "90f5e4", "fd48ff", "ff070c", "faff00",
			"ff868e", "ffff05", "03c30e", "f6ffec", "00ffb1",
			"00ff00", "ffdffd", "fdedf4", "ff500c", "a7ff83",
			"00928a", "77ffff", "ff88fc", "ffff91", "b6fffd",
			"ff4e93", "e76361", "fff100", "00d6ff", "f49b1a",
			"d0ff00", "e5ce00", "8dfffd", "ff4d97", "732aff",
			"e6d355", "ff009a", "0097f2", "fd5bff", "005cff",
			"6cea00", "f8fffd", "fdf93b", "068761", "1314db",
			"d9d322", "8de3c9", "f6ffb2", "fdabce", "009dff",
			"db2b13", "f3fdf5", "009641", "8c61ff", "4be3c9"
		};
		/// <summary>
		/// Must keep the same length and order as LINES_COLORS, since both are read with the same
		/// line number; each entry is the label text color for that line.
		/// </summary>
		private static readonly string[] LINES_WIN_COLORS = {
			"000000", "000000", "ffffff", "ffffff", "000000",
			"ffffff", "000000", "ffffff", "000000", "000000",
			"000000", "000000", "000000", "ffffff", "000000",
			"ffffff", "000000", "000000", "000000", "000000",
			"ffffff", "ffffff", "000000", "ffffff", "ffffff",
			"000000", "000000", "000000", "ffffff", "ffffff",
			"000000", "ffffff", "ffffff", "000000", "ffffff",
			"000000", "000000", "000000", "ffffff", "ffffff",
			"000000", "000000", "000000", "000000", "000000",
			"ffffff", "000000", "ffffff", "ffffff", "000000"
		};

		/// <summary>
		/// Template cloned by GetLineRenderer whenever the pool is empty.
		/// </summary>
		public LineRenderer lineRendererPrefab;

		/// <summary>
		/// Size of one symbol in the same units as the positions; segments end at symbol edges and
		/// frames span this size.
		/// </summary>
		public float symbolWidth;
		public float symbolHeight;

		/// <summary>
		/// Clear tolerates these being unset, but ShowWinLine uses them directly, so they must be
		/// assigned before it runs.
		/// </summary>
		public Text LineWinTF { get; set; }
		public Image LineWinBG { get; set; }

		private Vector2[] _positions;
		/// <summary>
		/// Each route holds indices into _positions, in drawing order.
		/// </summary>
		private int[][] _linesRoutes;

		/// <summary>
		/// A renderer is in at most one of these lists at a time: active while shown, pooled while
		/// hidden with no points.
		/// </summary>
		private List<LineRenderer> _activeDrawers = new List<LineRenderer> ();
		private List<LineRenderer> _drawersPool = new List<LineRenderer> ();


		private void OnDestroy () {
			// Clear runs first so active renderers join the pool and are destroyed with it.
			Clear ();
			while (_drawersPool.Count > 0) {
				Destroy (_drawersPool [0].gameObject);
				_drawersPool.RemoveAt (0);
			}
		}


		//
		// PUBLIC

		public void SetSymbolsPositions (Vector2[] positions) {
			_positions = positions;
		}

		public void SetLinesRoutes (int[][] routes) {
			_linesRoutes = routes;
		}

		public int[] GetLineRoute (int lineNum) {
			return _linesRoutes [lineNum];
		}

		// очищение экрана после отображения выигрышной линии
		public void Clear () {
			if (LineWinBG != null) {
				LineWinBG.gameObject.SetActive (false);
			}
			if (LineWinTF != null) {
				LineWinTF.gameObject.SetActive (false);
			}
			// Draining from the front empties the list; each renderer is reset to zero points and
			// hidden before pooling, so a reused one starts blank.
			while (_activeDrawers.Count > 0) {
				LineRenderer drawer = _activeDrawers [0];
				_activeDrawers.Remove (drawer);
				drawer.positionCount = 0;
				drawer.gameObject.SetActive (false);
				_drawersPool.Add (drawer);
			}
		}

		// отображение линии выигрыша
		public void ShowWinLine (int lineNum, int from, int count, long win, int mult) {
			// lineNum indexes both the routes and the two color tables.
			int[] lineRoute = _linesRoutes [lineNum];
			Clear ();
			LineWinBG.gameObject.SetActive (true);
			LineWinTF.gameObject.SetActive (true);
			Color32 lineColor = ColorHelper.HexToColor (LINES_COLORS [lineNum]);
			// The line starts 0.1 beyond the left edge of the first symbol.
			List<Vector3> linePoints = new List<Vector3> () {
				new Vector3 (_positions [lineRoute [0]].x - symbolWidth / 2 - 0.1f, _positions [lineRoute [0]].y, 0)
			};
			// The label sits at the first symbol's position scaled by 150, shifted by -105 when
			// the first route index is divisible by 3 and by 75 otherwise; for example, index 3
			// gives -105 and index 4 gives 75.
			LineWinBG.transform.localPosition = new Vector3 (_positions [lineRoute [0]].x * 150, _positions [lineRoute [0]].y * 150 + (lineRoute [0] % 3 == 0 ? -105 : 75), LineWinBG.transform.localPosition.z);
			LineWinBG.color = lineColor;
			LineWinTF.color = ColorHelper.HexToColor (LINES_WIN_COLORS [lineNum]);
			LineWinTF.text = Numbers.SplitNumberBy3Digits (win);

			if (mult > 1) {
				LineWinTF.text += " x " + mult.ToString ();
			}
			// Symbols outside from..from+count-1 add their center as a bend point. For a symbol
			// inside that range, the points gathered so far end at its left edge and are drawn as
			// one segment, the symbol is framed, and a new segment starts at its right edge. With
			// from 0 and count 2 on a five-symbol route, this draws start to symbol 0, symbol 0 to
			// symbol 1, then symbol 1 through the centers of symbols 2 to 4 to the end.
			for (int i = 0; i < lineRoute.Length; i++) {
				if (i >= from && i < from + count) {
					float ty = _positions [lineRoute [i]].y;
					// The entry point moves half a symbol height toward the previous symbol's row,
					// so a segment arriving from a lower or higher symbol meets the frame at its
					// bottom or top edge. At i 0 there is no previous symbol, so the point keeps
					// the center height.
					if (i > 0) {
						if (_positions [lineRoute [i]].y > _positions [lineRoute [i - 1]].y) {
							ty -= (symbolHeight / 2);
						} else if (_positions [lineRoute [i]].y < _positions [lineRoute [i - 1]].y) {
							ty += (symbolHeight / 2);
						}
					}
					linePoints.Add (new Vector3 (_positions [lineRoute [i]].x - symbolWidth / 2, ty, 0));
					DrawLine (linePoints, lineColor); // мигает текущий кусок линии
					DrawSymbolFrame (lineRoute [i], lineColor); // выигрышный символ тоже
					// дальше продолжение появившейся линии
					linePoints.Clear ();
					ty = _positions [lineRoute [i]].y;
					// The same shift for the exit point, toward the next symbol; the last symbol
					// has no next one and keeps its center height.
					if (i < lineRoute.Length - 1) {
						if (_positions [lineRoute [i + 1]].y > _positions [lineRoute [i]].y) {
							ty += (symbolHeight / 2);
						} else if (_positions [lineRoute [i + 1]].y < _positions [lineRoute [i]].y) {
							ty -= (symbolHeight / 2);
						}
					}
					linePoints.Add (new Vector3 (_positions [lineRoute [i]].x + symbolWidth / 2, ty, 0));
				} else {
					linePoints.Add (new Vector3 (_positions [lineRoute [i]].x, _positions [lineRoute [i]].y, 0));
				}
			}
			// The line ends 0.1 past the right edge of the last symbol, and the final segment is
			// drawn from whatever points remain.
			linePoints.Add (new Vector3 (_positions [lineRoute [lineRoute.Length - 1]].x + symbolWidth / 2 + 0.1f, _positions [lineRoute [lineRoute.Length - 1]].y, 0));
			DrawLine (linePoints, lineColor);
			linePoints.Clear ();
		}

		protected void DrawLine (List<Vector3> points, Color32 cl) {
			// Fewer than two points make no visible segment, so no renderer is taken.
			if (points == null || points.Count < 2) {
				return;
			}
			LineRenderer lineDrawer = GetLineRenderer ();
			lineDrawer.startColor = cl;
			lineDrawer.endColor = cl;
			lineDrawer.loop = false;
			lineDrawer.positionCount = points.Count;
			lineDrawer.SetPositions (points.ToArray ());
			lineDrawer.gameObject.SetActive (true);
			_activeDrawers.Add (lineDrawer);
		}

		public void DrawSymbolFrame (int index, Color32 cl) {
			// An unset position array or an out-of-range index draws nothing.
			if (_positions == null || index < 0 || index >= _positions.Length) {
				return;
			}
			LineRenderer lineDrawer = GetLineRenderer ();
			lineDrawer.startColor = cl;
			lineDrawer.endColor = cl;
			// loop closes the four corners into a rectangle around the symbol.
			lineDrawer.loop = true;
			Vector2 pos = _positions [index];
			Vector3[] corners = new Vector3[] {
				new Vector3 (pos.x - symbolWidth / 2, pos.y - symbolHeight / 2, 0),
				new Vector3 (pos.x - symbolWidth / 2, pos.y + symbolHeight / 2, 0),
				new Vector3 (pos.x + symbolWidth / 2, pos.y + symbolHeight / 2, 0),
				new Vector3 (pos.x + symbolWidth / 2, pos.y - symbolHeight / 2, 0),
			};
			lineDrawer.positionCount = corners.Length;
			lineDrawer.SetPositions (corners);
			lineDrawer.gameObject.SetActive (true);
			_activeDrawers.Add (lineDrawer);
		}
		protected LineRenderer GetLineRenderer () {
			LineRenderer lineDrawer;
			// Reuses the front pooled renderer, or otherwise clones the prefab as a child of this
			// object at its local origin. The caller must add it to _activeDrawers so Clear can
			// return it.
			if (_drawersPool.Count > 0) {
				lineDrawer = _drawersPool [0];
				_drawersPool.Remove (lineDrawer);
			} else {
				lineDrawer = Instantiate (lineRendererPrefab, Vector3.zero, Quaternion.identity, gameObject.transform);
				lineDrawer.transform.localPosition = Vector3.zero;
			}
			return lineDrawer;
		}
	}
}
