using UnityEngine;
/// <summary>
/// Swaps background sprites when the biome changes; bg1 holds the outgoing scene and bg2 the
/// incoming one, and the animator crossfades between them.
/// </summary>
public class BackgroundSpriteChange : MonoBehaviour
{                                   // Сцена бег по лесу                             Сцена Космос
    public Sprite forest /* Спрайт леса и конфет */, candy /* Спрайт леса и кондитарской */, space /* Спрайт космоса и кондитарской */;
    public SpriteRenderer[] bg1 /* Массив спрайтов */, bg2 /* Массив спрайтов */;
    private Animator anim;

    /// <summary>
    /// The Animator is fetched here instead of in Awake because the biome event can fire as soon as
    /// this subscribes.
    /// </summary>
    private void OnEnable()
    {
        anim = GetComponent<Animator>();
        GameManagerController.onChangeBiom += Change;
    }

    private void OnDisable()
    {
        GameManagerController.onChangeBiom -= Change;
    }


    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    private void Change(Biom biom)
    {
        if (biom == Biom.forest)
        {
            foreach(var item in bg1)
            {
                item.sprite = forest;
            }
            anim.SetTrigger("bg1");
        }
        else if (biom == Biom.forestToCandy)
        {
            foreach (var item in bg1)
            {
                item.sprite = forest;
            }
            foreach (var item in bg2)
            {
                item.sprite = candy;
            }
            anim.SetTrigger("bg1ToBg2");
        }
        else if (biom == Biom.candyToSpace)
        {
            foreach (var item in bg1)
            {
                item.sprite = candy;
            }
            foreach (var item in bg2)
            {
                item.sprite = space;

                if (item.gameObject.GetComponent<Animator>() != null)
                {
                    item.gameObject.GetComponent<Animator>().SetTrigger("Stars");
                }
            }
            anim.SetTrigger("bg1ToBg2");
        }
    }

}
