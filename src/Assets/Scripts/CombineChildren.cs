/*
 * Builds one mesh on this object from its own mesh and the meshes of all objects below it,
 * shifting each part by its offset from this object, hiding the child parts' renderers and then
 * setting done.
 */
using System.Collections.Generic;
using UnityEngine;

public class CombineChildren : MonoBehaviour {
	public bool done;

	// Merges the meshes of this object and its children into this object's mesh
	void Start () {
		var vertices = new List<Vector3>();
		var triangles = new List<int>();
		foreach (var filter in GetComponentsInChildren<MeshFilter>()) {
			// Indices are added before this part's vertices, so vertices.Count is where the part's
			// vertices will start: a second one-triangle part's 0, 1, 2 become 3, 4, 5.
			foreach (var index in filter.mesh.triangles) {
				triangles.Add(vertices.Count + index);
			}
			foreach (var vertex in filter.mesh.vertices) {
				vertices.Add(vertex + filter.transform.position - transform.position);
			}
			if (filter.transform != transform) {
				filter.renderer.enabled = false;
			}
		}
		var mesh = new Mesh();
		mesh.vertices = vertices.ToArray();
		mesh.triangles = triangles.ToArray();
		GetComponent<MeshFilter>().mesh = mesh;
		done = true;
	}
}
