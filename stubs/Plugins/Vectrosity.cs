// Stands in for the Vectrosity plug-in (VectorLine, the swipe trail in swipeScript.cs): a line renderer with
// nothing to draw on; it keeps the points and widths it is given.
using UnityEngine;

namespace Vectrosity {
	public enum LineType { Continuous }
	public enum Joins { Weld }

	public class VectorLine {
		public string name;
		public Vector3[] points;
		public float[] widths;
		public float lineWidth;
		public LineType lineType;
		public Joins joins;
		public Material material;
		public bool continuousTexture, smoothWidth, drawing3DAuto;
		public float maxWeldDistance;
		public int layer;

		public VectorLine(string name, Vector3[] points, Material material, float width, LineType lineType, Joins joins){
			this.name = name;
			this.points = points;
			this.material = material;
			lineWidth = width;
			this.lineType = lineType;
			this.joins = joins;
		}
		public void Draw3DAuto(){
			drawing3DAuto = true;
		}
		public void SetWidths(float[] widths){
			this.widths = widths;
		}
	}
}
