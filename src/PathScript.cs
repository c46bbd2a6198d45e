/*
 * Draws editor gizmos for a path of child waypoints: a sphere at each and, if drawLine is set,
 * lines joining them in hierarchy order.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class PathScript : MonoBehaviour {
	
	Transform[] path;
	public Color rayColor;
	public bool drawLine = true;
	
	void OnDrawGizmos() {
		
		Gizmos.color = rayColor;
		Transform[] pathData = transform.GetComponentsInChildren<Transform>();
		var myList = new List<Transform>(pathData);
		
		// GetComponentsInChildren puts this object's own Transform first, so removing it leaves
		// only the waypoints.
		myList.RemoveAt(0);
		path = myList.ToArray();
		
		for(int i = 0; i < path.Length; i++) {
			Vector3 position = path[i].position;
			
			if (i > 0) {
				Vector3 prev = path[i-1].position;
				if (drawLine) {
					Gizmos.DrawLine(prev, position);
				}
			}
			Gizmos.DrawWireSphere(position, 3.0f);
			
		}
		
	}
	
}
