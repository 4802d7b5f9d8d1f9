// Stand-in for the outside TextSize helper: measures text with the same per-character metric that the
// engine stand-in's Renderer.bounds uses for the TextMesh.
using UnityEngine;

public class TextSize
{
	readonly TextMesh textMesh;

	public TextSize(TextMesh textMesh)
	{
		this.textMesh = textMesh;
	}

	public float GetTextWidth(string text)
	{
		return textMesh.Measure(text);
	}
}
