/*
 * Runs one game session and holds the static state that other components read and write: speed,
 * score, death flags, obesity and biome. Awake resets that state, because statics survive scene
 * reloads, and sets up the shop. Start loads records, shaker currency and the tutorial flag from
 * PlayerPrefs, then broadcasts the biome and language so subscribers set their first visuals. A
 * run starts either from Play (the menu slides away, then an optional tutorial) or, after
 * RestartLevel, from LoadGame through Begin. Both paths set begin, set speed to minSpeed and start
 * ChangeScoreUI. Update clamps speed, switches biome at score thresholds and handles death, the
 * end screen and leaderboard entry.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.EventSystems;
public class GameManagerController : MonoBehaviour
{
    private Text _scoreTxt;
    public static GameManagerController instance;
    /// <summary>
    /// These are static so pickups and particles can read and change them without a reference.
    /// </summary>
    public static float score, speed, degreeOfObesity;
    public static bool dead, dead2 /* Большой игрок*/;
    public static Biom biom;
    public static bool begin, paused;
    private Animator anim;
    /// <summary>
    /// isDead, showScore and disablePause are one-shot latches, so each death step in Update runs
    /// only once per scene.
    /// </summary>
    private bool isDead, showScore, disablePause;
    public static ChangeBiom onChangeBiom;
    public delegate void ChangeBiom(Biom biom);
    /// <summary>
    /// Update keeps speed between 3 and 8 only while it is positive. This leaves 0 before the start
    /// and -2 during the death slide untouched.
    /// </summary>
    public static float minSpeed = 3, maxSpeed = 8;
    public ParticleSystem butter, straw, star;
    /// <summary>
    /// Entries are added only when the score beats record[0] and are inserted at index 0. The array
    /// therefore stays in descending order, with record[0] as the best score.
    /// </summary>
    private float[] record /* Массив со списком рекордов */ = new float[5];
    private string[] playerName /* Имена игроков из списка рекордов */ = new string[5];
    public GameObject logo, buttonPlay, buttonLeaderboard, buttonSettings, setAndInfo, buttonExit;
    public Text v_score;
    public GameObject v_multipl, endGametable, leaderBoardImage, pause, pauseMenu;
    public Text endGameCurrentScore;
    public Image achive;
    public Sprite[] achiveSprites;
    public Text pauseCurrentScore, pauseBetterScore;
    public Text[] leaderBoardScores, leaderBoardNames;
    public GameObject InputNameBoard;
    public InputField InputText;
    public Sprite pauseSpr, resumeSpr;
    public AudioClip[] clips;
    private AudioSource audS;
    public GameObject shakerImage;
    public Text shakerCounter;
    public GameObject shop, shopButton; //объект shop игры
    public static float mult = 1;
    public GameObject tutorial; // объект tutorial игры
    public bool showTutor;

    /// <summary>
    /// The setter also pushes the value to the multiplier animator. It dereferences instance.anim,
    /// so it must not run before Awake assigns both.
    /// </summary>
    public static float Mult /* Множитель Score */ {
        get
        {
            return mult;
        }
        set
        {
            mult = value;
            if (instance.anim.isActiveAndEnabled)
            {
                instance.anim.SetFloat("Multiple", value);
            }
        }
    }

    public static float shakerScore; // Очки игровой валюты (Shaker)
    /// <summary>
    /// The setter refreshes the counter text and writes the value to PlayerPrefs. Saving to disk
    /// happens later, through PlayerPrefs.Save.
    /// </summary>
    public static float ShakerScore
    {
        get
        {
            return shakerScore;
        }
        set
        {
            shakerScore = value;
            instance.shakerCounter.text = shakerScore.ToString();
            PlayerPrefs.SetFloat("shaker_score", shakerScore); // сохраняет очки Shaker
        }
    }

    void Awake()
    {
        buttonExit.SetActive(true);
        // instance and anim are assigned before Mult = 1 below, because that setter uses both.
        instance = this;
        anim = v_multipl.GetComponent<Animator>();
        speed = 0;
        score = 0;
        dead = false;
        dead2 = false;
        degreeOfObesity = 0;
        mult = 1;
        Mult = 1;
        biom = Biom.forest; /* Изначально бег по лесу */
        // Time.timeScale is global and is not reset by a scene load, so a value of 0 left by Pause
        // has to be restored here.
        Time.timeScale = 1;
        paused = false;
        begin = false;
        // Runs in Awake so hat ownership and the worn hat are ready before Start and before the
        // shop is opened.
        LoadShop();
    }
    // Start is called before the first frame update
    void Start()
    {
        Application.targetFrameRate = 100;
        _scoreTxt = v_score;
        PoolManager.GetObject("Block1_upg", new Vector3(0.375f, -1.7f, 0));
        PoolManager.GetObject("Block1_upg", new Vector3(-6.25f, -1.7f, 0));

        audS = GetComponent<AudioSource>();
        butter.Stop();
        straw.Stop();
        star.Stop();

        // LoadGame returns at once unless RestartLevel set CameraController.reload.
        LoadGame();
  
        for (int i = 0; i < record.Length; i++)
        {
            // A missing key means a first run, so zero scores and empty names are written.
            // Otherwise the stored pair is loaded into the arrays.
            if(!PlayerPrefs.HasKey("record" + i.ToString() /* конвект порядкового номера в тип string*/))
            {
                PlayerPrefs.SetFloat("record" + i.ToString(), 0);
                PlayerPrefs.SetString("player" + i.ToString(), string.Empty);
            }
            else
            {
                record[i] = PlayerPrefs.GetFloat("record" + i.ToString());
                playerName[i] = PlayerPrefs.GetString("player" + i.ToString());
            }
        }

        // Змейкины
        if (PlayerPrefs.HasKey("shaker_score"))
        {
            // Assigning through the property also updates the on-screen counter.
            ShakerScore = PlayerPrefs.GetFloat("shaker_score");
        }
        else 
        {
            ShakerScore = 0; 
            PlayerPrefs.SetFloat("shaker_score", 0); 
        }
        // Змейкины

        // Tutorial
        if (PlayerPrefs.HasKey("showTutorial"))
        {
            // 0 means the tutorial is still to be shown. MenuMoved writes 1 after the player
            // closes it.
            if (PlayerPrefs.GetInt("showTutorial") == 0)
            {
                showTutor = true;
            }
            else if (PlayerPrefs.GetInt("showTutorial") == 1)
            {
                showTutor = false;
            }
        }
        else
        {
            PlayerPrefs.SetInt("showTutorial", 0);
            showTutor = true;
        }
        // Tutorial

        PlayerPrefs.Save();

        // Broadcasts the starting forest biome so BadEat, CameraController and the backgrounds set
        // their first sprites and triggers. Invoking a null delegate would throw, hence the check.
        if (onChangeBiom != null)
        {
            onChangeBiom(biom);
        }

        if (CameraController.onChangeLang != null)
        {
            CameraController.onChangeLang(CameraController.language);
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (speed > 0)
        {
            if (speed < minSpeed)
            {
                speed = minSpeed;
            }
            if (speed > maxSpeed)
            {
                speed = maxSpeed;
            }
        }

        if (paused == false)
        {
            // Death makes speed -2 for 0.8 seconds and then 0 through BackTime. The isDead latch
            // keeps the coroutine from starting again.
            if (dead && isDead == false /* если игрок умер и с ним не небыло столкновения */)
            {
                speed = -2;
                isDead = true;
                StartCoroutine(BackTime(0.8f));
            }

            // Each check matches only the current biome, so each transition fires once. A score
            // that is already 2500 in forest passes both checks in the same frame and ends in
            // candyToSpace.
            if (biom == Biom.forest && score >= 1000)
            {
                butter.Stop();
                straw.Play();
                biom = Biom.forestToCandy;
                if (onChangeBiom != null)
                {
                    onChangeBiom(biom);
                }
            }

            if (biom == Biom.forestToCandy && score >= 2500)
            {
                straw.Stop();
                star.Play();
                biom = Biom.candyToSpace;
                if (onChangeBiom != null)
                {
                    onChangeBiom(biom);
                }
            }

            if (dead == true || dead2 == true)
            {
                if (disablePause == false)
                {
                    disablePause = true;
                    pause.SetActive(false);
                }
            }

            // For dead, the end screen waits until the death sequence has started; dead2 triggers
            // it directly. A score above record[0] asks for a name first, and ConfirmName then
            // shows the score.
            if ((dead == true && isDead == true) || dead2 == true /* если умер хоть один игрок */)
            {
                if (showScore == false)
                {
                    showScore = true;
                    if (score > record[0])
                    {
                        StartCoroutine(EnterName());
                    }
                    else
                    {
                        StartCoroutine(ShowScore(2));
                    }
                }
            }
        }
        if (begin == false)
        {
            if (Input.touchCount > 0)
            {
                // Если пользователь коснулся экрана
                if (Input.GetTouch(0).phase == TouchPhase.Began)
                {
                    // Before a run, a touch that does not land on UI closes the settings and info
                    // panel.
                    if (!EventSystem.current.IsPointerOverGameObject(Input.GetTouch(0).fingerId) && setAndInfo.activeSelf)
                    {
                        setAndInfo.SetActive(false);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Waits for a touch or click before starting the run. LoadGame uses it after a restart,
    /// because the menu is skipped there.
    /// </summary>
    public IEnumerator Begin()
    {
        v_score.gameObject.SetActive(true);
        v_multipl.SetActive(true);
        shakerImage.SetActive(true);

        while (true)
        {
            if (Input.touchCount > 0 || Input.GetMouseButtonDown(0))
            {
                break;
            }
            yield return null;
        }

        begin = true;
        speed = minSpeed;
        butter.Play();
        pause.SetActive(true);
        StartCoroutine(ChangeScoreUI());
    }

    private IEnumerator BackTime(float t)
    {
        yield return new WaitForSeconds(t);
        speed = 0;
    }

    public void Play()
    {
        StartCoroutine(MenuMoved());
    }

    IEnumerator MenuMoved()
    {
        // 50 frames at 20 units move each element 1000 units away before it is deactivated.
        float speed_UI = 20;
        setAndInfo.SetActive(false);
        buttonPlay.GetComponent<Button>().interactable = false;
        buttonLeaderboard.GetComponent<Button>().interactable = false;
        buttonSettings.GetComponent<Button>().interactable = false;
 
        for (int i = 0; i < 50; i++)
        {
            logo.transform.position += Vector3.up * speed_UI;
            buttonPlay.transform.position += Vector3.down * speed_UI;
            buttonLeaderboard.transform.position += Vector3.down * speed_UI;
            buttonSettings.transform.position += Vector3.down * speed_UI;
            shopButton.transform.position += Vector3.down * speed_UI;
            yield return null;
        }

        v_score.gameObject.SetActive(true);
        v_multipl.SetActive(true);
        shakerImage.SetActive(true);

        logo.SetActive(false);
        buttonPlay.SetActive(false);
        buttonSettings.SetActive(false);
        buttonLeaderboard.SetActive(false);
        shopButton.SetActive(false);

        

        if (showTutor)
        {
            ShowTutorial();

            // Waits until CloseTutorial deactivates the tutorial. The saved flag then keeps the
            // tutorial from showing again.
            while (tutorial.activeSelf)
            {
                yield return null;
            }
            showTutor = false;
            PlayerPrefs.SetInt("showTutorial", 1);
            PlayerPrefs.Save();
        }

        begin = true;
        speed = minSpeed;
        butter.Play();
        pause.SetActive(true);
        StartCoroutine(ChangeScoreUI());
    }

    /// <summary>
    /// Returns to the menu, because reload is false.
    /// </summary>
    public void ReloadGame()
    {
        SavePrefs();
        CameraController.reload = false;
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }

    /// <summary>
    /// Restarts straight into a run, because reload makes LoadGame skip the menu.
    /// </summary>
    public void RestartLevel()
    {
        SavePrefs();
        CameraController.reload = true;
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }

    private void LoadGame()
    {
        if (CameraController.reload == false) return;
        logo.SetActive(false);
        buttonPlay.SetActive(false);
        buttonSettings.SetActive(false);
        buttonLeaderboard.SetActive(false);
        setAndInfo.SetActive(false);
        shopButton.SetActive(false);
        leaderBoardImage.SetActive(false);
        pause.SetActive(false);

        StartCoroutine(Begin());
    }

    public void Pause()
    {
        if (dead == false && dead2 == false /* Если игрока НЕ убило вообще*/)
        {
            // Both branches disable the button until the sliding coroutine re-enables it. Those
            // coroutines wait with yield return null, which is not scaled by Time.timeScale, so
            // they keep moving while time is stopped.
            if (paused == false)
            {
                paused = true;
                Time.timeScale = 0;
                pause.GetComponent<Button>().interactable = false;
                pause.GetComponent<Image>().sprite = resumeSpr;
                StartCoroutine(PauseShowScore());
            }
            else
            {
                paused = false;
                Time.timeScale = 1;
                pause.GetComponent<Button>().interactable = false;
                pause.GetComponent<Image>().sprite = pauseSpr;
                StartCoroutine(PauseDisableScore());
            }
        }
    }

    IEnumerator PauseShowScore()
    {
        pauseMenu.SetActive(true);
        // Once the current score reaches record[0], it is shown as the best score too.
        if (score >= record[0])
        {
            pauseCurrentScore.text = score.ToString();
            pauseBetterScore.text = score.ToString();
        }
        else
        {
            pauseCurrentScore.text = score.ToString();
            pauseBetterScore.text = record[0].ToString();
        }
        RectTransform _rect = pauseMenu.GetComponent<RectTransform>();
        // Slides down 5 units per frame until the local y drops below 10.
        while (_rect.localPosition.y >= 10)
        {
            _rect.localPosition += Vector3.down * 5;
            yield return null;
        }
        pause.GetComponent<Button>().interactable = true;
    }

    IEnumerator ShowScore(float t)
    {
        endGametable.SetActive(true);
        endGameCurrentScore.text = score.ToString();
        // Achievement tiers: below 500, 500 to 999, 1000 to 1499, and 1500 or more, mapped to
        // sprite indexes 0 to 3. For example, a score of 1200 gets sprite 2.
        if (score < 500)
        {
            achive.sprite = achiveSprites[0];
        }
        else if (score >= 500 && score < 1000)
        {
            achive.sprite = achiveSprites[1];
        }
        else if (score >= 1000 && score < 1500)
        {
            achive.sprite = achiveSprites[2];
        }
        else if (score >= 1500)
        {
            achive.sprite = achiveSprites[3];
        }

        RectTransform _rect = endGametable.GetComponent<RectTransform>();
        yield return new WaitForSeconds(t);
        while (_rect.localPosition.y >= 10)
        {
            _rect.localPosition += Vector3.down * 5;
            yield return new WaitForFixedUpdate();
        }
    }

    IEnumerator PauseDisableScore()
    {
        RectTransform _rect = pauseMenu.GetComponent<RectTransform>();
        // Slides up 5 units per frame until y passes 150, then hides the menu.
        while (_rect.localPosition.y <= 150)
        {
            _rect.localPosition += Vector3.up * 5;
            yield return null;
        }
        pauseMenu.SetActive(false);
        pause.GetComponent<Button>().interactable = true;
    }

    /// <summary>
    /// Writes only keys that already exist. Start creates all five record and player keys on a
    /// first run.
    /// </summary>
    private void SavePrefs()
    {
        for (int i = 0; i < record.Length; i++)
        {
            if (PlayerPrefs.HasKey("record" + i.ToString()))
            {
                PlayerPrefs.SetFloat("record" + i.ToString(), record[i]);
            }
            if (PlayerPrefs.HasKey("player" + i.ToString()))
            {
                PlayerPrefs.SetString("player" + i.ToString(), playerName[i]);
            }
        }
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Shifts every entry down one slot, dropping the last, then writes the new one at the top. For
    /// example, records [900, 500, 0, 0, 0] plus 1200 become [1200, 900, 500, 0, 0].
    /// </summary>
    private void AddArray(float val /* значение сохранений */ /* рекорд */, string _name /* записываемое имя */)
    {
        for (int i = record.Length - 2; i >= 0; i--)
        {
            record[i + 1] = record[i];
            playerName[i + 1] = playerName[i];
        }
        record[0] = val;
        playerName[0] = _name;
    }

    public void LeaderBoardSetScore()
    {
        leaderBoardImage.SetActive(true);
        logo.SetActive(false);
        buttonLeaderboard.SetActive(false);
        buttonSettings.SetActive(false);
        setAndInfo.SetActive(false);
        shopButton.SetActive(false);
        for (int i = 0; i < record.Length; i++)
        {
            // Only slots with a non-zero score and a non-empty name are written. The others keep
            // their labels' existing text.
            if (record[i] != 0)
            {
                if (playerName[i] != string.Empty)
                {
                    leaderBoardScores[i].text = record[i].ToString();
                    leaderBoardNames[i].text = playerName[i];
                }
            }
        }
    }

    public void CloseLeaderBoard()
    {
        leaderBoardImage.SetActive(false);
        logo.SetActive(true);
        buttonLeaderboard.SetActive(true);
        buttonSettings.SetActive(true);
        shopButton.SetActive(true);
    }

    public void ConfirmName()
    {
        // Accepts only a name with at least one non-space character, and stores it upper-cased.
        if (!string.IsNullOrEmpty(InputText.text) && InputText.text.Trim() /* Обрезает пробелы спереди или позади текста. Сами пробелы в тексте не обрезает*/ != string.Empty)
        {
            AddArray(score, InputText.text.ToUpper());
            SavePrefs();
            InputNameBoard.SetActive(false);
            StartCoroutine(ShowScore(0.1f));
        }
    }

    IEnumerator EnterName()
    {
        yield return new WaitForSeconds(2);
        InputNameBoard.SetActive(true);
    }

    public void ChangedInputField()
    {
        if (InputText.text.Length > 10 /* ограничение до 10 символов при вводе имени */)
        {
            // Cuts input to 10 characters.
            InputText.text = InputText.text.Substring(0, 10);
        }
    }

    public void ExitGame()
    {
        Application.Quit();
    }

    public void PlayButtonAudio(int i)
    {
        if (CameraController.audioEnabled)
        {
            audS.clip = clips[i];
            audS.Play();
        }
    }

    /// <summary>
    /// Frame counter for ChangeScoreUI. It is a field, so it persists between iterations.
    /// </summary>
    float counter = 0;

    IEnumerator ChangeScoreUI() /* Коорутина для смены score */
    {
        var _tempScore /* Здесь образовывается score */ = 0f;

        while (true)
        {
            if (paused == false /* Если НЕ на паузе */)
            {
                counter += 1;
                // Score ticks once 50 / counter drops below speed, so higher speed means fewer
                // frames per tick. For example, at speed 5 the counter reaches 11 (50/11 ≈ 4.55)
                // before a tick. Each tick adds Mult, rounds the result and raises speed by 0.005
                // below maxSpeed.
                if (speed > 0 && (50 / counter) < speed)
                {
                    counter = 0;
                    _tempScore = score;
                    _tempScore += 1 * Mult;
                    _tempScore = Mathf.Round(_tempScore) /*округление целого числа */;
                    score = _tempScore;
                    if (speed < maxSpeed)
                    {
                        speed += 0.005f;
                    }
                }

                // The displayed number is parsed back from the label and moves toward score: by 1
                // when the gap is at most 100, and by 10 when it is between 100 and 1000.
                var tempscore = float.Parse(_scoreTxt.text /* обновляет информацию */);
                if (tempscore < score)
                {
                    if ((score - tempscore) <= 100)
                    {
                        tempscore += 1;
                    }
                    else if ((score - tempscore) > 100 && (score - tempscore) < 1000)
                    {
                        tempscore += 10;
                    }

                    _scoreTxt.text = tempscore.ToString();
                }
            }
            yield return null;
        }
    }

    public void ShowShop()
    {
        shakerImage.SetActive(true);
        shop.SetActive(true);
        logo.SetActive(false);
        buttonLeaderboard.SetActive(false);
        buttonSettings.SetActive(false);
        setAndInfo.SetActive(false);
        shopButton.SetActive(false);
    }

    public void CloseShop()
    {
        shakerImage.SetActive(false);
        shop.SetActive(false);
        logo.SetActive(true);
        buttonLeaderboard.SetActive(true);
        buttonSettings.SetActive(true);
        shopButton.SetActive(true);
        // Resets the browsed hat index. The worn hat in putOnHat is kept.
        ShopController.currentHat = 0; // Магазин закрывается , current_hat возвращается на начальное значение имя шляпы
    }

    [SerializeField]
    public LangItem[] langItems;

    /// <summary>
    /// Each entry pairs a UI image with its Russian and English sprites, which ChangeLanguage swaps
    /// between.
    /// </summary>
    [System.Serializable]
    public struct LangItem
    {
        public Image Item;
        public Sprite ruItem, engItem;
    }

    private void OnEnable()
    {
        CameraController.onChangeLang += ChangeLanguage;
    }

    private void OnDisable()
    {
        CameraController.onChangeLang -= ChangeLanguage;
    }

    private void ChangeLanguage(Language lang)
    {
        if (lang == Language.ru)
        {
            foreach (var item in langItems)
            {
                item.Item.sprite = item.ruItem;
            }
        }
        else if (lang == Language.en)
        {
            foreach (var item in langItems)
            {
                item.Item.sprite = item.engItem;
            }
        }
    }

    public void ShowTutorial()
    {
        tutorial.SetActive(true);
        logo.SetActive(false);
        buttonLeaderboard.SetActive(false);
        buttonSettings.SetActive(false);
        setAndInfo.SetActive(false);
        shopButton.SetActive(false);
    }

    public void CloseTutorial()
    {
        tutorial.SetActive(false);
        logo.SetActive(true);
        buttonLeaderboard.SetActive(true);
        buttonSettings.SetActive(true);
        shopButton.SetActive(true);
    }

    /// <summary>
    /// Hat 0 is always marked bought. Other hats load their stored flag, or get 0 written if they
    /// have none. The worn hat comes from current_hat, and the confirm control is hidden when the
    /// default hat is worn.
    /// </summary>
    private void LoadShop()
    {
        var _shop = shop.GetComponent<ShopController>();
        ShopController.currentHat = 0;
        ShopController.putOnHat = 0;

        _shop.isBuy = new int[_shop.hatItems.Length];

        // Покупаем бесплатную шляпу по умолчанию
        PlayerPrefs.SetInt(_shop.hatItems[0].name, 1);
        _shop.isBuy[0] = 1;

        for (int i = 1; i < _shop.hatItems.Length; i++)
        {
            if (PlayerPrefs.HasKey(_shop.hatItems[i].name))
            {
                _shop.isBuy[i] = PlayerPrefs.GetInt(_shop.hatItems[i].name);
            }
            else
            {
                PlayerPrefs.SetInt(_shop.hatItems[i].name, 0);
            }
        }

        if (PlayerPrefs.HasKey("current_hat"))
        {
            ShopController.putOnHat = PlayerPrefs.GetInt("current_hat");
        }
        else
        {
            PlayerPrefs.SetInt("current_hat", 0);
            ShopController.putOnHat = 0;
        }
            PlayerPrefs.Save();

        // putOnHat indexes hatItems directly, so the stored current_hat has to be within the
        // array's bounds.
        _shop.characterHat.sprite = _shop.hatItems[ShopController.putOnHat].spr;

        if (ShopController.putOnHat == 0)
        {
            _shop.confirm.gameObject.SetActive(false);
        }
        else
        {
            _shop.confirm.gameObject.SetActive(true);
            _shop.confirm.GetComponent<Button>().interactable = true;
        }
    }
}
