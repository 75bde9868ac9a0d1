// Replacement for 2D Toolkit: tk2dTextMesh, holding text, colour, scale and anchor, and estimating its size; nothing is drawn.
using System.Text;
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
public class tk2dTextMesh : MonoBehaviour {
	// Estimated glyph size in world units at scale 1.
	public const float CharWidth = 16f;
	public const float LineHeight = 32f;

	[SerializeField] string _text = "";
	[SerializeField] int _maxChars = 16;
	[SerializeField] Color _color = Color.white;
	[SerializeField] Vector3 _scale = Vector3.one;
	[SerializeField] TextAnchor _anchor = TextAnchor.LowerLeft;
	[SerializeField] int _wordWrapWidth;

	public string text {
		get { return _text; }
		set { _text = value ?? ""; ForceBuild(); }
	}

	public int maxChars {
		get { return _maxChars; }
		set { _maxChars = Mathf.Max(0, value); ForceBuild(); }
	}

	public Color color {
		get { return _color; }
		set { _color = value; }
	}

	public Vector3 scale {
		get { return _scale; }
		set { _scale = value; ForceBuild(); }
	}

	public TextAnchor anchor {
		get { return _anchor; }
		set { _anchor = value; ForceBuild(); }
	}

	/// <summary>
	/// Stored only; unlike 2D Toolkit, no wrapping is applied to the text or to its estimated size.
	/// </summary>
	public int wordWrapWidth {
		get { return _wordWrapWidth; }
		set { _wordWrapWidth = value; }
	}

	// What the mesh shows: the text without inline colour codes, cut after maxChars characters.
	public string VisibleText {
		get { return Format(_text, _maxChars); }
	}

	public void Commit() {
		ForceBuild();
	}

	public void ForceBuild() {
		MeshRenderer meshRenderer = GetComponent<MeshRenderer>();
		if (meshRenderer == null) return;
		meshRenderer.localBounds = EstimateBounds(VisibleText);
	}

	public Bounds GetEstimatedMeshBoundsForString(string str) {
		return EstimateBounds(Format(str, int.MaxValue));
	}

	/// <summary>
	/// Size uses the fixed CharWidth and LineHeight, not font metrics, e.g. "ab\ncde" at scale 1
	/// gives 48 by 64, and LowerLeft centres it at (24, 32).
	/// </summary>
	Bounds EstimateBounds(string shown) {
		string[] lines = shown.Split('\n');
		int longest = 0;
		foreach (string line in lines) longest = Mathf.Max(longest, line.Length);
		float w = longest * CharWidth * Mathf.Abs(_scale.x);
		float h = (shown.Length == 0 ? 0 : lines.Length) * LineHeight * Mathf.Abs(_scale.y);

		float x, y;
		switch (_anchor) {
			case TextAnchor.UpperLeft: case TextAnchor.MiddleLeft: case TextAnchor.LowerLeft: x = w / 2f; break;
			case TextAnchor.UpperRight: case TextAnchor.MiddleRight: case TextAnchor.LowerRight: x = -w / 2f; break;
			default: x = 0f; break;
		}
		switch (_anchor) {
			case TextAnchor.UpperLeft: case TextAnchor.UpperCenter: case TextAnchor.UpperRight: y = -h / 2f; break;
			case TextAnchor.LowerLeft: case TextAnchor.LowerCenter: case TextAnchor.LowerRight: y = h / 2f; break;
			default: y = 0f; break;
		}
		return new Bounds(new Vector3(x, y, 0f), new Vector3(w, h, 0f));
	}

	// Drops ^CRRGGBBAA / ^cRGBA codes, turns ^^ into ^, and keeps at most max characters.
	static string Format(string s, int max) {
		if (string.IsNullOrEmpty(s)) return "";
		StringBuilder sb = new StringBuilder();
		int count = 0;
		for (int i = 0; i < s.Length && count < max; i++) {
			char c = s[i];
			if (c == '^' && i + 1 < s.Length) {
				char code = s[i + 1];
				if (code == 'C') { i += 9; continue; }
				if (code == 'c') { i += 5; continue; }
				if (code == '^') i++;
			}
			sb.Append(c);
			if (c != '\n') count++;
		}
		return sb.ToString();
	}
}
