/*
 * Wraps a TextMesh or SpriteText on the same object behind one Text property. TextMesh text goes
 * through NBidi's logical-to-visual reordering. Multiline labels are first word-wrapped to the
 * width the text had when Setup measured it, while SpriteText gets the value unchanged.
 */
using UnityEngine;
using System;
using NBidi;

public class Label : MonoBehaviour{
    public TextMesh textMesh;
	
	public bool multiline;
	public float maxWidth;
	
	public SpriteText spriteText;
	public Localizer localizer;
	
	TextSize textSize;
	
	public void Setup(){
		textMesh = gameObject.GetComponent<TextMesh>();
		localizer = gameObject.GetComponent<Localizer>();
		if( textMesh != null ){
			// Text containing a newline or a literal backslash-n marks the label multiline and
			// fixes its wrap width at the current rendered width.
			if( textMesh.text.Contains( Environment.NewLine ) || textMesh.text.Contains( "\\n" ) ){
				multiline = true;
				var w = renderer.bounds.size.x;
				Debug.LogWarning( "Size for " + gameObject.name + " " + w );
				maxWidth = w;
			}
		}
		spriteText = gameObject.GetComponent<SpriteText>();
	}
	
	public string Text{
		get{
			if( textMesh != null ){
				return textMesh.text;
			} else {
				return spriteText.Text;
			}
		}
		set{
			// A multiline label with no measured width is set up again before wrapping.
			if( multiline && maxWidth == 0 ){
				Setup();
			}
			if( textMesh != null ){
				if( multiline ){
			        textMesh.text = NBidi.NBidi.LogicalToVisual( ResolveTextSize( value ) );
				} else {
			        textMesh.text = NBidi.NBidi.LogicalToVisual( value );
				}
			}
			if( spriteText != null ){
				spriteText.Text = value;
			}
		}
	}
	
	private string ResolveTextSize( string input ){	
		if( textSize == null ){
			textSize = new TextSize( textMesh );
		}

		var textArray = new string[]{};
		if( !localizer.letterWordWrap ){
			textArray = input.Split(new char[] {' '});
		} else {
			// Splitting on an empty pattern breaks the text into single characters, for scripts
			// that wrap per letter.
			textArray = System.Text.RegularExpressions.Regex.Split( input, string.Empty );
		}
		
		string output = string.Empty;
		string tempString = string.Empty;
		
		foreach (string tempWord in textArray){
			var w = textSize.GetTextWidth (tempString + " " + tempWord);
			// Widths up to 1% over the limit still fit, to absorb float error.
			if( w > maxWidth * 1.01f ) //float error
			{
				output = output + tempString + "\n";
				tempString = tempWord;
			} else {
				if( !localizer.letterWordWrap ){
					tempString = tempString + " " + tempWord;
				} else {
					tempString += tempWord;
				}
			}
		}
			
		output += tempString;
		
		if( localizer.letterWordWrap ){
			return output;
		}
		// Drops the leading space from the first word; with words "aa bb cc" where "aa bb cc" is
		// too wide, output becomes " aa bb\ncc" and then "aa bb\ncc".
		return output.Substring( 1, output.Length - 1 );
	}
}
