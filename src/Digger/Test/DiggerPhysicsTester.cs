/*
 * Draws editor gizmos for three parallel 400-unit rays along +Z at x = 20, 60 and 100, marking
 * hits from the single-hit, all-hits and buffer-filling raycast calls in turn.
 */
using UnityEngine;

namespace Digger.Test {
    
    public class DiggerPhysicsTester : MonoBehaviour {
        private void OnDrawGizmos() {
            Ray r = new Ray(new Vector3(20, 5, 0), Vector3.forward);
            Gizmos.DrawLine(r.origin, r.origin + r.direction * 400);

            // Only the nearest hit is marked, with a unit cube.
            if (Physics.Raycast(r, out RaycastHit hit, 400)) Gizmos.DrawCube(hit.point, Vector3.one);

            r = new Ray(new Vector3(60, 5, 0), Vector3.forward);
            Gizmos.DrawLine(r.origin, r.origin + r.direction * 400);

            foreach (RaycastHit hit2 in Physics.RaycastAll(r, 400)) Gizmos.DrawSphere(hit2.point, 1);

            r = new Ray(new Vector3(100, 5, 0), Vector3.forward);
            Gizmos.DrawLine(r.origin, r.origin + r.direction * 400);

            RaycastHit[] results = new RaycastHit[1000];
            int hits = Physics.RaycastNonAlloc(r, results, 400);
            // Only the first hits entries are filled, and at most 1000 fit.
            for (int i = 0; i < hits; i++) Gizmos.DrawSphere(results[i].point, 1);
        }
    }
}
