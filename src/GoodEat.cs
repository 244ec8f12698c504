/*
 * Makes a food item a pickup. Every frame it tests a 0.2-unit circle for the player layer, and
 * while neither death flag is set it raises the shared speed, score, shaker count and multiplier.
 * It then spawns an effect, plays a sound and returns itself to the pool.
 */
using UnityEngine;

public class GoodEat : MonoBehaviour {
    public LayerMask maskPlayer;
    private Collider2D col;

    private void Update(){
        col = Physics2D.OverlapCircle(transform.position, 0.2f, maskPlayer);

        if (col != null && !GameManagerController.dead && !GameManagerController.dead2 && gameObject.tag == "GoodEat"){
            if(GameManagerController.speed < GameManagerController.maxSpeed)
                GameManagerController.speed += 0.25f;
            
            // Pooled copies keep the prefab name, so this name test works on them. The gold item
            // scores three times as much and resets obesity to zero.
            if (gameObject.name == "Gold_Shaker"){
                GameManagerController.score += 150 * GameManagerController.Mult;
                GameManagerController.degreeOfObesity = 0; 
                GameManagerController.ShakerScore += 3;
            }
            else{
                GameManagerController.score += 50 * GameManagerController.Mult;
                GameManagerController.ShakerScore += 1;
            }

            // This runs before the decrement, so eating at obesity 1 drops it to 0 but raises Mult
            // only on the next pickup. Mult rises in steps of 0.5 and stops at 3; for example, 2.5
            // becomes 3.
            if (GameManagerController.degreeOfObesity == 0 && GameManagerController.Mult < 3)
                GameManagerController.Mult += 0.5f;

            if (GameManagerController.degreeOfObesity > 0)
                GameManagerController.degreeOfObesity--;

            // The effect is parented to the food's anchor so it scrolls with the platform.
            var effect = PoolManager.GetObject("Effect", gameObject.transform.position);
            if(effect != null)
                effect.transform.SetParent(gameObject.transform.parent);
            
            if (CameraController.audioEnabled){
                var t = GameManagerController.instance.GetComponent<AudioSource>();
                t.clip = GameManagerController.instance.clips[0];
                t.Play();
            }

            // Deactivating at once stops the next frame's overlap test from scoring the same item
            // twice.
            GetComponent<PoolObject>().ReturnToPool();
        }
    }
}
