/*
 * Runs a hat shop carousel. NextHat and PrevHat step a shared index with wraparound and show that
 * hat's sprite and price. They then set the confirm button: hidden for the worn hat, a buy button
 * that is clickable only when ShakerScore covers the price, or a put-on button. BuyOrPutOn then
 * either spends score and marks the hat bought or wears a hat already owned, saving the result in
 * PlayerPrefs. OnEnable shows hat 0's sprite and price.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShopController : MonoBehaviour {

    [SerializeField]
    public ShopItem[] hatItems;
    /// <summary>
    /// Ownership flags indexed like hatItems, so it must be at least as long; 0 means not bought
    /// and 1 means bought, and any other value leaves the confirm sprite and interactable state
    /// untouched.
    /// </summary>
    public int[] isBuy;

    /// <summary>
    /// Static, so the viewed index is shared by every ShopController instance.
    /// </summary>
    public static int currentHat = 0;
    public Image confirm;
    public Text price;
    public Image hatImage;
    public Sprite buyRu, putOnRu, buyEn, putOnEn;
    /// <summary>
    /// Index of the worn hat, static like currentHat, starting at 0 and saved under the
    /// "current_hat" key.
    /// </summary>
    public static int putOnHat;

    public SpriteRenderer characterHat;

    private void Awake() {
    }

    public void NextHat() {
        currentHat++;
        // With 3 hats, stepping forward from index 2 gives 3, which wraps back to 0.
        if (currentHat > hatItems.Length - 1) {
            currentHat = 0;
        }
        hatImage.sprite = hatItems[currentHat].spr;
        price.text = hatItems[currentHat].price.ToString();

        // The worn hat needs no action, so the confirm button is hidden.
        if (currentHat == putOnHat) {
            confirm.gameObject.SetActive(false);
        } else {
            confirm.gameObject.SetActive(true);
            if (isBuy[currentHat] == 0) {
                if (CameraController.language == Language.ru) {
                    confirm.sprite = buyRu;
                } else {
                    confirm.sprite = buyEn;
                }
                // Affordability only toggles interactable; BuyOrPutOn checks the score again
                // before spending.
                if (GameManagerController.ShakerScore >= hatItems[currentHat].price) {
                    confirm.gameObject.GetComponent<Button>().interactable = true;
                } else {
                    confirm.gameObject.GetComponent<Button>().interactable = false;
                }
            } else if (isBuy[currentHat] == 1) {
                confirm.gameObject.GetComponent<Button>().interactable = true;
                if (CameraController.language == Language.ru) {
                    confirm.sprite = putOnRu;
                } else {
                    confirm.sprite = putOnEn;
                }
            }
        }
    }
    public void PrevHat() {
        currentHat--;
        // Backward wraparound: from index 0 this goes to the last hat, for example index 2 of 3.
        if (currentHat < 0) {
            currentHat = hatItems.Length - 1;
        }
        hatImage.sprite = hatItems[currentHat].spr;
        price.text = hatItems[currentHat].price.ToString();
        if (currentHat == putOnHat) {
            confirm.gameObject.SetActive(false);
        } else {
            confirm.gameObject.SetActive(true);
            if (isBuy[currentHat] == 0) {
                if (CameraController.language == Language.ru) {
                    confirm.sprite = buyRu;
                } else {
                    confirm.sprite = buyEn;
                }
                if (GameManagerController.ShakerScore >= hatItems[currentHat].price) {
                    confirm.gameObject.GetComponent<Button>().interactable = true;
                } else {
                    confirm.gameObject.GetComponent<Button>().interactable = false;
                }
            } else if (isBuy[currentHat] == 1) {
                confirm.gameObject.GetComponent<Button>().interactable = true;
                if (CameraController.language == Language.ru) {
                    confirm.sprite = putOnRu;
                } else {
                    confirm.sprite = putOnEn;
                }
            }
        }
    }

    public void BuyOrPutOn() {
        // The price check means a purchase never drops ShakerScore below zero: a score of 50 and a
        // price of 30 leaves 20.
        if (isBuy[currentHat] == 0 && GameManagerController.ShakerScore >= hatItems[currentHat].price) {
            GameManagerController.ShakerScore -= hatItems[currentHat].price;
            isBuy[currentHat] = 1;
            // Ownership is saved under the hat's name, so each hat needs a distinct name or their
            // flags overwrite each other.
            PlayerPrefs.SetInt(hatItems[currentHat].name, 1);

            putOnHat = currentHat;
            characterHat.sprite = hatItems[currentHat].spr;
            PlayerPrefs.SetInt("current_hat", putOnHat);

            confirm.gameObject.SetActive(false);
        }

        // After a purchase isBuy is already 1, so this block also runs and repeats the same wear
        // steps.
        if (isBuy[currentHat] == 1) {
            putOnHat = currentHat;
            PlayerPrefs.SetInt("current_hat", putOnHat);
            characterHat.sprite = hatItems[currentHat].spr;
            confirm.gameObject.SetActive(false);
        }

        // Writes the PlayerPrefs changes to disk, and runs even when neither branch changed
        // anything.
        PlayerPrefs.Save();
    }

    private void OnEnable() {
        // Unlike NextHat, this branch makes the button interactable without checking ownership or
        // score.
        if(CameraController.language == Language.ru) {
            confirm.sprite = putOnRu;
        } else {
            confirm.sprite = putOnEn;
        }
        if (currentHat == putOnHat) {
            confirm.gameObject.SetActive(false);
        } else {
            confirm.gameObject.SetActive(true);
            confirm.gameObject.GetComponent<Button>().interactable = true;
        }
        // Shows hat 0: CloseShop and LoadShop put currentHat back to 0, and hat 0 is always bought,
        // so the put-on button above fits it.
        hatImage.sprite = hatItems[0].spr;
        price.text = hatItems[0].price.ToString();
    }
}
