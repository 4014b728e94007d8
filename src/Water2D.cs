/*
 * Simulates a water surface as a row of columns on springs: each physics step pulls every height
 * toward 1, damps its speed and evens it with its neighbours, and MoveSpring adds speed to one
 * column.
 */
using UnityEngine;

public class Water2D : MonoBehaviour {
	public class Column {
		public float Height = 1f;
		public float Speed;
	}
	
	public float width = 3f;
	public int columnCount = 60;
	public float idleFactor = 0.015f;
	public float tension = 0.025f;
	public float damping = 0.025f;
	public float spread = 0.25f;
	
	public Column[] columns;

	//------------------------------------------------------------------
	void Awake() {
		columns = new Column[columnCount];
		for (int i = 0; i < columns.Length; i++) {
			columns[i] = new Column();
		}
	}
	//------------------------------------------------------------------
	public void MoveSpring(int inx, float speed) {
		if (inx >= 0 && inx < columns.Length)
			columns[inx].Speed += speed;
	}
	//------------------------------------------------------------------
	public void resetWater() {
		for (int i = 0; i < columns.Length; i++) {
			columns[i].Height = 1f;
			columns[i].Speed = 0f;
		}
	}
	//------------------------------------------------------------------
	void FixedUpdate() {
		for (int i = 0; i < columns.Length; i++) {
			float h = columns[i].Height;
			float left = i > 0 ? columns[i-1].Height : h;
			float right = i < columns.Length-1 ? columns[i+1].Height : h;
			
			// An edge column uses its own height for the missing neighbour. E.g. h 1.2 with
			// neighbours 1 and speed 0: 0.025 * -0.2 + 0.25 * -0.4 = -0.105.
			columns[i].Speed += tension * (1f - h) - damping * columns[i].Speed + spread * (left + right - 2f * h);
		}
		// Heights change only after every speed is set, so all columns read the same step's
		// heights.
		for (int i = 0; i < columns.Length; i++) {
			columns[i].Height += columns[i].Speed;
		}
	}
}
