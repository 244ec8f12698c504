/*
 * Moves one pooled platform left at the shared speed, skins it for the current biome, and recycles
 * it together with its food and traps once it passes x = -15. While enabled it listens to
 * GameManagerController.onChangeBiom, so a biome change repaints the sprite blocks and triggers
 * the block animation.
 */
using System.Collections;
using UnityEngine;

public class PlatformScroller : MonoBehaviour{
    private PoolObject _pObj;
    public SpriteRenderer sprRendBlock1;
    public SpriteRenderer sprRendBlock2;
    public SpriteRenderer sprRenChildBlock1;
    public SpriteRenderer sprRenChildBlock2;
    public Sprite forest;
    public Sprite candy;
    public Sprite space;
    public Sprite forest2;
    public Sprite candy2;
    public Sprite space2;
    public GameObject bonus;
    private Transform[] _bonusT;
    public GameObject trap;
    private Transform[] _trap;
    private Transform myTrans;
    private Rigidbody2D rb2d;
    private Animator anim;

    private void Start(){
        _pObj = GetComponent<PoolObject>();
    }

    private void OnEnable(){
        // The handler is added on each enable and removed in OnDisable, so a reused platform holds
        // only one subscription at a time.
        GameManagerController.onChangeBiom += Change;

        //Меняем задний фон в зависимости от bioma
        if (GameManagerController.biom == Biom.forest){
            sprRendBlock1.sprite = forest;
            sprRenChildBlock1.sprite = forest2;

            // Awake runs before OnEnable, so anim is already set here. During a transition, a
            // newly spawned platform shows only the destination biome, on block 1.
            anim.SetTrigger("Block1");
        }
        else if (GameManagerController.biom == Biom.forestToCandy){
            sprRendBlock1.sprite = candy;
            sprRenChildBlock1.sprite = candy2;
            
            anim.SetTrigger("Block1");
        }
        else if (GameManagerController.biom == Biom.candyToSpace){
            sprRendBlock1.sprite = space;
            sprRenChildBlock1.sprite = space2;

            anim.SetTrigger("Block1");
        }
    }

    private void OnDisable(){
        GameManagerController.onChangeBiom -= Change;
    }

    private void Awake(){
        if (bonus != null)
            _bonusT = bonus.GetComponentsInChildren<Transform>();

        myTrans = GetComponent<Transform>();
        rb2d = GetComponent<Rigidbody2D>();
        anim = GetComponent<Animator>();
    }

    private void FixedUpdate(){
        // Only the horizontal velocity comes from the shared speed; y is forced to 0 each physics
        // step.
        rb2d.velocity = new Vector2(-1 * GameManagerController.speed, 0);

        // ReturnToPool parks the platform away from this threshold and deactivation stops
        // FixedUpdate, so the recycle runs once per trip.
        if (myTrans.position.x < -15)
            StartCoroutine(ReturnBonusToPool());
    }

    //Возвращает ненужные объекты в пул
    private IEnumerator ReturnBonusToPool(){
        if (bonus != null){
            _bonusT = bonus.GetComponentsInChildren<Transform>();

            // GetComponentsInChildren also returns the anchors themselves, so the tag test limits
            // the returns to spawned items.
            foreach (var i in _bonusT)
                if (i.tag == "GoodEat" || i.tag == "BadEat")
                    i.GetComponent<PoolObject>().ReturnToPool();
        }

        if (trap != null){
            _trap = trap.GetComponentsInChildren<Transform>();

            foreach (var i in _trap)
                if (i.tag == "trap")
                    i.GetComponent<PoolObject>().ReturnToPool();
        }

        // All the work above finishes at once; the coroutine yields only after the platform is
        // already back in the pool.
        _pObj.ReturnToPool();

        yield return null;
    }

    //Функция вызывается GameManager-ом, в момент перехода в новый bioma
    private void Change(Biom biom){
        if (biom == Biom.forest){
            sprRendBlock1.sprite = forest;
            sprRenChildBlock1.sprite = forest2;
            
            anim.SetTrigger("Block1");
        }

        else if (biom == Biom.forestToCandy){
            // During a transition, block 1 keeps the old biome and block 2 gets the new one before
            // Block1ToBlock2 plays. The forest case uses block 1 alone.
            sprRendBlock1.sprite = forest;
            sprRenChildBlock1.sprite = forest2;

            sprRendBlock2.sprite = candy;
            sprRenChildBlock2.sprite = candy2;

            anim.SetTrigger("Block1ToBlock2");
        }

        else if (biom == Biom.candyToSpace){
            sprRendBlock1.sprite = candy;
            sprRenChildBlock1.sprite = candy2;

            sprRendBlock2.sprite = space;
            sprRenChildBlock2.sprite = space2;

            anim.SetTrigger("Block1ToBlock2");
        }
    }
}
