/*
 * Swaps rock sprites to match the biome and fires Animator triggers. OnEnable subscribes Change to
 * GameManagerController.onChangeBiom and at once shows the current biome's sprite on rock1.
 * OnDisable unsubscribes, so a disabled object receives no biome events. Change handles later
 * switches. For a transition it loads the old sprite into rock1 and the new one into rock2 for the
 * animation.
 */
using UnityEngine;

public class StoneChangeSprite : MonoBehaviour
{

    public SpriteRenderer rock1;
    public SpriteRenderer rock2;
    public Sprite forest;
    public Sprite candy;
    public Sprite space;
    private Animator anim;

    private void Awake() {
        // Awake runs before OnEnable, so the Animator is cached before OnEnable first triggers it.
        anim = GetComponent<Animator>();
    }

    void OnEnable()
    {
        GameManagerController.onChangeBiom += Change;
        if (GameManagerController.biom == Biom.forest){
            rock1.sprite = forest;
            anim.SetTrigger("rock1");
        }else if(GameManagerController.biom == Biom.forestToCandy){
            rock1.sprite = candy;
            anim.SetTrigger("rock1");
        }else if(GameManagerController.biom == Biom.candyToSpace){
            rock1.sprite = space;
            anim.SetTrigger("rock1");
        }
    }

    void OnDisable()
    {
        GameManagerController.onChangeBiom -= Change;
    }
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    void Change(Biom biom)
    {
        if(biom == Biom.forest){
            rock1.sprite = forest;
            anim.SetTrigger("rock1");
        }else if(biom == Biom.forestToCandy){
            // A transition puts the previous biome's sprite on rock1 and the next biome's on
            // rock2, so "rock1ToRock2" can animate from one to the other.
            rock1.sprite = forest;
            rock2.sprite = candy;
            anim.SetTrigger("rock1ToRock2");
        } else if (biom == Biom.candyToSpace){
            rock1.sprite = candy;
            rock2.sprite = space;
            anim.SetTrigger("rock1ToRock2");
        }
    }

}
