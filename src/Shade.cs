/*
 * Draws a plain quad in the graphic's colour that exactly fills its RectTransform.
 */
using UnityEngine;
using UnityEngine.UI;

public class Shade : Graphic {

	protected override void OnPopulateMesh (VertexHelper vh) {
		Vector2 p1 = Vector2.zero;
		Vector2 p2 = Vector2.one;

		// Subtracting the pivot before scaling puts the corners in local space; with pivot 0.5 and
		// a 100x40 rect, p1 becomes (-50,-20) and p2 (50,20).
		p1.x -= rectTransform.pivot.x;
		p1.y -= rectTransform.pivot.y;

		p2.x -= rectTransform.pivot.x;
		p2.y -= rectTransform.pivot.y;

		p1.x *= rectTransform.rect.width;
		p1.y *= rectTransform.rect.height;

		p2.x *= rectTransform.rect.width;
		p2.y *= rectTransform.rect.height;

		vh.Clear();

		UIVertex vert = UIVertex.simpleVert;
		
		vert.position = new Vector2(p1.x, p1.y);
		vert.color = color;
		vh.AddVert(vert);
		
		vert.position = new Vector2(p1.x, p2.y);
		vert.color = color;
		vh.AddVert(vert);
		
		vert.position = new Vector2(p2.x, p2.y);
		vert.color = color;
		vh.AddVert(vert);
		
		vert.position = new Vector2(p2.x, p1.y);
		vert.color = color;
		vh.AddVert(vert);
		
		// Vertices run bottom-left, top-left, top-right, bottom-right, so these two triangles
		// cover the quad.
		vh.AddTriangle(0, 1, 2);
		vh.AddTriangle(2, 3, 0);		
	}	
}
