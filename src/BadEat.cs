/*
 * Handles a pooled bad-food pickup. When a collider on the player layers comes within 0.2 units of
 * it, the pickup slows the shared game speed, raises the obesity level, resets the score
 * multiplier, spawns an effect, plays a sound and returns itself to the pool. Its sprite follows
 * the biome: OnEnable reads the current GameManagerController.biom, and while the object is active
 * it listens to onChangeBiom. It unsubscribes in OnDisable, so an instance sitting in the pool
 * does not react to biome changes.
 */
using UnityEngine;

public class BadEat : MonoBehaviour
{
    public LayerMask maskPlayer;
    public SpriteRenderer eat1, eat2;
    public Sprite burger, frie, cake;
    private Collider2D col;
    private Animator anim;

    private void Awake()
    {
        // Awake runs before OnEnable, so anim is already set when OnEnable fires a trigger on it.
        anim = GetComponent<Animator>();
    }

    private void OnEnable()
    {
        GameManagerController.onChangeBiom += Change;
        // onChangeBiom fires only when the biome changes, so an object taken from the pool later
        // reads the current biome here: forest gives burger, forestToCandy gives frie,
        // candyToSpace gives cake.
        if (GameManagerController.biom == Biom.forest)
        {
            eat1.sprite = burger;
            anim.SetTrigger("Eat1");
        }
        else if (GameManagerController.biom == Biom.forestToCandy)
        {
            eat1.sprite = frie;
            anim.SetTrigger("Eat1");
        }
        else if (GameManagerController.biom == Biom.candyToSpace)
        {
            eat1.sprite = cake;
            anim.SetTrigger("Eat1");
        }
    }

    private void OnDisable()
    {
        GameManagerController.onChangeBiom -= Change;
    }

    // Update is called once per frame
    void Update()
    {
        col = Physics2D.OverlapCircle(transform.position, 0.2f, maskPlayer);
        // The tag check limits the penalty to objects tagged BadEat, and no penalty applies once
        // either player is dead.
        if (col != null && GameManagerController.dead == false && GameManagerController.dead2 == false /* Если не умер ни один игрок */ && gameObject.tag == "BadEat")
        {
            // Speed drops by 0.25 but never below minSpeed. For example, speed 3.2 with minSpeed 3
            // gives 2.95, which is below the minimum, so speed becomes 3. At obesity 3, speed goes
            // straight to minSpeed.
            if (GameManagerController.speed - 0.25f >= GameManagerController.minSpeed)
            {
                if (GameManagerController.degreeOfObesity == 3)
                {
                    GameManagerController.speed = GameManagerController.minSpeed;
                }
                else
                {
                    GameManagerController.speed -= 0.25f;
                }
            }
            else
            {
                GameManagerController.speed = GameManagerController.minSpeed;
            }

            // Obesity climbs from 0 to 3. A hit at level 3 sets dead instead, and
            // GameManagerController.Update turns that into the death sequence.
            if (GameManagerController.degreeOfObesity < 3)
            {
                GameManagerController.degreeOfObesity++;
            }
            else if (GameManagerController.degreeOfObesity == 3)
            {
                GameManagerController.dead = true;
            }

            GameManagerController.Mult = 1;

           // The effect is parented to this object's parent. The null check covers the pool
           // returning nothing.
           var _effect = PoolManager.GetObject("Effect", gameObject.transform.position);
            if(_effect != null)
            {
                _effect.transform.SetParent(gameObject.transform.parent);
            }

            if (CameraController.audioEnabled)
            {
                var aud = GameManagerController.instance.GetComponent<AudioSource>();
                aud.clip = GameManagerController.instance.clips[1];
                aud.Play();
            }
            // Returning the object here stops the overlap from matching again on the next frame.
            GetComponent<PoolObject>().ReturnToPool();
        }
    }

    /// <summary>
    /// For a transition biome, eat1 shows the outgoing food and eat2 the incoming one. For example,
    /// forestToCandy goes from burger to frie through Eat1ToEat2.
    /// </summary>
    private void Change(Biom biom)
    {
        if (biom == Biom.forest)
        {
            eat1.sprite = burger;
            anim.SetTrigger("Eat1");
        }
        else if (biom == Biom.forestToCandy)
        {
            eat1.sprite = burger;
            eat2.sprite = frie;
            anim.SetTrigger("Eat1ToEat2");
        }
        else if (biom == Biom.candyToSpace)
        {
            eat1.sprite = frie;
            eat2.sprite = cake;
            anim.SetTrigger("Eat1ToEat2");
        }
    }
}
