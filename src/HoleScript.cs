/*
 * Starts the hole death. On trigger it halts scrolling and sets dead2, then one physics step later
 * it snaps the player to the hole's x.
 */
using System.Collections;
using UnityEngine;

public class HoleScript : MonoBehaviour {
    private void OnTriggerEnter2D(Collider2D collision){
        if (collision.tag == "Player" && !GameManagerController.dead2)
            StartCoroutine(TeleportToHole(collision.transform));
    }

    private IEnumerator TeleportToHole(Transform t){
        yield return new WaitForFixedUpdate();

        GameManagerController.speed = 0;
        GameManagerController.dead2 = true;

        // RaccoonController pins the player's x to 0 until dead2 is set, so the snap waits a
        // physics step to avoid being overwritten.
        yield return new WaitForFixedUpdate();

        t.position = new Vector3(transform.position.x, t.position.y, t.position.z);
        t.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
    }
}
