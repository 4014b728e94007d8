/*
 * Groups the GUI items of one row in a score or statistics list under a root transform. setup
 * places the root at a position offset in y and binds each child to a slot by its object name.
 * scaleUp eases the bound items toward their original scale on each call and reports progress.
 * setScaleZero collapses the name, value and button items for the next grow-in.
 */
using UnityEngine;

public class scoreItem {
		
	public Transform root;
	public GUIItem name;
	public GUIItem number;
	public GUIItem value1;
	public GUIItem value2;
	public GUIItem line;
	public GUIItem button;
	
	
	/// <summary>
	/// Eases items using score.deltaTime. Returns name's x scale as a fraction of its original,
	/// rising toward 1, for use as progress. name must be bound, unlike the null-checked items;
	/// line is never scaled.
	/// </summary>
	public float scaleUp() {
		float scaleMult = 15f;
		
		if ( name != null ) name.setScale( Vector3.Lerp( name.transform.localScale, name.origScale, score.deltaTime * scaleMult ) );
		if ( number != null ) number.setScale( Vector3.Lerp( number.transform.localScale, number.origScale, score.deltaTime * scaleMult ) );
		if ( value1 != null ) value1.setScale( Vector3.Lerp( value1.transform.localScale, value1.origScale, score.deltaTime * scaleMult ) );
		if ( value2 != null ) value2.setScale( Vector3.Lerp( value2.transform.localScale, value2.origScale, score.deltaTime * scaleMult ) );
		if ( button != null ) button.setScale( Vector3.Lerp( button.transform.localScale, button.origScale, score.deltaTime * scaleMult ) );
		
		return name.transform.localScale.x / name.origScale.x;
	}
	
	/// <summary>
	/// Leaves number and line at their current scale.
	/// </summary>
	public void setScaleZero() {
		if ( name != null ) name.setScale( Vector3.zero );
		if ( value1 != null ) value1.setScale( Vector3.zero );
		if ( value2 != null ) value2.setScale( Vector3.zero );
		if ( button != null ) button.setScale( Vector3.zero );
	}
	
	public void setup( Vector3 pos, float yVal ) {	
		
		// pos is a copy because Vector3 is a struct, so the caller's vector is unchanged.
		pos.y += yVal;
	
		root.position = pos;
		// Pairs of children share a slot: "distance" and "value" both fill value1, and "name" and
		// "stat" both fill name. If a row has both of a pair, the later child wins. Unmatched
		// children are ignored, and each bound item is enabled.
		foreach( Transform obj in root ) {
			if ( obj.gameObject.name == "_GUI_highscores_line" ) {
				this.line = new GUIItem( obj.gameObject );
				this.line.set( true );
				continue;
			}
			if ( obj.gameObject.name == "_GUI_highscores_distance" ) {
				this.value1 = new GUIItem( obj.gameObject );
				this.value1.set( true );
				continue;
			}
			if ( obj.gameObject.name == "_GUI_highscores_name" ) {
				this.name = new GUIItem( obj.gameObject );
				this.name.set( true );
				continue;
			}
			if ( obj.gameObject.name == "_GUI_highscores_stat" ) {
				this.name = new GUIItem( obj.gameObject );
				this.name.set( true );
				continue;
			}
			if ( obj.gameObject.name == "_GUI_highscores_value" ) {
				this.value1 = new GUIItem( obj.gameObject );
				this.value1.set( true );
				continue;
			}
			if ( obj.gameObject.name == "_GUI_highscores_number" ) {
				this.number = new GUIItem( obj.gameObject );
				this.number.set( true );
				continue;
			}
			if ( obj.gameObject.name == "_GUI_highscores_score" ) {
				this.value2 = new GUIItem( obj.gameObject );
				this.value2.set( true );
				continue;
			}
		}
	}	
}
