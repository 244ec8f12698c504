/*
 * Keeps one persistent object across scene loads. On each Awake it picks the language from the
 * system language, then keeps the first instance and restores the audio setting from the
 * PlayerPrefs key "audio". Its static fields (audioEnabled, reload, language, onChangeLang)
 * outlive scene reloads and are read by GameManagerController and BadEat. Biome changes play
 * camera animator triggers.
 */
using UnityEngine;

public class CameraController : MonoBehaviour
{
    public static CameraController instance;
    public static bool audioEnabled = true;
    public static ChangeLang onChangeLang;
    /// <summary>
    /// RestartLevel sets reload to true and ReloadGame sets it to false.
    /// GameManagerController.LoadGame reads it to skip the menu.
    /// </summary>
    public static bool reload;
    public static Language language;
    private Animator anim;
    public delegate void ChangeLang(Language lang);

    void Awake()
    {
        if (Application.systemLanguage == SystemLanguage.Russian)
        {
            language = Language.ru;
        }
        else language = Language.en;
        // After a scene reload, the new copy finds instance already set and destroys itself, so
        // only the first object's animator and audio stay in use.
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(instance);
            anim = GetComponent<Animator>();
            

            // A stored 1 plays the AudioSource and a stored 0 stops it. If the key is missing, 1
            // is written and audioEnabled keeps its default of true.
            if (PlayerPrefs.HasKey("audio"))
            {
                int i = PlayerPrefs.GetInt("audio");

                if (i == 1)
                {
                    audioEnabled = true;
                    GetComponent<AudioSource>().Play();
                }
                else if (i == 0)
                {
                    audioEnabled = false;
                    GetComponent<AudioSource>().Stop();
                }
            }
            else PlayerPrefs.SetInt("audio", 1);

            PlayerPrefs.Save();
        }
        else
        {
            DestroyImmediate(gameObject);
        }
    }

    private void OnEnable()
    {
        GameManagerController.onChangeBiom += Change;
    }

    private void OnDisable()
    {
        GameManagerController.onChangeBiom -= Change;
    }



    private void Change(Biom biom)
    {
        if (biom == Biom.forest)
        {
            anim.SetTrigger("forest");
        }
        else if (biom == Biom.forestToCandy)
        {
            anim.SetTrigger("forestToCandy");
        }
        else if (biom == Biom.candyToSpace)
        {
            anim.SetTrigger("candyToSpace");
        }
    }
}
